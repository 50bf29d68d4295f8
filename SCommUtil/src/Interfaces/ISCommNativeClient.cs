using System;
using ElveRo.CALLAREL.Core.Interfaces.Loader;

namespace ElveRo.CALLAREL.SCommUtil.Interfaces
{
    /// <summary>A driver callback with its data word and text; the return value goes back to the driver.</summary>
    public delegate int DCallbackNotification(int data, string text);
    /// <summary>A driver callback of a code that has no event of its own.</summary>
    public delegate int DUnknownCallbackNotificaton(int code, int data, string text);

    /// <summary>
    /// Receives the driver's callbacks (progress, texts, message boxes) on the window CallbackWnd names.
    /// </summary>
    public interface ISCommCallbackHandler
    {
        IntPtr CallbackWnd { get; }
        event DCallbackNotification OnCallbackOpen;
        event DCallbackNotification OnCallbackText;
        event DCallbackNotification OnCallbackProgress;
        event DCallbackNotification OnCallbackAskCancel;
        event DCallbackNotification OnCallbackClose;
        event DCallbackNotification OnCallbackEnableStop;
        event DCallbackNotification OnCallbackMsgOk;
        event DCallbackNotification OnCallbackMsgOkCancel;
        event DCallbackNotification OnCallbackMsgButton;
        event DUnknownCallbackNotificaton OnUnknownCallback;
        void Dispose();
    }

    /// <summary>
    /// The native SComm driver calls, with managed types. A public class implementing it with a (string dllPath)
    /// constructor is what SCommClient looks for in the program folder.
    /// </summary>
    public interface ISCommNativeClient
    {
        SCommComStatus PcdConnectChannel(ref int ioPcdConn, ref SCommPcdOpenData ioOpenData, UInt32 wFlags, IntPtr hCallbackWnd);
        SCommComStatus PcdComOpen(ref int ioPcdConn, ref SCommPcdOpenData ioOpenData, UInt32 wFlags, IntPtr hCallbackWnd);
        SCommComStatus PcdComClose(int ioPcdConn, UInt32 wFlags, IntPtr hCallbackWnd);
        SCommComStatus PcdRdStatus(int PcdConn, UInt32 Cpu, out SCommPCDStatus lpStatus);
        SCommComStatus PcdRdVersion(int PcdConn, out string lpszVersion);
        SCommComStatus PcdRdRTC(int PcdConn, UInt32 Type, UInt32 Address, UInt32 Count, out Int32[] oData);
        SCommComStatus PcdWrRTC(int PcdConn, UInt32 Type, UInt32 Address, UInt32 Count, Int32[] iData);
        SCommComStatus PcdRdIOF(int PcdConn, UInt32 Type, UInt32 Address, UInt32 Count, out char[] oData);
        SCommComStatus PcdWrOF(int PcdConn, UInt32 Type, UInt32 Address, UInt32 Count, char[] oData);
        SCommComStatus PcdRdClock(int PcdConn, out SCommPcdClock lpClock);
        SCommComStatus PcdWrClock(int PcdConn, SCommPcdClock lpClock);
        SCommComStatus PcdRdTextChar(int aPcdConn, UInt32 Number, UInt32 Offset, ref UInt32 lpLength, out string lpszText);
        SCommComStatus PcdWrTextChar(int aPcdConn, UInt32 Number, UInt32 Offset, UInt32 Length, string lpszText);
        SCommComStatus PcdRdDBItem(int aPcdConn, UInt32 Number, UInt32 Item, ref UInt32 lpItems, out Int32[] lpData);
        SCommComStatus PcdWrDBItem(int aPcdConn, UInt32 Number, UInt32 Item, UInt32 nItems, Int32[] lpData);
        SCommComStatus PcdRdBlockSize(int aPcdConn, UInt32 BlockType, UInt32 BlockNumber, UInt32 Count, out Int32[] oData);
        SCommComStatus PcdWebServerSComm(int aPcdConn, UInt32 RidNumber, UInt32 PackN, byte[] lpSrcData, UInt32 SrcSize, out UInt32 lpAidNumber, ref byte[] lpDestData, ref UInt32 lpDestSize);
        SCommComStatus PcdComUnloadDrv(bool bUnloadOnLastClose);
        ISCommCallbackHandler GetCallbackHandler(ITaskRunner uiContext);
    }
}
