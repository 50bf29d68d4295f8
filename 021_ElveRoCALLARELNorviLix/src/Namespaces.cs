/*
 * Namespaces that files of other folders import; they hold no other types of their own.
 */
namespace ElveRo.CALLAREL.Core.Interfaces.Communication
{
}

namespace ElveRo.CALLAREL.NorviLix.Types
{
    /// <summary>
    /// Documents the namespace (imported by 020 SBSlaveDrv).
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace ElveRo.CALLAREL.NorviLix.Protocols
{
    /// <summary>
    /// Documents the namespace (imported by 015 PlgPlugin).
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace ElveRo.CALLAREL.NorviLix.PCDSystem
{
    /// <summary>
    /// Documents the namespace (imported by 006 SBMasterConnection).
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
