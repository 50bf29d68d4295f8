using System;
using System.Runtime.InteropServices;


namespace ElveRo.SCommWrapper
{
	/// <summary>
	/// This is the standard COM interface for CSComm (or any SCommWrapper Assembly,
	/// for that matter). Consumer applications should instantiate CSCOMM to obtain an interface
	/// to the wrapper. The CSCOMM simply acts as a class factory.
	/// </summary>
	[Guid("1E9E632C-56D3-4348-AA6A-0F4A90F506C9")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ISComm
	{
		string DllPath {get;}

		string Pcd68000ToUser(uint PcdConn, uint Address);

		/// <summary>
		/// PcdAToFFP: converts a string into an float in FFP/BCD format, used by PCD-GSM. 
		/// </summary>
		/// <param name="lpAscii">pointer to variable length string, null terminated</param>
		/// <param name="lpStatus">pointer to int to receive detailed status information</param>
		/// <returns></returns>
		/// <remarks>
		/// The <b>lpStatus</b> argument can be NULL. Upon return from the function it contains
		/// detail where the conversion ended because of an error (such as division by zero or 
		/// an exponent overflow).
		/// </remarks>
		uint PcdAToFFP(string lpAscii, ref int lpStatus);

		/// <summary>
		/// /PcdBreakpoint: get/set breakpoint status
		/// </summary>
		/// <param name="PcdConn">connection-id</param>
		/// <param name="lpBkpt">pointer to variable length structure PCDBREAKPOINT</param>
		void PcdBreakpoint(uint PcdConn, ref tagPCDBREAKPOINT lpBkpt);

		/// <summary>
		/// PcdChangeBlock: initiates a change of the active block after completion of the current frame
		/// </summary>
		/// <param name="PcdConn">connection-id</param>
		/// <param name="BlockType">block-type(XOB,PB,SB)</param>
		/// <param name="BlockNumber">XOB-number(0..255,PB-number(0..127), SB-numbe(0..255)</param>
		/// <param name="Address">PB-start address (usually 0)</param>
		void PcdChangeBlock(uint PcdConn, uint BlockType, uint BlockNumber, uint Address);

		/// <summary>
		/// PcdChangeBlockEx: initiates a change of several block addresses
		/// </summary>
		/// <param name="PcdConn">connection-id</param>
		/// <param name="command">if zero, PcdChangeBlockEx() is modified to a read command. Values larger than zero initiate a download command.</param>
		/// <param name="timeout">timeout in seconds allowed by the PCD to execute the change-block (zero = default timeout)</param>
		/// <param name="blockCount">number of block description elements in following array</param>
		/// <param name="block">pointer to variable length array of PCDMULTIBLOCKADDRESS</param>
		/// <param name="lpResult">pointer to variable to receive function result of the execution on PCD</param>
		void PcdChangeBlockEx(uint PcdConn, uint command, uint timeout, uint blockCount, 
			ref tagPCDMULTIBLOCKADDRESS block, ref uint lpResult);

		/// <summary>
		/// PcdCheckInternalData: checks the internal data. If internal data is outdated a new file must be read (PcdRdText, ...)
		/// </summary>
		/// <param name="PcdConn">connection-id</param>
		/// <param name="nLevel">if zero, check will not be performed. 1..n level</param>
		/// <param name="lpInternalData">pointer to variable length structure PCDINTERNALDATA</param>
		/// <remarks>
		/// The <b>nLevel</b> argument can have the following values:
		/// 0 don't check - just return internal data
		/// 1 check only the object code 
		/// 2 1 and check for modified extended header 
		/// 3 2 and checks for changes in further blocks.
		/// </remarks>
		void PcdCheckInternalData(uint PcdConn, uint nLevel, ref tagPCDINTERNALDATA lpInternalData);

		/// <summary>
		/// PcdCheckRun: determines if the PCD program executes without errors. 
		/// The missing Xoblock 255 error is not tested
		/// </summary>
		/// <param name="PcdConn">connection-id</param>
		/// <returns>A value true if the PCD executes without error.</returns>
		bool PcdCheckRun(uint PcdConn);

		/// <summary>
		/// PcdClear: clears memory, data or text section
		/// </summary>
		/// <param name="PcdConn">connection-id</param>
		/// <param name="Type">memory-type:
		/// PCD_CLEAR_PROGRAM   0x0001/text and program
		/// PCD_CLEAR_DATA      0x0002/text and data
		/// PCD_CLEAR_REGISTER  0x0008/table registers 1000..1799
		/// PCD_CLEAR_FLAG      0x0010/flags
		/// </param>
		void PcdClear(uint PcdConn, uint Type);

		/// <summary>
		/// PcdClearDB: clears a specific data block
		/// </summary>
		/// <param name="PcdConn">connection-id</param>
		/// <param name="Number">number:zero for general data block</param>
		void PcdClearDB(uint PcdConn, uint Number);

		/// <summary>
		/// PcdClearText: clears a text block
		/// </summary>
		/// <param name="PcdConn">connection-id</param>
		/// <param name="Number">zero for general text block</param>
		void PcdClearText(uint PcdConn, uint Number);

		/// <summary>
		/// PcdComClose: close a PCD communication link
		/// </summary>
		/// <param name="PcdConn">connection-id</param>
		/// <param name="wFlags">flags:
		///PCD_COM_KEEPOPEN  0x0001/keeps the channel of a channel type open after this communication connection was closed
		///PCD_COM_ASYNCH    0x0002/don't wait until hardware is closed (PCD-GSM)
		///PCD_COM_NOCHKPCD  0x0008/disable communication error detection
		///PCD_COM_ONONCLOSE 0x0010/unload driver dll on last close
		/// </param>
		/// <param name="hCallbackWnd">callback window (PCD-GSM), can be NULL</param>
		/// <remarks>The <b>PCD_COM_ASYNCH</b> flag is only valid when using a DLL-version of the communication
		/// driver that supports asynchronous execution.
		/// The <b>PCD_COM_NOCHKPCD</b> flag forces all communication errors to be reported to the
		/// application instead of letting the communication module decide if the error is a real
		/// communication error or if the error is caused by the employed interface driver.
		/// The <b>PCD_COM_ONONCLOSE</b> flag decreases the allocated memory if the last connection
		/// of a dll that is dynamically loaded is closed.
		/// The <b>hCallbackWnd</b> can be NULL </remarks>
		void PcdComClose(uint PcdConn, uint wFlags, IntPtr hCallbackWnd);

		/// <summary>
		/// PcdComLock: lock data access, recursive
		/// </summary>
		/// <param name="PcdConn"></param>
		void PcdComLock(uint PcdConn);

		/// <summary>
		/// PcdComOpen: create a PCD communication link
		/// </summary>
		/// <param name="lpPcdConn">pointer to variable to receive connection-id</param>
		/// <param name="lpOpenData">pointer to variable length structure PCDOPENDATA</param>
		/// <param name="wFlags">flags:
		///PCD_COM_KEEPOPEN  0x0001/keeps the channel of a channel type open after this communication connection was closed
		///PCD_COM_OPEN_STAT 0x0004/writes status information to the status window (PCD-GSM)
		///PCD_COM_NOCHKPCD  0x0008/disable communication error detection
		/// </param>
		/// <param name="hCallbackWnd">callback window (PCD-GSM), can be NULL</param>
		/// <remarks>The <b>PCD_COM_SING_MSG</b> flag is only valid when using a DLL-version of the communication
		/// driver that supports communication with one or more PCDs. 
		/// The <b>PCD_COM_OPEN_STAT</b> flag is only valid when using a DLL-version of the communication
		/// driver that supports a status window.
		/// The <b>PCD_COM_NOCHKPCD</b> flag forces all communication errors to be reported to the
		/// application instead of letting the communication module decide if the error is a real
		/// communication error or if the error is caused by the employed interface driver.
		/// </remarks>
		void PcdComOpen(ref uint lpPcdConn,  ref tagPCDOPENDATA lpOpenData, 
										uint wFlags, IntPtr hCallbackWnd);

		/// <summary>
		/// PcdComUnloadDrv: unload a communication dll 
		/// </summary>
		/// <param name="bUnloadOnLastClose">if TRUE the dll will be unloaded if no application is connected to the dll</param>
		/// <remarks>This functions allows to manually unload a loaded channel driver dll. The parameter is obsolete.
		/// Use PcdComOpen() with flag PCD_COM_ONONCLOSE or control the behaviour in the SCOMM.INI file.
		/// See the SCOMM.INI file for parameter <b>UnloadDrvsOnLastClose</b> in topic "TransportProtocols".
		/// </remarks>
		void PcdComUnloadDrv(bool bUnloadOnLastClose);

		/// <summary>
		/// PcdComUnlock: unlocks communication
		/// </summary>
		/// <param name="PcdConn"></param>
		void PcdComUnlock(uint PcdConn);

		/// <summary>
		/// PcdConnect: connect to a specific PCD station/cpu, check and set extended-header and passwords
		/// </summary>
		/// <param name="PcdConn">connection-id</param>
		/// <param name="Cpu">cpu-number (of PCD maybe this number is always 1)</param>
		/// <param name="Station">station-number</param>
		/// <param name="bGetPassword">TRUE if the communication unit shall ask for passwords if necessary</param>
		void PcdConnect(uint PcdConn, uint Cpu, uint Station, bool bGetPassword);

		/// <summary>
		/// PcdConnectChannel: create a communication link to a PCD
		/// </summary>
		/// <param name="lpPcdConn">pointer to variable to receive connection-id</param>
		/// <param name="lpOpenData">pointer to variable length structure PCDOPENDATA</param>
		/// <param name="dwFlags">
		///	 PCD_GETPASSWORD   0x00000001/Checks the password if a password exists an ask the user to type the appropriate password (PCD-GSM)
		///	 PCD_CHOOSECHANNEL 0x00000002/Ask the user to choose OR create a PCD communication channel (PCD-GSM)
		///	 PCD_READONLY      0x00000004/Reserved (not yet implemented)
		///	 PCD_STEERED       0x00000008/Reserved for future use
		///	 PCD_SING_MSG      0x00000010/Use single message mode
		///	 PCD_WFP_CHECK     0x00000020/Check if PCD is in WFP mode
		/// </param>
		/// <param name="hCallbackWnd">callback window (PCD-GSM), can be NULL</param>
		/// <remarks>
		///	 The <b>dwFlags</b> parameter specifies the connection mode:
		///		The <b>PCD_GETPASSWORD</b> flag checks the password if a password exists an ask the
		///		user to type the appropriate password (PCD-GSM only).
		///		The <b>PCD_CHOOSECHANNEL</b> flag offers the user dependent on the open data to choose the channel
		///		to use and to modify that choice. If the user selects a new channel, it will be created
		///		and the user can choose the new channel again to verify that the new channel has been
		///		 created. However if the open data is complete and fully specified (e.g. channel-name
		///		and station-number are completely defined in the open data) the already existing channel
		///		 is used and the dialog will not be displayed (PCD-GSM only).
		///	 The <b>PCD_READONLY</b> flag will be ignored (read only support is currently not available).
		///		This flag is defined for future use.
		///	 The <b>PCD_STEERED</b> flag is reserved for future use.
		///	 The <b>PCD_SING_MSG</b> flag forces the use of the single message mode if the driver supports
		///		both modes.
		///	 The <b>PCD_WFP_CHECK</b> flag forces the check if the PCD is in WFP mode
		/// </remarks>
		void PcdConnectChannel(ref uint lpPcdConn, ref tagPCDOPENDATA lpOpenData,  
			uint dwFlags, IntPtr hCallbackWnd);

		/// <summary>
		/// PcdConnectEx:
		///   Hit PCD by single message mode or ride up by single message mode, 
		///   check and set extended-header and passwords.
		/// </summary>
		/// <param name="PcdConn">connection-id</param>
		/// <param name="Cpu">cpu-number (of PCD maybe this number is always 1)</param>
		/// <param name="ExtraStation">station extension</param>
		/// <param name="Station">station-number</param>
		/// <param name="bGetPassword">
		///   TRUE, if the communication unit shall ask for passwords if necessary
		/// </param>
		void PcdConnectEx(
			uint   PcdConn, 
			uint   Cpu, 
			uint   Station, 
			string ExtraStation,
			bool   bGetPassword
			);

		/// <summary>
		/// PcdDelete: deletes a specific PCD control
		/// </summary>
		/// <param name="PcdConn">Connection-id</param>
		/// <param name="Cpu">Number of the PCD, typically 1</param>
		/// <param name="Control">Type of PCD control: PCD: 0, CPU1..15 4</param>
		void PcdDelete(uint PcdConn, uint Cpu, uint Control);

		/// <summary>
		/// PcdDeleteLine: deletes a line of PCD object code
		/// </summary>
		/// <param name="PcdConn">connection-id</param>
		/// <param name="Address">Address of the assembler instruction</param>
		void PcdDeleteLine(uint PcdConn, uint Address);

		void PcdDialDialog(IntPtr hParentWnd, ref tagPCDOPENDATA lpOpenData);

		/// <summary>
		/// PcdDisconnectChannel: closes a channel of PCD connection
		/// </summary>
		/// <param name="PcdConn">connection-id</param>
		/// <param name="dwFlags">flags:
		///PCD_KEEP_OPEN  0x0001/keep the channel open
		/// </param>
		/// <param name="hCallbackWnd">callback window (PCD-GSM), can be NULL</param>
		/// <remarks>
		/// The <b>dwFlags</b> parameter specifies the disconnection mode. 
		/// The remaining flags can be set to zero. 
		///	PCD_KEEP_OPEN  Keeps the channel of a channel type open after this communication connection was closed. 
		///		Other communication connections can use this channel by calling PcdConnectChannel or 
		///		the application can simply call PcdDisconnectChannel again with no PCD_KEEP_OPEN flag 
		///		set, which will close the channel.
		///		If no other communication connection uses this channel and the application has not called 
		///		PcdDisconnectChannel again with no PCD_KEEP_OPEN flag, the channel will be closed on exit 
		///		of the application (empty Channel List!).
		/// The <b>hwndCallback</b> can be NULL 
		/// </remarks>
		void PcdDisconnectChannel(uint  PcdConn, uint  dwFlags, IntPtr  hCallbackWnd);

		/// <summary>
		/// PcdDllVersion: gets the version of the current communication module
		/// </summary>
		/// <returns>Raw version code</returns>
		/// <remarks>The version code must be converted to human readable form with 
		///       MKMAJOR, MKMINOR and MKPLAT. 
		///       For further information see SCOMM.H or COMM-D.DLL source code )
		/// </remarks>
		int PcdDllVersion();

		/// <summary>
		/// PcdDrvVersion: gets the version of the current used communication driver for the connection
		/// </summary>
		/// <returns>Raw version code</returns>
		/// <remarks>This function is only valid when using a DLL-version of the communication driver. The
		/// version code must be converted to human readable form with MKMAJOR, MKMINOR and
		///       MKPLAT.
		///       For further information see SCOMM.H or COMM-D.DLL source code. </remarks>
		int PcdDrvVersion();

		/// <summary>
		/// PcdEnterPassword: writes a password into the PCD
		/// </summary>
		/// <param name="PcdConn">connection-id</param>
		/// <param name="lpszPassword">pointer to null terminated string. PCD4: length = 0,1..4</param>
		void PcdEnterPassword(uint PcdConn, string lpszPassword);

		/// <summary>
		/// PcdExecute: executes a PCD command or list of PCD commands
		/// </summary>
		/// <param name="PcdConn">connection-id</param>
		/// <param name="lpInst">pointer to one or a list of assembler instructions. 
		/// Must be terminated with 0xFFFFFFFF (-1)</param>
		void PcdExecute(uint PcdConn,  int[] lpInst);

		/// <summary>
		///  PcdExecuteXob: executes a Xob
		/// </summary>
		/// <param name="PcdConn">Connection-id</param>
		/// <param name="Xob">Xoblock-number to execute</param>
		void PcdExecuteXob(uint PcdConn, uint Xob);

		/// <summary>
		/// PcdExitInterface: exits the driver and frees the allocated resources
		/// </summary>
		/// <remarks>
		/// This function must be called by an application if the driver is no longer used or if the 
		/// application will exit. 
		/// All open connections will be closed.
		/// </remarks>
		void PcdExitInterface();

		/// <summary>
		/// PcdExtHdrOk: checks the extended header of a PCD project
		/// </summary>
		/// <param name="PcdConn">connection-id</param>
		/// <returns>True if the extended header correct.</returns>
		bool PcdExtHdrOk(uint PcdConn);

		/// <summary>
		///  PcdFFPToA: converts a float in FFP/BCD format into a string. This function is normally
		///         only called by PCD-GSM.
		/// </summary>
		/// <param name="ffp"></param>
		/// <returns></returns>
		string PcdFFPToA(uint ffp);

		/// <summary>
		/// PcdFFPToIEEE: converts FFP/BCD format into IEEE standard format
		/// </summary>
		/// <param name="ffp">variable containing 32 bit FFP/BCD float</param>
		/// <returns>IEEE float value</returns>
		float PcdFFPToIEEE(uint ffp);

		void PcdFlashcard (uint PcdConn,     	// 	Identifier of an active communication link (connection)
			uint Type,     		// XOB/PB/SB
			ref byte lpDataSrc,   // Pointer to byte-structure with data array and values
			uint cDataSrc, 		// Number of bytes to write
			ref byte lpDataDst,   // nicht verwendet
			ref uint lpcDataDst); 	// in/nicht-verwendet

		void PcdFlashErase(uint PcdConn,	// Identifier of an active communication link (connection)
			uint EraseType);     	// erase type

		void PcdFwDownload(uint PcdConn, uint Code, uint Count, string lpData);
		void PcdFwDownloadData(uint PcdConn, uint Address, uint Count, string lpData);
		void PcdGetBaudrateName(ref tagPCDOPENDATA lpcOpenData, System.Text.StringBuilder lpszName, uint MaxNameSize);

		/// <summary>
		/// PcdGetChannel return the channel definitions of a specified channel from the channelfile
		/// </summary>
		/// <param name="lpszIniFile">Channel Ini file</param>
		/// <param name="lpszChannelName">pointer to a null terminated file</param>
		/// <param name="lpOpenData">pointer to structure PCDOPENDATA</param>
		void PcdGetChannel(string lpszIniFile, string lpszChannelName, ref tagPCDOPENDATA lpOpenData);

		/// <summary>
		/// PcdGetChannelList: Return a list of all available channels stored in the channel file
		/// </summary>
		/// <param name="lpszIniFile">Channel Ini File (Optional)</param>
		/// <param name="lpChannelList">pointer to byte array of maxSize filled with a string sequence of channel names</param>
		/// <param name="maxSize">Allocated size of the buffer "lpChannelList" </param>
		/// <remarks>The <b>lpChannellist</b> is filled with a channel string sequence -> ch1 \0ch2 \0..\0chn \0\0 </remarks>
		void PcdGetChannelList(string lpszIniFile, ref byte lpChannelList, uint maxSize);
		int  PcdGetChannelSetup (string lpszChannel, ref tagPCDOPENDATA lpOpenData); // Returns default channel set up for named channel
		int  PcdGetChannelSetupEx (string chanIniFileName, string lpszChannel, ref tagPCDOPENDATA lpOpenData); // Returns default channel set up for named channel
		void PcdGetComStatistics (uint PcdConn, ref tagPCDCOMSTATISTICS lpComStatistics, bool bClear); //	Determine the statistics of a communication connection
		void PcdGetComStatus (uint PcdConn); 	//	Determine the communication status of the PCD
		string PcdGetComStatusString (uint PcdConn); 	//	Determine communications status as string. Only used in PCD GSM mode
		void PcdGetDiagnostics(uint PcdConn, uint Code, uint Count, string lpParams, ref uint lpRresult);
		ushort PcdGetFwFeatures(string lpszVersion);
		tagPCDINTERNALDATA PcdGetInternalData(uint PcdConn); 	// Returns pointer to internal data
		tagPCDOPENDATA     PcdGetOpenData(uint PcdConn); 	// Returns pointer to open data
		void PcdGetPassword (uint PcdConn, IntPtr hPWDlgParentWnd); // Retrieves password for actual PCD connection
		string PcdGetPortName (ref tagPCDOPENDATA lpcOpenData); // Returns name of the port in the open data
		string PcdGetProtocolName (ref tagPCDOPENDATA lpcOpenData); // Returns name of the protocol in the open data
		void PcdHangup(ref tagPCDOPENDATA lpOpenData,  		// Pointer to open data structure
				uint dwFlags,  				// Flags
				IntPtr hParentWnd);				// Window of callback function
		uint PcdIEEEToFFP (float f);				// converts IEEE standard floating point format 	in to FFP format

		/// <summary>
		/// PcdInitInterface: initializes the driver before any permitted driver function is called
		/// </summary>
		/// <remarks>
		/// This function must be called before any other function is executed. It initiates the 
		///	internal data structures and calls all required initialization routines. In order to 
		///	work properly an application needs to call the clean up function PcdExitInterface() when
		///	the driver is no longer used. 
		///</remarks>
		///<seealso cref="CSComm.PcdExitInterface"/>
		void PcdInitInterface();
		void PcdInsertLine(uint PcdConn, uint Address);		// used for inserting an instruction line into object-code.
		void PcdMakeDB(uint PcdConn, uint Number, uint Size);	// adds a new data block
		void PcdMakeText(uint PcdConn, uint Number, uint Size);	// adds a new text block
		string PcdMessage(uint Status); 			// converts the status code into a human readable string.
		void PcdModified(uint PcdConn, uint Cpu);		// resets the internal CRC value of the specific CPU block 
		void PcdMultiMedia(uint PcdConn, string lpcRequest, ref uint ResponseMaxSize, System.Text.StringBuilder lpResponse); 	// sends request for special actions in PCD

		/// <summary>
		/// PcdPoll: pass message management from PCD driver to CSCOMM
		/// </summary>
		/// <param name="PcdConn"></param>
		void PcdPoll(uint PcdConn);

		void PcdRawXmit (uint PcdConn, uint SrcCnt, string lpSrc, ref uint DstCnt, ref byte lpDst); // sends a raw message and receives in raw format

		/// <summary>
		/// PcdRdAccu: read value of register R0
		/// </summary>
		/// <param name="PcdConn">Identifier of an active communication link (connection)</param>
		/// <param name="lpFlags">Number of the PCD, normally 1</param>
		void PcdRdAccu(uint PcdConn, ref uint lpFlags);

		/// <summary>
		/// PcdRdActiveTRs: Reads the information whether which TR channel is enabled in synchronous mode
		/// </summary>
		/// <param name="PcdConn">Identifier of an active communication link (connection)</param>
		/// <param name="nSB">Serial bus number to read</param>
		/// <param name="ActiveTRs">Return Information</param>
		/// <param name="lpLength">Length of receive buffer ActiveTRs</param>
		void PcdRdActiveTRs(uint PcdConn, uint nSB, ref ushort ActiveTRs, ref uint lpLength);
		
		void PcdRdBlockAddress(uint PcdConn, uint BlockType, uint BlockNumber, uint Count, ref uint lpAddress);
		void PcdRdBlockSize(uint PcdConn, uint BlockType, uint BlockNumber, uint Count, ref uint lpSize);
		void PcdRdByte(uint PcdConn, uint Adds, uint Count, ref byte lpData);

		/// <summary>
		/// PcdRdCallStack: reads call stack of execution PB's
		/// </summary>
		/// <param name="PcdConn">Identifier of an active communication link (connection)</param>
		/// <param name="lpDepth">Max. depth of stack</param>
		/// <param name="lpCallStack">RETURN: Pointer to callstack-structure with stack data CPU,Blocknumber,Blocktype</param>
		///  <remarks>
		/// The <b>lpDepth</b> must point to a byte in which the caller has written the maximum size 
		/// (in bytes) available in the buffer pointed to by <b>lpCallStack</b>. 
		/// If 16 call stack elements are requested, the padding flag should be set 
		/// so that the buffer can be addressed as 16 bit values.
		///  </remarks>
		void PcdRdCallStack(uint PcdConn, ref uint lpDepth, ref tagPCDCALLSTACK lpCallStack); 
		void PcdRdChanSetupFromIni(string lpszIniFile, string lpszAppName, 	// read out channel set up
			ref tagPCDOPENDATA lpOpenData); 

		void PcdRdChanSetupFromIniEx(string lpszChanIniFile, string lpszIniFile, string lpszAppName, 	// read out channel set up
			ref tagPCDOPENDATA lpOpenData);

		/// <summary>
		/// PcdRdClock: read out the current PCD clock time
		/// </summary>
		/// <param name="PcdConn"></param>
		/// <returns>current time stamp</returns>
		tagPCDCLOCK PcdRdClock(uint PcdConn);	// read out PCD clock

		void PcdRdConnectedCpu(uint PcdConn, ref uint lpCpu, ref uint lpCpuType);
		void PcdRdCurrentBlock(uint PcdConn, ref uint lpBlockType, ref uint lpBlockNumber);
		void PcdRdDB(uint PcdConn, uint Number, ref uint lpItems, ref uint lpData);
		void PcdRdDBBytes(uint PcdConn, uint Number, uint Offset, uint nBytes, ref byte lpData);
		void PcdRdDBItem(uint PcdConn, uint Number, uint Item, ref uint lpItems, ref uint lpData);
		void PcdRdDBX(uint PcdConn, uint Number, uint Offset, uint nBytes, ref byte lpData);
		void PcdRdDispReg(uint PcdConn, ref uint lpDispReg);
		void PcdRdEEPROM(uint PcdConn, uint Address, uint Count, ref uint lpData);
		void PcdRdExtHeader(uint PcdConn, ref tagPCDEXTHDR lpExtHdr);
		void PcdRdExtHeader2(uint PcdConn, ref tagPCDEXTHDR2 lpExtHdr);
		void PcdRdExtMap(uint PcdConn, ref tagPCDEXTMAP lpExtMap);
		void PcdRdFWVersions(uint PcdConn, ref IntPtr pFWVers);
		void PcdRdHalt(uint PcdConn, ref tagPCDHALTREG lpHalt);
		void PcdRdHeader(uint PcdConn, uint Cpu, ref tagPCDHEADER lpHeader);
		void PcdRdHistory(uint PcdConn, ref tagPCDHISTORY lpHist, ref uint lpEntries, ref uint lpLast);
		void PcdRdIndex(uint PcdConn, ref uint lpIndex);
		string PcdRdIOF(uint PcdConn, uint Type, uint Address, uint Count);
		void PcdRdIP(uint PcdConn, ref uint lpIP);
		void PcdRdLAN(uint PcdConn,  System.Text.StringBuilder lpszInfo);
		void PcdRdMemory(uint PcdConn, uint Address, uint Count, ref uint lpData);
		void PcdRdP1Password(uint PcdConn, System.Text.StringBuilder lpszPassword, ref uint lpAccess);
		void PcdRdP8Version(uint PcdConn, System.Text.StringBuilder lpszVersion);
		void PcdRdParameter(uint PcdConn, uint ParmNum, System.Text.StringBuilder lpszParm, bool bInit);
		void PcdRdProgram(uint PcdConn, uint LineNo, uint nLines, ref uint lpProg);
		uint[] PcdRdRTC(uint PcdConn, uint Type, uint Address, uint Count);
		void PcdRdSbusData(uint PcdConn, ref tagPCDSBUSDATA lpSbusData);

		/// <summary>
		/// PcdRdStation: reads the station number from the currently connected PCD
		/// </summary>
		/// <param name="PcdConn"></param>
		uint PcdRdStation(uint PcdConn);

		uint PcdRdStatus(uint PcdConn, uint Cpu);
		void PcdRdSystemBuffer(uint PcdConn, uint Type, uint Address, uint Count, ref uint lpData);
		byte[] PcdRdSystemInfo(uint PcdConn, uint Type, byte[] lpDataSrc);
		void PcdRdTaskData(uint PcdConn, uint Type, uint TaskId, uint Address, uint Count, ref byte lpData);
		void PcdRdTempFlag(uint PcdConn, uint Address, uint Count,  System.Text.StringBuilder lpData);
		void PcdRdTempReg(uint PcdConn, uint Address, uint Count, ref uint lpData);
		void PcdRdText(uint PcdConn, uint Number, ref uint lpLength, System.Text.StringBuilder lpszText);
		void PcdRdTextChar(uint PcdConn, uint Number, uint Offset, ref uint lpLength, System.Text.StringBuilder lpszText);
		void PcdRdTextType(uint PcdConn, uint Number, ref uint lpType);
		string PcdRdVersion(uint PcdConn);

		/// <summary>
		/// PcdReadOpendata: reads the PCDOPENDATA structure out of a value entry in an INI-File with a specified app header section
		/// </summary>
		/// <param name="lpOpenData">pointer to open data (PCDOPENDATA)</param>
		/// <param name="lpFileName">full qualified path to INI file</param>
		/// <param name="lpSectionName">optional name of the entry, may be null</param>
		/// <param name="Flags">PCD_RDOPEN_NOMINAL (not used yet) </param>
		/// <remarks>
		/// The <b>Flags</b> argument can have the flag PCD_RDOPEN_NOMINAL, that is currently not
		/// used. 
		/// The appropriate fields of <b>lpOpenData</b>.pchana structure are set to their nominal
		///		channel attributes.
		/// The lpSectionName specifies an INI section, otherwise it is read out from the
		///		CSCOMM.INI globally set header/section name.
		/// </remarks>
		void PcdReadOpendata(ref tagPCDOPENDATA lpOpenData,
								string lpFileName, string lpSectionName, uint Flags);

		/// <summary>
		/// PcdRestart: performs a soft-start of a specified CPU
		/// </summary>
		/// <param name="PcdConn">Identifier of an active communication link (connection)</param>
		/// <param name="Cpu">Number of the PCD, normally 1</param>
		/// <param name="Type">PCD_SOFTSTART</param>
		void PcdRestart(uint PcdConn, uint Cpu, uint Type);

		/// <summary>
		/// PcdRun: starts execution of a specified CPU
		/// </summary>
		/// <param name="PcdConn">Identifier of an active communication link (connection)</param>
		/// <param name="Cpu">Number of the PCD, normally 1</param>
		void PcdRun(uint PcdConn, uint Cpu);
		void PcdRWBlock (uint PcdConn, uint FunType, uint SrcCnt, string lpSrc, ref uint lpDstCnt, ref byte lpDst); 	// Download and Upload a block from or to PCD; buffer administration with ASM_alloc and ASM_free
		void PcdSelectCpu(uint PcdConn, uint Cpu);				// Selects the active CPU to use for all data accesses and download

		/// <summary>
		/// PcdSetChannel: saves the specified channel file
		/// </summary>
		/// <param name="lpszIniFile">Ini file with full qualified path</param>
		/// <param name="lpszChannelName">Channel name</param>
		/// <param name="lpOpenData">Pointer to open data structure with channel setup</param>
		void PcdSetChannel(string lpszIniFile, string lpszChannelName, 	// save channel file
			ref tagPCDOPENDATA lpOpenData); 
		void PcdSetNoClearOutputs(uint PcdConn, bool bNoClearOutputs); // set marker so that no outputs are reset to zero if PCD is stopped
		void PcdSetParentWnd(uint PcdConn, IntPtr hPWDlgParentWnd); // set parent window of password dialog
		void PcdSetStation(uint PcdConn, uint Station);		// sets the station number of the currently connected PCD
		void PcdSetStationEx(uint PcdConn, uint Station, string ExtraStation);	// sets station and extension number
		void PcdSetStepMode(uint PcdConn, uint StepMode);			// Change step mode in PCD
		
		/// <summary>
		/// PcdSingleStep: execute a single debug step
		/// </summary>
		/// <param name="PcdConn">Identifier of an active communication link (connection)</param>
		void PcdSingleStep(uint PcdConn);

		/// <summary>
		/// PcdStop: stops execution of the specific PCD
		/// </summary>
		/// <param name="PcdConn">Identifier of an active communication link (connection)</param>
		/// <param name="Cpu">Number of the PCD, normally 1</param>
		 void PcdStop(uint PcdConn, uint Cpu);
		void PcdSyncTrace(uint PcdConn, uint condition, uint address, uint size); // set new trace buffer monitoring parameters
		void PcdTestP800(uint PcdConn); 			// Checks the PCD if it is a P800 type of controller
		void PcdWebServerSComm(uint PcdConn, uint RidNumber, uint PackN, string lpSrcData,  uint SrcSize, ref uint lpAidNumber, ref byte lpDestData, ref uint lpDestSize);
		void PcdWrAccu(uint PcdConn, uint Flags);
		void PcdWrByte(uint PcdConn, uint Adds, uint Count, string lpData);
		void PcdWrChanSetupToIni(string lpszIniFile, string lpszAppName, ref tagPCDOPENDATA lpOpenData); 	// write channel set up to INI file
		void PcdWrClock(uint PcdConn, ref tagPCDCLOCK lpClock);		// set PCD clock with new value
		void PcdWrDB(uint PcdConn, uint Number, uint Size, ref int lpData);
		void PcdWrDBBytes(uint PcdConn, uint Number, uint Offset, uint nBytes, string lpData);
		void PcdWrDBItem(uint PcdConn, uint Number, uint Item, uint nItems,  ref int lpData);
		void PcdWrEEPROM(uint PcdConn, uint Address, uint Data);
		void PcdWrExtHeader(uint PcdConn, ref tagPCDEXTHDR lpExtHdr);
		void PcdWrExtHeader2(uint PcdConn, ref tagPCDEXTHDR2 lpExtHdr);
		void PcdWrExtMap(uint PcdConn, ref tagPCDEXTMAP lpExtMap);
		void PcdWrHeader(uint PcdConn, uint Cpu, ref tagPCDHEADER lpHeader);
		void PcdWrIndex(uint PcdConn, uint Index);
		void PcdWrIP(uint PcdConn, uint IP);
		void PcdWriteOpendata(ref tagPCDOPENDATA lpOpenData, 
			string lpFileName, string lpSectionName, uint Flags);
		void PcdWrMemory(uint PcdConn, uint Address, uint Count, ref int lpData);
		void PcdWrOF(uint PcdConn, uint Type, uint Address, uint Count, string lpData);

		/// <summary>
		/// PcdWrP1Password: sets password in used control
		/// </summary>
		/// <param name="PcdConn">Identifier of an active communication link (connection)</param>
		/// <param name="Password">Password string</param>
		/// <param name="Access">Access Rights</param>
		void PcdWrP1Password(uint PcdConn, string Password, uint Access);
		void PcdWrPassword(uint PcdConn, string lpszPassword, uint Timeout);
		void PcdWrPasswordDw(uint PcdConn, uint dwPassword, uint Timeout);
		void PcdWrProgram(uint PcdConn, uint LineNo, uint nLines, ref int lpProg);
		void PcdWrRTC(uint PcdConn, uint Type, uint Address,
			int[] lpData);
		void PcdWrSbusData(uint PcdConn, ref tagPCDSBUSDATA lpSbusData);
		void PcdWrStation(uint PcdConn, uint Station);
		void PcdWrSystemBuffer(uint PcdConn, uint Type, uint Address, uint Count, ref int lpData);
		void PcdWrTaskData(uint PcdConn, uint Type, uint TaskId, uint Address, uint Count, string lpData);
		void PcdWrTempFlag(uint PcdConn, uint Address, uint Count, string lpData);
		void PcdWrTempReg(uint PcdConn, uint Address, uint Count, ref int lpData);
		void PcdWrText(uint PcdConn, uint Number, uint Size, string lpszText);
		void PcdWrTextChar(uint PcdConn, uint Number, uint Offset, uint Length, string lpszText);
		//----------------------------------------------------------------------------
		// new functions for version 2 of the bulk data concept support
		void RWPCDBLOCK_NOTIFY (ref byte lpData, uint sizeData, uint cookie, uint lParam);

		// deletes a short block (READ/WRITE mode)
		void PcdBDataDelete(uint PcdConn,   // connection id
			uint blockType,     // block type  
			uint blockNumber,	// block number
			uint cookie,        // cookie for callback function
			LP_RWPCDBLOCK_NOTIFY notify);

		//get information about the size of selected short block
		void PcdBDataSize(uint PcdConn,    // connection id
			uint blockType,     // block type  
			uint blockNumber,	// block number
			ref uint lpSize,    // block size	
			ref uint lpCrc32);   // block crc 32

		// starts the bulk data download
		void PcdBDnld(uint PcdConn,    // connection id
			uint command,       // command 
			uint option,        // option  
			ref uint status,    // status
			uint cookie,        // cookie for callback function
			LP_RWPCDBLOCK_NOTIFY notify);

		// checks on new blocks and finishes the bulk data download (for interrupted download)
		void PcdBDnldChgEnd(uint PcdConn,    // connection id
			uint count,   // count of new blocks
			ref tagDNLDBLOCKINFO lpBlockInfo, // pointer to start information
			ref uint status,    // status
			uint cookie,        // cookie for callback function
			LP_RWPCDBLOCK_NOTIFY notify);

		// download from serial line in WFP mode
		void PcdBuesDownload(uint PcdConn, 	// Identifier of an active communication link (connection)
			uint Flags,                     // additional flags for special actions
			string lpPcdInfo, 				// pointer to binary memory with backed up project data
			uint PcdInfoVs,                 // plattform code and size of memory area for project data
			string lpszPcdFileName,         // pointer to (S3-) file
			uint PcdFileNameVs,             // plattform code and size of memory area for that
			string lpszFwBuFileName,        // pointer to firmware-file
			uint FwBuFileVs,                // plattform code and size of memory area for that
			string lpszFwIsFileName,        // pointer to firmware-file
			uint FwIsFileNameVs,            // plattform code and size of memory area for that
			string lpszOutputFileName, 		// project UPLOAD (in simulation mode)
			ref uint ErrorCode,             // return code from PCD
			System.Text.StringBuilder lpszError, 				// error text from PCD
			uint ErrorSize, 				// maximum size of string
			IntPtr hCallbackWnd);		// recipient window of WM_PCD-communication message - NULL if no message required


		//SBUS-SQL for BASIC-IDE
		void PcdBuesExecSql (uint PcdConn, // identifier of an active communication link (connection)
			string lpszSqlCmd, 	// pointer to SQL-String
			ref IntPtr pSqlResult,     // dynamic allocated memory with UTIL_alloc()
			ref uint lpSqlResultSize,  // size of memorty
			ref uint lpErrorCode,      // pointer to SQL error code
			ref IntPtr pError, 			// dynamic allocated memory with UTIL_alloc()
			ref uint lpErrorSize); 		// pointer to size of memory
		
		void PcdBuesFreeSql(System.Text.StringBuilder lpszSqlResult, System.Text.StringBuilder lpszError);

		void PcdBuesSendFrame (uint PcdConn, /* Identifier of an active communication link (connection) */
			uint Flags,  			/* Communications flags */
			uint SrcCnt, 			/* InWriteBufferSize */
			string lpSrc,   			/* InWriteBuffer[InWriteBufferSize] - bytes to send */
			ref uint DstCnt,            /* OutReadBufferSize */ // in/out!
			ref byte lpDst  		/* OutReadBuffer[OutReadBufferSize] */ /* Buffer to receive data */
			); 				/* Number of bytes received */

		//PCD-BUES-V2
		void PcdBuesSpecial(uint PcdConn, uint Command);
		void PcdBuesSqlCmd(uint PcdConn, uint Command); // Identifier of an active communication link (connection)
		void PcdChannelList(IntPtr hParentWnd, ref tagPCDOPENDATA lpOpenData);
		void PcdChannelListEx(IntPtr hParentWnd, string chanIniFileName, uint dwFlags, 
			ref tagPCDOPENDATA lpOpenData);
		void PcdCloseStatusWindow(IntPtr hStatusWnd);	// external close of status window (optional)
		void PcdCompare(uint PcdConn, uint Cpu, string lpszFileName); 	// compares the PCD-memory with an S3-file
		int PcdConnectionDialog(IntPtr hParentWnd, ref tagPCDOPENDATA lpOpenData);
		int PcdConnectionDialogEx(IntPtr hParentWnd, /* Window to receive notifications (can be NULL) */ 
			string chanIniFileName, /* INI file with channels (can be NULL) */ 
			uint dwFlags,  /* PCDOPENDATA flags (PCD_._ ) */ 
			ref tagPCDOPENDATA lpOpenData /* Open data structure (may not be NULL) */
			); 	
		int PcdConnectionDialogEx2(IntPtr hParentWnd, /* Window to receive notifications (can be NULL) */
			string persIniFileName, /* INI file to use for reading/writing the PERS.INI file (can be NULL for default) */
			string chanIniFileName, /* INI file with channels (can be NULL) */
			uint dwFlags,  /* PCDOPENDATA flags (PCD_._ ) */
			ref tagPCDOPENDATA lpOpenData  /* Open data structure (MUST BE NOT NULL) */
			);
		void PcdCopyToFlash(uint PcdConn, 		// Identifier of an active communication link (connection)
			uint dwFlags,     	// Flags, */
			/// reserved for future use
			IntPtr hCallbackWnd);	// Window to receive status messages (can be NULL to disable callback)

		void PcdDownload(uint PcdConn, 			// Identifier of an active communication link (connection)
			string lpszFileName, // S3 Filename
			uint Cpu, 		 // CPU-Number, normally 1
			uint Control,  	 // PCD/CPU--parameters to be reset after download
			IntPtr hCallbackWnd);	 // Window to receive status messages (can be NULL to disable callback)
		void PcdDownloadBlock(uint PcdConn, 	// Identifier of an active communication link (connection)
			string lpszFileName, // S3 Filename
			uint BlockType, 	// see WrS3toNT.CPP//etBlockCrcState()
			uint BlockNumber,  	// Number of XOB (0-255), PB (0-89),
			uint Control,  		// PCD/CPU--parameters to be reset after download
			IntPtr hCallbackWnd);	// Window to receive status messages (can be NULL to disable callback)
		// deletes a flash block (READ/WRITE mode)
		void PcdFBDataDelete (uint PcdConn, 	// connection id
			uint blockType,     // block type  
			string blockName,	// block name
			uint cookie,        // cookie for callback function
			LP_RWPCDBLOCK_NOTIFY notify);

		//get information about the size of selected flash block
		void PcdFBDataSize(uint PcdConn, 	// connection id
			uint blockType,     // block type
			string blockName,	// block name
			ref uint lpSize,    // block size	
			ref uint lpCrc32);   // block crc 32
		void PcdMessageBox(
			/// Allows the PCD-Comm-Interface to display Windows Message Boxes.
			string lpszTitle, // Window caption to use
			string lpszText, // Prompt text to display
			ushort nType); // Message box type flags (see SCommWin.h)
		void PcdPhonebookDialog(IntPtr hParentWnd, uint Flags, ref tagPCDPHONEBOOK lpPhonebook);

		// read a short block (READ/WRITE mode)
		void PcdRDBData(uint PcdConn,      // connection id
			uint blockType,     // block type  
			uint blockNumber,	// block number
			uint blockAddress,  // block address
			ref uint lpDataSize, // pointer to datasize 
			ref byte lpData,     // data array []
			uint cookie,        // cookie for callback function
			LP_RWPCDBLOCK_NOTIFY notify);

		//read a short block (READ/WRITE mode) in data stream mode
		void PcdRDBDataStream(uint PcdConn,      // connection id
			uint blockType,     // block type  
			uint blockNumber,	// block number
			ref uint dataSize,   // datasize 
			ref byte lpData,     // data array []
			uint cookie,        // cookie for callback function
			LP_RWPCDBLOCK_NOTIFY notify);

		// read a flash block (READ/WRITE mode)
		void PcdRDFBData(uint PcdConn,      // connection id
			uint blockType,     // block type  
			string blockName,	// block name
			uint blockAddress,  // block address
			ref uint lpDataSize, // pointer to datasize
			ref byte lpData,      // data array []
			uint cookie,        // cookie for callback function
			LP_RWPCDBLOCK_NOTIFY notify);

		// read a flash block (READ/WRITE mode) in data stream mode
		void PcdRDFBDataStream(uint PcdConn,      // connection id
			uint blockType,     // block type  
			string blockName,	// block name
			ref uint dataSize,   // datasize 
			ref byte lpData,     // data array []
			uint cookie,        // cookie for callback function
			LP_RWPCDBLOCK_NOTIFY notify);
		void PcdRdMemoryMap(uint PcdConn, ref uint lpMemSize, ref uint lpExtSize,
			ref tagPCDMEMALLOC lpMemAlloc, ref IntPtr lpszProgNames); // returns structure of pcd memory allocation as read when the connection was established
		void PcdSetClockDialog(uint PcdConn, IntPtr hParentWnd);
		IntPtr PcdStatusDialog(IntPtr hParentWnd, ref tagPCDOPENDATA lpOpenData);
		void PcdUpload(uint PcdConn, uint Cpu, 
			string lpszFilename,	uint Control, IntPtr hCallbackWnd);
		void PcdWrAllocation	(uint PcdConn, 		// Identifier of an active communication link (connection)

            /// <summary>
            /// Memory allocation.
            /// Structure with number of PB's, DB's, TB's - 
			/// can be NULL to use default (all available)
            /// </summary>
            ref tagPCDMEMALLOC lpMemAlloc,

            /// <summary>
            /// Pointer to buffer with binary special bus configuration - 
            /// can be NULL if not needed
            /// </summary>
            ref tagPCDSBUSDATA lpSbusData, 	

            /// <summary>
            /// Pointer to buffer with binary extended header - 
            /// can be NULL if not needed
            /// </summary>
            ref tagPCDEXTHDR2 lpExtHeader, 

            uint Control               /* PCD/CPU--parameters to be reset after this operation */
			);


		// write a short block (READ/WRITE mode)
		void PcdWRBData(uint PcdConn,      // connection id
			uint blockType,     // block type  
			uint blockNumber,	// block number
			uint blockAddress,  // block address
			uint dataSize,      // datasize 
			string lpData,      // data array []
			uint cookie,        // cookie for callback function
			LP_RWPCDBLOCK_NOTIFY notify);

		// write a short block (READ/WRITE mode) in data stream mode
		void PcdWRBDataStream(uint PcdConn,      // connection id
			uint blockType,     // block type  
			uint blockNumber,	// block number
			uint blockSize,     // datasize 
			string lpData,      // data array []
			uint cookie,        // cookie for callback function
			LP_RWPCDBLOCK_NOTIFY notify);

		// write a flash block (READ/WRITE mode)
		void PcdWRFBData(uint PcdConn,      // connection id
			uint blockType,     // block type  
			string blockName,	// block name
			uint blockAddress,  // block address
			uint dataSize,      // datasize 
			string lpData,      // data array []
			uint cookie,        // cookie for callback function
			LP_RWPCDBLOCK_NOTIFY notify);

		// write a flash block (READ/WRITE mode) in data stream mode
		void PcdWRFBDataStream(uint PcdConn,      // connection id
			uint blockType,     // block type  
			string blockName,	// block name
			uint blockSize,     // datasize 
			string lpData,      // data array []
			uint cookie,        // cookie for callback function
			LP_RWPCDBLOCK_NOTIFY notify);
	}

}
