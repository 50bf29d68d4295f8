/*
 * Constants the controller telegrams of this library use by name: the log kinds of the text and
 * data block telegrams, the S-Bus command codes of the text, data block and block size telegrams
 * (the codes the project's slave serves them under, 004 Pcd*_Telegram.CMD_ID), and the answer
 * command that carries an ACK/NAK code.
 */
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.NorviLix;

namespace ElveRo.CALLAREL.SBMasterUtils
{
    internal static class SBGlobals
    {
        public const int LOG_PROTOCOL = (int)LogMessageType.Comm;
        public const int LOG_DETAIL = (int)LogMessageType.Trace;

        public const int S_WRTEXTCHAR = (int)SbusNumbers.cWX;
        public const int S_RDDBITEM = 0x96;
        public const int S_WRDBITEM = 0x97;
        public const int S_RDBLOCKSIZE = 0x9C;

        public const int S_ACK_NAK = (int)RequestType.DRV_ERSP;
    }

    internal enum COMMAND : byte
    {
        CC_PCD_WEB_SERVER = SbusNumbers.cWEB,
    }
}
