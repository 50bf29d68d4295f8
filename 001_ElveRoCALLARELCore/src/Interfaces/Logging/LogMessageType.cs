namespace ElveRo.CALLAREL.Core.Interfaces.Logging
{
    /// <summary>
    /// Kinds of log messages; a message may carry several (e.g. Debug | Entry).
    /// </summary>
    /// <remarks>
    /// The canonical names come first. The other folders call these kinds by their own names: those
    /// stand below as aliases of the canonical values, in one block per folder (each name once, in
    /// the block of the lowest-numbered folder that uses it).
    /// </remarks>
    [System.Flags]
    public enum LogMessageType
    {
        Fatal = 0x001,
        Error = 0x002,
        Warning = 0x004,
        Info = 0x008,
        Debug = 0x010,
        Entry = 0x020,
        IPC = 0x040,
        Comm = 0x080,
        Timing = 0x100,
        Trace = 0x200,
        All = 0x3FF,

        // names used by 003
        XX7Comm = Comm,
        XX7CommDetail = Trace,
        XX7Error = Error,
        // end of 003

        // names used by 004 (ERROR also 008, 015, 018)
        DebugLevel4 = Debug,
        DebugSlaveUtils = Debug,
        ERROR = Error,
        ErrorSlaveUtils = Error,
        MISC = Info,
        TRACE = Trace,
        // end of 004

        // names used by 005
        SerialPortDebug = Debug,
        SerialPortInfo = Info,
        dkInfo1 = Info,
        dkInfo2 = Debug,
        dkLowDetails = Trace,
        // end of 005

        // names used by 006 (Verbose also 020)
        Data1 = Trace,
        DriverElement = Debug,
        Ferror = Error,
        Lev3 = Info,
        Lev6 = Debug,
        Lev7 = Debug,
        Lev8 = Trace,
        Lev10 = Trace,
        Optional3 = Debug,
        Optional4 = Trace,
        PLUGIN = Debug,
        ServerElement = Debug,
        Telegram = Comm,
        TransactionSMasterClient = IPC,
        Verbose = Trace,
        // end of 006

        // names used by 010
        DataIn = Comm,
        Dump = Trace,
        Packet = Comm,
        // end of 010

        // names used by 011
        Binary = Trace,
        ConnectionStatus = Info,
        Incoming = Comm,
        Outgoing = Comm,
        // end of 011

        // names used by 015 (Data also 016)
        COMDATA = Comm,
        Communication = Comm,
        CommunicationDetail = Trace,
        CommunicationMajorError = Error,
        CommunicationMajorInitalisation = Info,
        Data = Comm,
        INTERFACE = IPC,
        KeyDataDetails = Debug,
        OtherDetails = Debug,
        TELEGRAM_DETAIL = Trace,
        // end of 015

        // names used by 016 (Exception also 022)
        Exception = Error,
        Hardware = Info,
        Protocol = Comm,
        // end of 016

        // names used by 017
        LOG_TYPE_ERRORS = Error,
        LOG_TYPE_OPERATION = Info,
        LOG_TYPE_TELEGRAMS = Comm,
        // end of 017

        // names used by 018
        DEBUG = Debug,
        HEXDUMP = Trace,
        // end of 018

        // names used by 019
        PluginLevelEntryExit = Entry,
        TelegramLevel = Comm,
        // end of 019

        // names used by 020
        DebugInfo = Debug,
        PccTrace = Trace,
        PcdTrace = Trace,
        // end of 020

        // names used by 021
        kERROR = Error,
        // end of 021

        // names used by 022
        ExceptionDetails = Debug,
        NetworkDetail = Trace,
        // end of 022
    }

    /// <summary>
    /// Writes a LogMessageType with the canonical names ("Debug|Entry"); ToString may pick an alias.
    /// </summary>
    public static class LogMessageTypeNames
    {
        private static readonly LogMessageType[] TYPES = {
            LogMessageType.Fatal, LogMessageType.Error, LogMessageType.Warning, LogMessageType.Info,
            LogMessageType.Debug, LogMessageType.Entry, LogMessageType.IPC, LogMessageType.Comm,
            LogMessageType.Timing, LogMessageType.Trace };

        private static readonly string[] NAMES = {
            "Fatal", "Error", "Warning", "Info", "Debug", "Entry", "IPC", "Comm", "Timing", "Trace" };

        public static string ToCanonicalString(LogMessageType type)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < TYPES.Length; i++)
                if ((type & TYPES[i]) != 0)
                    sb.Append(sb.Length == 0 ? "" : "|").Append(NAMES[i]);
            return sb.Length == 0 ? ((int)type).ToString() : sb.ToString();
        }
    }
}
