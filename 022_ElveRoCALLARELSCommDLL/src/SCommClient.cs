/*
 * Finds a native scomm DLL path, either given directly or read from the registry, and then scans
 * the DLLs in the application directory for a public, non-abstract type that implements
 * ISCommNativeClient. The first such type is built through its single-string constructor, with
 * that path as the argument. Both main constructors do this at once and throw SCommException if no
 * client can be created. UnloadDrv clears the shared m_SCommNativeClient field, and GetConnection
 * rebuilds it from m_SCommDllPath. The finalizer calls UnloadDrv(true).
 */
using System;
using ElveRo.CALLAREL.Core.Util;
using ElveRo.CALLAREL.SCommUtil;
using ElveRo.CALLAREL.SCommUtil.Interfaces;
using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.SCommUtil.Exceptions;

using System.IO;
using System.Reflection;
using Microsoft.Win32;

using ElveRo.CALLAREL.SCommDLL;

namespace ElveRo.CALLAREL.SCommDLL
{
    public class SCommClient : ISCommClient_ConnectionIfc
    {
        LoggerProxy             m_Logger = null;
        /// <summary>
        /// Null after UnloadDrv; GetConnection recreates it from m_SCommDllPath, so that path must
        /// stay valid for the object's lifetime.
        /// </summary>
        ISCommNativeClient    m_SCommNativeClient = null;
        /// <summary>
        /// Passed unchanged to the native client's constructor. In the search constructor it holds
        /// the path that produced a client.
        /// </summary>
        string                  m_SCommDllPath = "";
        public SCommClient(string iSCommDllPath, LoggerProxy iLogger)
        {
            m_Logger = iLogger;
            m_SCommDllPath = iSCommDllPath;
            // Checked first because every later failure path logs before it throws.
            if (m_Logger == null)
                throw new ElveRo.CALLAREL.SCommUtil.Exceptions.SCommException("SCommClient", SCommComStatus.SCOMM_COM_OK, "no LoggerProxy");
            if (ElveRo.CALLAREL.Core.Util.Environment.Platform != PlatformType.Framework_Full)
            {
                m_Logger.Log(LogMessageType.Exception, "SCommClient: only supported under the full framework");
                throw new ElveRo.CALLAREL.SCommUtil.Exceptions.SCommException("SCommClient", SCommComStatus.SCOMM_COM_OK, "SCommClient, only supported under the full framework");
            }
            if (m_SCommNativeClient == null)
            {
                try
                {
                    // GetSCommNativeClient catches its own errors and returns null, so null is
                    // turned into an exception here and then rethrown below as SCommException
                    // without the inner exception.
                    m_SCommNativeClient = GetSCommNativeClient(iSCommDllPath);
                    if (m_SCommNativeClient == null)
                        throw new FileNotFoundException("no native client for " + iSCommDllPath);
                }
                catch (Exception ex)
                {
                    m_Logger.Log(LogMessageType.Exception, "SCommClient: native client not available");
                    throw new ElveRo.CALLAREL.SCommUtil.Exceptions.SCommException("SCommClient", SCommComStatus.SCOMM_COM_OK, "SCommClient, native client not available or scomm dll not found.");
                }
            }

        }

        public SCommClient(ESCommNativeClientSearchPriority iSearchPriority, LoggerProxy iLogger) : this(iSearchPriority, null, iLogger) { }

        public SCommClient(ESCommNativeClientSearchPriority iSearchPriority, string dllVer, LoggerProxy iLogger)
        {
            m_Logger = iLogger;
            if (m_Logger == null)
                throw new ElveRo.CALLAREL.SCommUtil.Exceptions.SCommException("SCommClient", SCommComStatus.SCOMM_COM_OK, "no LoggerProxy");
            m_Logger.Log(LogMessageType.ExceptionDetails, "SCommClient: prio: {0}, dllVer: {1}", iSearchPriority, dllVer);
            if (ElveRo.CALLAREL.Core.Util.Environment.Platform != PlatformType.Framework_Full)
            {
                m_Logger.Log(LogMessageType.Exception, "SCommClient: only supported under the full framework");
                throw new ElveRo.CALLAREL.SCommUtil.Exceptions.SCommException("SCommClient", SCommComStatus.SCOMM_COM_OK, "SCommClient, only supported under the full framework");
            }
            // Puts the requested priority first and the other second, e.g. RegistryFirst gives
            // [RegistryFirst, ScommDllFirst], so both registry locations are tried.
            ESCommNativeClientSearchPriority[] searchPriorities = new ESCommNativeClientSearchPriority[2];
            if (iSearchPriority == ESCommNativeClientSearchPriority.ScommDllFirst)
            {
                searchPriorities[0] = ESCommNativeClientSearchPriority.ScommDllFirst;
                searchPriorities[1] = ESCommNativeClientSearchPriority.RegistryFirst;
            }
            else
            {
                searchPriorities[0] = ESCommNativeClientSearchPriority.RegistryFirst;
                searchPriorities[1] = ESCommNativeClientSearchPriority.ScommDllFirst;
            }
            m_SCommDllPath = null;
            foreach (var prio in searchPriorities)
            {
                // A null result means no usable registry key or value for this priority, and the
                // next priority is tried.
                m_SCommDllPath = FindSCommDllPath(prio, dllVer);
                if (m_SCommDllPath != null)
                {
                    try
                    {
                        m_SCommNativeClient = GetSCommNativeClient(m_SCommDllPath);
                    }
                    catch
                    {
                        // If creating a client throws, the next priority is tried instead of
                        // aborting the constructor.
                        continue;
                    }
                    if (m_SCommNativeClient != null)
                        break;
                }
            }

            // Reached when neither priority produced a path that a native client could be built
            // with.
            if (m_SCommNativeClient == null)
            {
                m_Logger.Log(LogMessageType.Exception, "SCommClient: SCommDll.Dll not available");
                throw new ElveRo.CALLAREL.SCommUtil.Exceptions.SCommException("SCommClient", SCommComStatus.SCOMM_COM_OK, "SCommClient, SCommDll.Dll not available");
            }
        }
        /// <summary>
        /// Runs on the finalizer thread and asks the driver to unload on last close; it is a no-op
        /// if UnloadDrv already ran.
        /// </summary>
        ~SCommClient()
        {
            UnloadDrv(true);
        }

        #region ISCommClient_ConnectionIfc Members

        /// <summary>
        /// Reloads the native client if UnloadDrv cleared it, and returns null rather than throwing
        /// if it still cannot be created.
        /// </summary>
        public SCommConnection GetConnection()
        {
            if (m_SCommNativeClient == null)
                m_SCommNativeClient = GetSCommNativeClient(m_SCommDllPath);
            SCommConnection conn = null;
            if(m_SCommNativeClient != null)
                conn = new SCommConnection(this);
            return conn;
        }

        /// <summary>
        /// Clearing the field makes a second call a no-op and lets GetConnection load the client
        /// again.
        /// </summary>
        public void UnloadDrv(bool iUnloadOnLastClose)
        {
            if(m_SCommNativeClient != null)
                m_SCommNativeClient.PcdComUnloadDrv(iUnloadOnLastClose);
            m_SCommNativeClient = null;
        }
        #endregion

        /// <summary>
        /// Tries every .dll in AppPath, in the order Directory.GetFiles returns them, and the first
        /// file that yields an instance wins. Any exception from the directory scan makes the
        /// result null.
        /// </summary>
        protected ISCommNativeClient GetSCommNativeClient(string scommDllPath)
        {
            ISCommNativeClient res = null;
            string assemblyPath = ElveRo.CALLAREL.Core.Util.Environment.AppPath;
            m_Logger.Log(LogMessageType.All, "SCommClient: Parsing {0} for native client", assemblyPath);
            try
            {
                foreach (var fName in Directory.GetFiles(assemblyPath))
                {
                    FileInfo fileInfo = new FileInfo(fName);
                    // The lower-casing makes the match case-insensitive, so "SCOMM.DLL" is also
                    // tried.
                    if (fileInfo.Extension.ToLower().Equals(".dll"))
                    {
                        res = (ISCommNativeClient)GetInterface(fName, "ElveRo.CALLAREL.SCommUtil.Interfaces.ISCommNativeClient", scommDllPath);
                        if (res != null)
                        {
                            m_Logger.Log(LogMessageType.All, "SCommClient: Found native client ! {0}", fileInfo.Name);
                            break;
                        }
                        else
                            m_Logger.Log(LogMessageType.Exception, "SCommClient: No native client found! in {0}", fileInfo.Name);
                    }
                }
            }
            catch { res = null; }

            return res;
        }

        /// <summary>
        /// The interface is matched by its full-name string rather than by Type identity. A type
        /// with no single-string constructor makes GetConstructor return null, so Invoke throws,
        /// and that error is logged here. The break leaves only the interface loop, so scanning
        /// goes on with the remaining types.
        /// </summary>
        protected object GetInterface(string assemblyPath, string iName, string dllPath)
        {
            object res = null;
            Assembly Assy = null;

            //Check Assembly Exist & Loadable
            try
            {
                // A file that is not a loadable .NET assembly, such as a native DLL, returns null
                // here.
                Assy = Assembly.LoadFrom(assemblyPath);
            }
            catch
            {
                return null;
            }

            //Parse types
            try
            {
                // GetTypes can throw if some types fail to load; the outer catch then returns
                // whatever instance was already created.
                foreach (Type runtimeType in Assy.GetTypes())
                {
                    if (runtimeType.IsPublic &&
                        !runtimeType.IsAbstract
                        )
                    {
                        Type[] itfs = runtimeType.GetInterfaces();
                        if (itfs.Length > 0)
                        {
                            foreach (Type itf in itfs)
                            {
                                if (itf.FullName == iName)
                                {
                                    //Found !!
                                    try
                                    {
                                        res = runtimeType.GetConstructor(new Type[] { typeof(string) }).Invoke(new object[] { dllPath });
                                        break;
                                    }
                                    catch (Exception ex)
                                    {
                                        // The Assembly label in this message actually shows the
                                        // interface name, not the file.
                                        m_Logger.Log(LogMessageType.Exception, "SCommClient: CreateInstance Failed! Assembly:{0}; Message:{1}", iName, ex.Message);
                                    }

                                }
                            }
                        }
                    }
                }
            }
            catch { }
            return res;
        }

        /// <summary>
        /// Returns the string value under the first version subkey that exists, or null. For
        /// example, with dllVer null and ScommDllFirst, it opens "SOFTWARE\ElveRo\PG5\2.0\Global",
        /// falls back to 1.4, and reads "AppsDir". RegistryFirst reads the default (unnamed) value
        /// of the install key instead.
        /// </summary>
        public string FindSCommDllPath(ESCommNativeClientSearchPriority iSearchPriority, string dllVer)
        {
            string[] versions = dllVer == null ? new string[] { "2.0", "1.4" } : new string[] { dllVer };
            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine;
            string pgSubKeyFmt = "SOFTWARE\\ElveRo\\PG5\\{0}\\Global";
            string installSubKeyFmt = "SOFTWARE\\ElveRo\\LANVEREX Communication Driver\\{0}";
            string subKeyFmt = iSearchPriority == ESCommNativeClientSearchPriority.ScommDllFirst ?  pgSubKeyFmt : installSubKeyFmt;
            string valueName = iSearchPriority == ESCommNativeClientSearchPriority.ScommDllFirst ? "AppsDir" : null;
            RegistryKey sk = null;
            for (int i = 0; i < versions.Length; i++)
            { // 2.0 and 1.4 scomm.dll paths
                string path = string.Format(subKeyFmt, versions[i]);
                // Only the first existing subkey is used. If it lacks the value, older versions
                // are not checked.
                sk = rk.OpenSubKey(path);
                if (sk != null)
                    break;
            }
            if (sk == null)
                return null;
            String value;
            try
            {
                // A missing value gives null. A non-string value makes the cast throw, which also
                // returns null. The key is closed in every case.
                value = (String)sk.GetValue(valueName);
            }
            catch { return null; }
            finally { sk.Close(); }
            return value;
        }

        public LoggerProxy Logger { get { return m_Logger; } }
        /// <summary>
        /// Reflects the current state and returns null after UnloadDrv until GetConnection reloads
        /// the client.
        /// </summary>
        public ISCommNativeClient SCommNativeClient { get { return m_SCommNativeClient; } }
    }
}
