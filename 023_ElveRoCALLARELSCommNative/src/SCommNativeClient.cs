/*
 * Calls into an SComm native DLL that is found at runtime. The constructor picks the first
 * SCommDll*.dll in a given folder and puts that folder on the process Path. It then compiles an
 * in-memory C# class from the dynClass template, whose DllImport attributes name that DLL's path.
 * Every ISCommNativeClient method except GetCallbackHandler is forwarded unchanged to the compiled
 * instance in dynamicNativeClient, which marshals arguments, allocates output buffers and turns
 * any exception into DRV_SCOMMDLL_NOTAVAILABLE. The field is set only in the constructor, so no
 * call can be forwarded before construction succeeds.
 */
using System;
using System.IO;
using System.Text;
using ElveRo.CALLAREL.SCommUtil.Interfaces;
using ElveRo.CALLAREL.Core.Interfaces.Loader;
using ElveRo.CALLAREL.SCommUtil;
using System.Runtime.InteropServices;
using System.CodeDom.Compiler;
using System.Reflection;


namespace ElveRo.CALLAREL.SCommNative {
        /// <summary>
        ///  Loads the correct SComm native dll dynamically at runtime and call native methods against it.
        /// </summary>
        public class SCommNativeClient : ISCommNativeClient {

            /// <summary>
            /// Instance of the class compiled from dynClass; assigned only by the constructor and
            /// used by every forwarding method, so a subclass that replaces it changes where all
            /// native calls go.
            /// </summary>
            protected ISCommNativeClient dynamicNativeClient;
            

            /// <summary>
            /// dllPath is a folder, not a file: it is searched for the DLL and added to Path, and
            /// the file chosen there is what the compiled DllImport attributes point to.
            /// </summary>
            public SCommNativeClient(string dllPath) {
                // A null folder is rejected here, before Directory.GetFiles would fail with its
                // own ArgumentNullException.
                if (dllPath == null) {
                    throw new ArgumentException("Path to SComm DLL cannot be null");
                }

                // Searches only this folder, not subfolders; each result is dllPath joined with
                // the file name, so a relative dllPath gives a relative path that is then written
                // into the compiled source.
                string[] dlls = System.IO.Directory.GetFiles(dllPath, "SCommDll*.dll");

                // With no match nothing is compiled and construction fails, so no client exists
                // without a DLL behind it.
                if (dlls.Length == 0) {
                    throw new FileNotFoundException("No SCommDll*.dll found in specified path: " + dllPath);
                }

                // When several files match, e.g. SCommDll.dll and SCommDll_x.dll, only the first
                // entry GetFiles returned is used and the rest are ignored.
                string dllName = dlls[0];

                // A missing Path variable is treated as empty so the Split below always has a
                // string to work on.
                String aPath = System.Environment.GetEnvironmentVariable("Path") ?? "";

                // Entries are compared as exact strings after splitting on semicolons, so C:\Drv\
                // and C:\Drv count as different and the folder is added again in the other
                // spelling.
                if (Array.IndexOf(aPath.Split(';'), dllPath) < 0) {
                    // Prepending puts this folder ahead of every other Path entry, so when the
                    // native DLL loads its own dependencies by name, this folder is searched first
                    // among the Path entries.
                    aPath = dllPath + ";" + aPath;
                    // Changes the variable for this process and the processes it starts, not the
                    // machine or user setting.
                    System.Environment.SetEnvironmentVariable("Path", aPath);
                }

                // The string must equal the namespace and class name written in dynClass, because
                // Assembly.CreateInstance returns null for an unknown type name and the cast then
                // leaves the field null.
                dynamicNativeClient = (ISCommNativeClient) CompileDynmaicClient(dllName).CreateInstance("ElveRo.CALLAREL.SCommNative.DynamicNativeClient");                               
            }

            /// <summary>
            /// Compiles dynClass with the DLL path substituted. The path has to appear as source
            /// text because a DllImport attribute takes only a constant, so each distinct DLL path
            /// needs its own compiled class. Each constructor call compiles and loads a new
            /// assembly.
            /// </summary>
            private static Assembly CompileDynmaicClient(string dllPath) {
            CodeDomProvider aProvider = CodeDomProvider.CreateProvider("CSharp");

            CompilerParameters aOptions = new CompilerParameters();
            // The template's ISCommNativeClient, SCommComStatus and struct types come from these
            // references; a type from any other assembly used in dynClass must be added here too,
            // or compilation fails.
            aOptions.ReferencedAssemblies.Add("System.dll");
            aOptions.ReferencedAssemblies.Add("Core.dll");
            aOptions.ReferencedAssemblies.Add("SCommUtil.dll");
            aOptions.ReferencedAssemblies.Add("SCommNative.dll");
            aOptions.ReferencedAssemblies.Add("System.Windows.Forms.dll");            

            // TrimEnd drops a final slash or backslash because a backslash just before the closing
            // quote would be read by command-line parsing as an escaped quote, e.g. C:\App\ is
            // passed as /lib:"C:\App".
            aOptions.CompilerOptions = "/lib:\"" + ElveRo.CALLAREL.Core.Util.Environment.AppPath.TrimEnd('/', '\\') + "\"";   // the three assemblies are beside the program, whatever the current folder
            // The assembly is loaded straight into the current process and is not written as a
            // file.
            aOptions.GenerateInMemory = true;
            // Warnings do not stop the build; only errors are checked below.
            aOptions.TreatWarningsAsErrors = false;
            
            // Every __SCOMMDLL__ becomes the DLL path inside a verbatim string literal, so
            // backslashes in the path need no escaping; the single quotes around it were already
            // turned into double quotes when dynClass was initialised.
            String dynamicClass = dynClass.Replace("__SCOMMDLL__", dllPath);

            CompilerResults results = aProvider.CompileAssemblyFromSource(aOptions, dynamicClass);
            // Only the first compiler error goes into the message; the others remain in
            // results.Errors.
            if (results.Errors.HasErrors) {
                throw new InvalidOperationException("SCommNativeClient: cannot compile the native client: " + results.Errors[0]);
            }

            return results.CompiledAssembly;
        }

        /// <summary>
        /// Like every method down to PcdComUnloadDrv, this passes arguments and ref/out values
        /// straight through. In the compiled class each call is wrapped in try/catch, so a missing
        /// DLL or entry point returns DRV_SCOMMDLL_NOTAVAILABLE instead of throwing. Here
        /// ioOpenData is copied into an INTPcdOpenData for the native call and copied back
        /// afterwards.
        /// </summary>
        public SCommComStatus PcdConnectChannel(ref int ioPcdConn, ref SCommPcdOpenData ioOpenData, UInt32 wFlags, IntPtr hCallbackWnd) {
            return dynamicNativeClient.PcdConnectChannel(ref ioPcdConn, ref ioOpenData, wFlags, hCallbackWnd);
        }

        /// <summary>
        /// Same copy-in and copy-back of the open data as PcdConnectChannel, against the PcdComOpen
        /// entry point.
        /// </summary>
        public SCommComStatus PcdComOpen(ref int ioPcdConn, ref SCommPcdOpenData ioOpenData, UInt32 wFlags, IntPtr hCallbackWnd) {
            return dynamicNativeClient.PcdComOpen(ref ioPcdConn, ref ioOpenData, wFlags, hCallbackWnd);
        }

        public SCommComStatus PcdComClose(int ioPcdConn, UInt32 wFlags, IntPtr hCallbackWnd) {
            return dynamicNativeClient.PcdComClose(ioPcdConn, wFlags, hCallbackWnd);
        }

        /// <summary>
        /// If the native call throws, lpStatus keeps PCD_BADSTAT, which the compiled class sets
        /// before its try block.
        /// </summary>
        public SCommComStatus PcdRdStatus(int PcdConn, UInt32 Cpu, out SCommPCDStatus lpStatus) {
            return dynamicNativeClient.PcdRdStatus(PcdConn, Cpu, out lpStatus);
        }

        /// <summary>
        /// The compiled class passes a StringBuilder of capacity 10 for the native function to fill
        /// and returns its text; if the call throws, lpszVersion is null.
        /// </summary>
        public SCommComStatus PcdRdVersion(int PcdConn, out string lpszVersion) {
            return dynamicNativeClient.PcdRdVersion(PcdConn, out lpszVersion);
        }

        /// <summary>
        /// The compiled class allocates oData with Count elements before the call, e.g. Count 4
        /// gives an Int32[4] for the native side to fill. The caller supplies no buffer, and oData
        /// stays null only if that allocation itself throws.
        /// </summary>
        public SCommComStatus PcdRdRTC(int PcdConn, UInt32 Type, UInt32 Address, UInt32 Count, out Int32[] oData) {
            return dynamicNativeClient.PcdRdRTC(PcdConn, Type, Address, Count, out oData);
        }

        /// <summary>
        /// iData is the caller's own array marked In and Out, so anything the native side writes
        /// into it is visible to the caller afterwards.
        /// </summary>
        public SCommComStatus PcdWrRTC(int PcdConn, UInt32 Type, UInt32 Address, UInt32 Count, Int32[] iData) {
            return dynamicNativeClient.PcdWrRTC(PcdConn, Type, Address, Count, iData);
        }

        /// <summary>
        /// Same allocation scheme as PcdRdRTC, with a char array of Count elements.
        /// </summary>
        public SCommComStatus PcdRdIOF(int PcdConn, UInt32 Type, UInt32 Address, UInt32 Count, out char[] oData) {
            return dynamicNativeClient.PcdRdIOF(PcdConn, Type, Address, Count, out oData);
        }

        /// <summary>
        /// Despite its name, oData carries the values to write; like iData in PcdWrRTC it is passed
        /// In and Out as the caller's own array.
        /// </summary>
        public SCommComStatus PcdWrOF(int PcdConn, UInt32 Type, UInt32 Address, UInt32 Count, char[] oData) {
            return dynamicNativeClient.PcdWrOF(PcdConn, Type, Address, Count, oData);
        }

        /// <summary>
        /// The compiled class creates lpClock fresh and passes it by reference, so if the call
        /// throws, the caller gets a default SCommPcdClock.
        /// </summary>
        public SCommComStatus PcdRdClock(int PcdConn, out SCommPcdClock lpClock) {
            return dynamicNativeClient.PcdRdClock(PcdConn, out lpClock);
        }

        /// <summary>
        /// lpClock arrives here as a copy, so anything the native side writes back through its
        /// reference does not reach the caller.
        /// </summary>
        public SCommComStatus PcdWrClock(int PcdConn, SCommPcdClock lpClock) {
            return dynamicNativeClient.PcdWrClock(PcdConn, lpClock);
        }

        /// <summary>
        /// lpLength is both the requested size and, after the call, the length the native side
        /// reports. With lpLength 20, the compiled class allocates 21 bytes. If the call sets
        /// lpLength to 12, the first 12 bytes are decoded, and any reported value above 21 is
        /// capped at 21. Bytes are decoded with the fixed code page given to Encoding.GetEncoding.
        /// </summary>
        public SCommComStatus PcdRdTextChar(int aPcdConn, UInt32 Number, UInt32 Offset, ref UInt32 lpLength, out string lpszText) {
            return dynamicNativeClient.PcdRdTextChar(aPcdConn, Number, Offset, ref lpLength, out lpszText);
        }

        /// <summary>
        /// The compiled class appends a zero character before encoding, so the byte array is one
        /// element longer than the string; Length is passed as given and is independent of the
        /// string's length.
        /// </summary>
        public SCommComStatus PcdWrTextChar(int aPcdConn, UInt32 Number, UInt32 Offset, UInt32 Length, string lpszText) {
            return dynamicNativeClient.PcdWrTextChar(aPcdConn, Number, Offset, Length, lpszText);
        }

        /// <summary>
        /// lpItems sets how many Int32 slots are allocated before the call and is passed by
        /// reference, so afterwards it holds whatever count the native side wrote, while lpData
        /// keeps its allocated length.
        /// </summary>
        public SCommComStatus PcdRdDBItem(int aPcdConn, UInt32 Number, UInt32 Item, ref UInt32 lpItems, out Int32[] lpData) {
            return dynamicNativeClient.PcdRdDBItem(aPcdConn, Number, Item, ref lpItems, out lpData);
        }

        /// <summary>
        /// nItems and the length of lpData reach the native side independently of each other.
        /// </summary>
        public SCommComStatus PcdWrDBItem(int aPcdConn, UInt32 Number, UInt32 Item, UInt32 nItems, Int32[] lpData) {
            return dynamicNativeClient.PcdWrDBItem(aPcdConn, Number, Item, nItems, lpData);
        }

        /// <summary>
        /// Allocates Count Int32 slots before the call, as PcdRdRTC does.
        /// </summary>
        public SCommComStatus PcdRdBlockSize(int aPcdConn, UInt32 BlockType, UInt32 BlockNumber, UInt32 Count, out Int32[] oData) {
            return dynamicNativeClient.PcdRdBlockSize(aPcdConn, BlockType, BlockNumber, Count, out oData);
        }

        /// <summary>
        /// lpDestData is ref here, but the compiled class passes the array itself, which the native
        /// side fills in place. The caller's variable therefore still refers to the array it passed
        /// in, so that array must already be large enough. lpDestSize goes in and comes back by
        /// reference, and lpAidNumber is 0 if the call throws.
        /// </summary>
        public SCommComStatus PcdWebServerSComm(int aPcdConn, UInt32 RidNumber, UInt32 PackN, byte[] lpSrcData, UInt32 SrcSize, out UInt32 lpAidNumber, ref byte[] lpDestData, ref UInt32 lpDestSize) {
            return dynamicNativeClient.PcdWebServerSComm(aPcdConn, RidNumber, PackN, lpSrcData, SrcSize, out lpAidNumber, ref lpDestData, ref lpDestSize);
        }

        /// <summary>
        /// In the template this bool is marshalled as a four-byte Win32 BOOL, as its MarshalAs
        /// attribute states.
        /// </summary>
        public SCommComStatus PcdComUnloadDrv(bool bUnloadOnLastClose) {
            return dynamicNativeClient.PcdComUnloadDrv(bUnloadOnLastClose);
        }


        /// <summary>
        /// C# source compiled by CompileDynmaicClient. It is written with single quotes, and the
        /// Replace at its end turns every one into a double quote, so any apostrophe added to this
        /// text, such as a char literal, is changed too. The namespace and class name must stay as
        /// the constructor's CreateInstance string expects. Its own GetCallbackHandler returns null
        /// and is not reached through the outer class, which implements that method itself.
        /// </summary>
        private static string dynClass = @" 
        
        using System;
        using System.Text;
        using System.Runtime.InteropServices;
        using ElveRo.CALLAREL.SCommUtil;
        using ElveRo.CALLAREL.SCommUtil.Interfaces;
        using ElveRo.CALLAREL.Core.Interfaces.Loader;
 
        namespace ElveRo.CALLAREL.SCommNative {
            public class DynamicNativeClient : ISCommNativeClient {

                [DllImport(@'__SCOMMDLL__', EntryPoint='PcdConnectChannel')]
                private static extern SCommComStatus SPcdConnectChannel(ref int ioPcdConn, ref INTPcdOpenData ioOpenData, UInt32 wFlags, IntPtr hCallbackWnd);

                [DllImport(@'__SCOMMDLL__', EntryPoint='PcdComOpen')]
                private static extern SCommComStatus SPcdComOpen(ref int ioPcdConn, ref INTPcdOpenData ioOpenData, UInt32 wFlags, IntPtr hCallbackWnd);

                [DllImport(@'__SCOMMDLL__', EntryPoint='PcdComClose')]
                private static extern SCommComStatus SPcdComClose(int ioPcdConn, UInt32 wFlags, IntPtr hCallbackWnd);

                [DllImport(@'__SCOMMDLL__', EntryPoint='PcdRdStatus')]
                private static extern SCommComStatus SPcdRdStatus(int PcdConn, UInt32 Cpu, out SCommPCDStatus lpStatus);

                [DllImport(@'__SCOMMDLL__', EntryPoint='PcdRdVersion')]
                private static extern SCommComStatus SPcdRdVersion(int PcdConn, StringBuilder lpszVersion);

                [DllImport(@'__SCOMMDLL__', EntryPoint='PcdRdRTC')]
                private static extern SCommComStatus SPcdRdRTC(int PcdConn, UInt32 Type, UInt32 Address, UInt32 Count, [In, Out] Int32[] oData);

                [DllImport(@'__SCOMMDLL__', EntryPoint='PcdWrRTC')]
                private static extern SCommComStatus SPcdWrRTC(int PcdConn, UInt32 Type, UInt32 Address, UInt32 Count, [In, Out] Int32[] iData);

                [DllImport(@'__SCOMMDLL__', EntryPoint = 'PcdRdIOF')]
                private static extern SCommComStatus SPcdRdIOF(int PcdConn, UInt32 Type, UInt32 Address, UInt32 Count, [In, Out] char[] oData);

                [DllImport(@'__SCOMMDLL__', EntryPoint = 'PcdWrOF')]
                private static extern SCommComStatus SPcdWrOF(int PcdConn, UInt32 Type, UInt32 Address, UInt32 Count, [In, Out] char[] oData);

                [DllImport(@'__SCOMMDLL__', EntryPoint = 'PcdRdClock')]
                private static extern SCommComStatus SPcdRdClock(int PcdConn, ref SCommPcdClock lpClock);

                [DllImport(@'__SCOMMDLL__', EntryPoint = 'PcdWrClock')]
                private static extern SCommComStatus SPcdWrClock(int aPcdConn, ref SCommPcdClock lpClock);

                [DllImport(@'__SCOMMDLL__', EntryPoint = 'PcdRdTextChar')]
                private static extern SCommComStatus SPcdRdTextChar(int aPcdConn, UInt32 Number, UInt32 Offset, ref UInt32 lpLength, [Out] byte[] lpszText);
                
                [DllImport(@'__SCOMMDLL__', EntryPoint = 'PcdWrTextChar')]
                private static extern SCommComStatus SPcdWrTextChar(int aPcdConn, UInt32 Number, UInt32 Offset, UInt32 Length, byte[] lpszText);
                
                [DllImport(@'__SCOMMDLL__', EntryPoint = 'PcdRdDBItem')]
                private static extern SCommComStatus SPcdRdDBItem(int aPcdConn, UInt32 Number, UInt32 Item, ref UInt32 lpItems, [In, Out] Int32[] lpData);
                
                [DllImport(@'__SCOMMDLL__', EntryPoint = 'PcdWrDBItem')]
                private static extern SCommComStatus SPcdWrDBItem(int aPcdConn, UInt32 Number, UInt32 Item, UInt32 nItems, [In, Out] Int32[] lpData);

                [DllImport(@'__SCOMMDLL__', EntryPoint = 'PcdRdBlockSize')]
                private static extern SCommComStatus SPcdRdBlockSize(int aPcdConn, UInt32 BlockType, UInt32 BlockNumber, UInt32 Count, [In, Out] Int32[] oData);

                [DllImport(@'__SCOMMDLL__', EntryPoint = 'PcdWebServerSComm')]
                private static extern SCommComStatus SPcdWebServerSComm(int aPcdConn, UInt32 RidNumber, UInt32 PackN, [In, Out] byte[] lpSrcData, UInt32 SrcSize, out UInt32 lpAidNumber, [In, Out] byte[] lpDestData, ref UInt32 lpDestSize);

                [DllImport(@'__SCOMMDLL__', EntryPoint = 'PcdComUnloadDrv')]
                private static extern SCommComStatus SPcdComUnloadDrv([MarshalAs(UnmanagedType.Bool)] bool bUnloadOnLastClose);

                public SCommComStatus PcdConnectChannel(ref int ioPcdConn, ref SCommPcdOpenData ioOpenData, UInt32 wFlags, IntPtr hCallbackWnd) {
                    SCommComStatus aResult;
                    try {
                        INTPcdOpenData aINTPcdOpenData = new INTPcdOpenData(ioOpenData);
                        aResult = SPcdConnectChannel(ref ioPcdConn, ref aINTPcdOpenData, wFlags, hCallbackWnd);
                        ioOpenData = aINTPcdOpenData;
                    } catch {
                        aResult = SCommComStatus.DRV_SCOMMDLL_NOTAVAILABLE;
                    }
                    return aResult;
                }


                public SCommComStatus PcdComOpen(ref int ioPcdConn, ref SCommPcdOpenData ioOpenData, UInt32 wFlags, IntPtr hCallbackWnd) {
                    SCommComStatus aResult;
                    try {
                        INTPcdOpenData aINTPcdOpenData = new INTPcdOpenData(ioOpenData);
                        aResult = SPcdComOpen(ref ioPcdConn, ref aINTPcdOpenData, wFlags, hCallbackWnd);
                        ioOpenData = aINTPcdOpenData;
                    } catch {
                        aResult = SCommComStatus.DRV_SCOMMDLL_NOTAVAILABLE;
                    }
                    return aResult;
                }

                public SCommComStatus PcdComClose(int ioPcdConn, UInt32 wFlags, IntPtr hCallbackWnd) {
                    SCommComStatus aResult;
                    try {
                        aResult = SPcdComClose(ioPcdConn, wFlags, hCallbackWnd);
                    } catch  {
                        aResult = SCommComStatus.DRV_SCOMMDLL_NOTAVAILABLE;
                    }
                    return aResult;
                }

                public SCommComStatus PcdRdStatus(int PcdConn, UInt32 Cpu, out SCommPCDStatus lpStatus) {
                    SCommComStatus aResult;
                    lpStatus = SCommPCDStatus.PCD_BADSTAT;
                    try {
                        aResult = SPcdRdStatus(PcdConn, Cpu, out lpStatus);
                    } catch  {
                        aResult = SCommComStatus.DRV_SCOMMDLL_NOTAVAILABLE;
                    }
                    return aResult;
                }

                public SCommComStatus PcdRdVersion(int PcdConn, out string lpszVersion) {
                    SCommComStatus aResult;
                    lpszVersion = null;
                    try {
                        StringBuilder aVersion = new StringBuilder(10);
                        aResult = SPcdRdVersion(PcdConn, aVersion);
                        lpszVersion = aVersion.ToString();
                    } catch  {
                        aResult = SCommComStatus.DRV_SCOMMDLL_NOTAVAILABLE;
                    }
                    return aResult;
                }

                public SCommComStatus PcdRdRTC(int PcdConn, UInt32 Type, UInt32 Address, UInt32 Count, out Int32[] oData) {
                    SCommComStatus aResult;
                    oData = null;
                    try {
                        oData = new Int32[Count];
                        aResult = SPcdRdRTC(PcdConn, Type, Address, Count, oData);
                    } catch  {
                        aResult = SCommComStatus.DRV_SCOMMDLL_NOTAVAILABLE;
                    }
                    return aResult;
                }

                public SCommComStatus PcdWrRTC(int PcdConn, UInt32 Type, UInt32 Address, UInt32 Count, Int32[] iData) {
                    SCommComStatus aResult; 
                    try {
                        aResult = SPcdWrRTC(PcdConn, Type, Address, Count, iData);
                    } catch {
                        aResult = SCommComStatus.DRV_SCOMMDLL_NOTAVAILABLE;
                    }
                    return aResult;
                }

                public SCommComStatus PcdRdIOF(int PcdConn, UInt32 Type, UInt32 Address, UInt32 Count, out char[] oData) {
                    SCommComStatus aResult;
                    oData = null;
                    try {
                        oData = new char[Count];
                        aResult = SPcdRdIOF(PcdConn, Type, Address, Count, oData);
                    } catch  {
                        aResult = SCommComStatus.DRV_SCOMMDLL_NOTAVAILABLE;
                    }
                    return aResult;
                }

                public SCommComStatus PcdWrOF(int PcdConn, UInt32 Type, UInt32 Address, UInt32 Count, char[] oData) {
                    SCommComStatus aResult; 
                    try {
                        aResult = SPcdWrOF(PcdConn, Type, Address, Count, oData);
                    } catch {
                        aResult = SCommComStatus.DRV_SCOMMDLL_NOTAVAILABLE;
                    }
                    return aResult;
                }

                public SCommComStatus PcdRdClock(int PcdConn, out SCommPcdClock lpClock) {
                    SCommComStatus aResult;
                    lpClock = new SCommPcdClock();
                    try {
                        lpClock = new SCommPcdClock();
                        aResult = SPcdRdClock(PcdConn, ref lpClock);
                    } catch  {
                        aResult = SCommComStatus.DRV_SCOMMDLL_NOTAVAILABLE;
                    }
                    return aResult;
                }

                public SCommComStatus PcdWrClock(int PcdConn, SCommPcdClock lpClock) {
                    SCommComStatus aResult; 
                    try {
                        aResult = SPcdWrClock(PcdConn, ref lpClock);
                    } catch  {
                        aResult = SCommComStatus.DRV_SCOMMDLL_NOTAVAILABLE;
                    }
                    return aResult;
                }

                public SCommComStatus PcdRdTextChar(int aPcdConn, UInt32 Number, UInt32 Offset, ref UInt32 lpLength, out string lpszText){
                    SCommComStatus aResult;
                    lpszText = null;
                    try {
                        byte[] aText = new byte[lpLength + 1];
                        aResult = SPcdRdTextChar(aPcdConn, Number, Offset, ref lpLength, aText);
                        lpszText = Encoding.GetEncoding(28591).GetString(aText, 0, (int)Math.Min(lpLength, (uint)aText.Length));
                    } catch {
                        aResult = SCommComStatus.DRV_SCOMMDLL_NOTAVAILABLE;
                    }
                    return aResult;
                }

                public SCommComStatus PcdWrTextChar(int aPcdConn, UInt32 Number, UInt32 Offset, UInt32 Length, string lpszText) {
                    SCommComStatus aResult; 
                    try {
                        aResult = SPcdWrTextChar(aPcdConn, Number, Offset, Length, Encoding.GetEncoding(28591).GetBytes(lpszText + (char)0));
                    } catch {
                        aResult = SCommComStatus.DRV_SCOMMDLL_NOTAVAILABLE;
                    }
                    return aResult;
                }

                public SCommComStatus PcdRdDBItem(int aPcdConn, UInt32 Number, UInt32 Item, ref UInt32 lpItems, out Int32[] lpData) {
                    SCommComStatus aResult;
                    lpData = null;
                    try {
                        lpData = new Int32[lpItems];
                        aResult = SPcdRdDBItem(aPcdConn, Number, Item, ref lpItems, lpData);
                    } catch {
                        aResult = SCommComStatus.DRV_SCOMMDLL_NOTAVAILABLE;
                    }
                    return aResult;
                }

                public SCommComStatus PcdWrDBItem(int aPcdConn, UInt32 Number, UInt32 Item, UInt32 nItems, Int32[] lpData) {
                    SCommComStatus aResult; 
                    try {
                        aResult = SPcdWrDBItem(aPcdConn, Number, Item, nItems, lpData);
                    } catch {
                        aResult = SCommComStatus.DRV_SCOMMDLL_NOTAVAILABLE;
                    }
                    return aResult;
                }

                public SCommComStatus PcdRdBlockSize(int aPcdConn, UInt32 BlockType, UInt32 BlockNumber, UInt32 Count, out Int32[] oData)
                {
                    SCommComStatus aResult;
                    oData = null;
                    try {
                        oData = new Int32[Count];
                        aResult = SPcdRdBlockSize(aPcdConn, BlockType, BlockNumber, Count, oData);
                    } catch  {
                        aResult = SCommComStatus.DRV_SCOMMDLL_NOTAVAILABLE;
                    }
                    return aResult;
                }

                public SCommComStatus PcdWebServerSComm(int aPcdConn, UInt32 RidNumber, UInt32 PackN, byte[] lpSrcData, UInt32 SrcSize, out UInt32 lpAidNumber, ref byte[] lpDestData, ref UInt32 lpDestSize) {
                    SCommComStatus aResult;
                    lpAidNumber = 0;
                    try {
                        aResult = SPcdWebServerSComm(aPcdConn, RidNumber, PackN, lpSrcData, SrcSize, out lpAidNumber, lpDestData, ref lpDestSize);
                    } catch {
                        aResult = SCommComStatus.DRV_SCOMMDLL_NOTAVAILABLE;
                    }
                    return aResult;
                }

                public SCommComStatus PcdComUnloadDrv(bool bUnloadOnLastClose) {
                    SCommComStatus aResult; 
                    try {
                        aResult = SPcdComUnloadDrv(bUnloadOnLastClose);
                    } catch  {
                        aResult = SCommComStatus.DRV_SCOMMDLL_NOTAVAILABLE;
                    }
                    return aResult;
                }

                public ISCommCallbackHandler GetCallbackHandler(ITaskRunner uiContext) {
                    return null;
                }
            } 
        }".Replace('\'', '"');

    /// <summary>
    /// Not forwarded: the handler is built by SCommNativeCallbackHandlerForm for the given
    /// uiContext, independently of the compiled class and the loaded DLL.
    /// </summary>
    public ISCommCallbackHandler GetCallbackHandler(ITaskRunner uiContext) {
                return SCommNativeCallbackHandlerForm.CreateCallbackForm(uiContext);
            }
        }
}
