/*
 * Runs an externally supplied script that was already compiled into an assembly. SetClassAssembly
 * resolves the type Script.IOHandlingScript once, and RunIOFromDBx then calls its public static
 * GenerateIOHandlingFromDBx method by reflection. Every failure is traced and reported as false
 * rather than thrown. Name is used only to label those trace messages.
 */
using System;
using System.Reflection;
using System.Diagnostics;

namespace ElveRo.PG5.IOHandlingDBxScript
{
   internal class IOHandlingFromDBxScritpRunner
    {
        Assembly assembly;
        Type scriptType;
        string sName;


        public IOHandlingFromDBxScritpRunner()
        {
            sName = string.Empty;
        } // IOHandlingFromDBxScritpRunner
        public void SetClassAssembly(Assembly assembly)
        {
            this.assembly = assembly;
            try
            {
                // Assembly.GetType without throwOnError returns null when the type is missing. A
                // null assembly throws, and the catch below turns that into a null scriptType.
                scriptType = assembly.GetType("Script.IOHandlingScript");
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(IOFromDBx_Global.IOFromDBx_Switch.TraceError, string.Format("Error: '{0}' getting the type of the assembly failed ({1}).", sName, ex.Message));
                scriptType = null;
            }

        }// SetClassAssembly()

        /// <summary>
        /// Call this only after SetClassAssembly. The elements of arguments must match the script
        /// method's parameters in count and type, or InvokeMember throws and false is returned.
        /// </summary>
        public bool RunIOFromDBx(object[] arguments)
        {
            if (scriptType != null)
            {
                try
                {
                    object objRetVal = scriptType.InvokeMember("GenerateIOHandlingFromDBx", BindingFlags.Public | BindingFlags.Static | BindingFlags.InvokeMethod, null, null, arguments);
                    // A non-bool or null return counts as failure, so only a boxed true gives
                    // true.
                    if ((objRetVal != null) && (objRetVal is bool))
                    {
                        return (bool)objRetVal;
                    }
                    Trace.WriteLineIf(IOFromDBx_Global.IOFromDBx_Switch.TraceError, string.Format("Error: run IO handling from DBx failed for '{0}' (return value is not valid).", sName));
                    return false;
                }
                catch (Exception ex)
                {
                    // Exceptions thrown inside the script arrive wrapped, and only the outer
                    // message is traced here.
                    Trace.WriteLineIf(IOFromDBx_Global.IOFromDBx_Switch.TraceError, string.Format("Error: run IO handling from DBx failed for '{0}' ({1}).", sName, ex.Message));
                    return false;
                }

            }
            Trace.WriteLineIf(IOFromDBx_Global.IOFromDBx_Switch.TraceError, string.Format("Error: run IO handling from DBx failed for '{0}' (script type is not set).", sName));
            return false;
        }
        public string Name
        {
            get { return sName; }
            set { sName = value; }
        }

    }
}
