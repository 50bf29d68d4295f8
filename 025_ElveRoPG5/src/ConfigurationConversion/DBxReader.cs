/*
 * Parses a binary configuration file into a list of ModuleConfiguration objects. The file is a
 * sequence of length-prefixed records. OpenAndRead clears the per-read lists and then lets
 * OpenBinFile loop over the records. GetPartType reads each record's type tag and dispatches to
 * one Get* handler, which appends to the instance lists or fields. Reading stops at the end of the
 * file or at the first record a handler rejects. MergeConfiguration then walks the module
 * descriptions in file order, attaches the matching slot configurations, and deals out the
 * transfer definitions by position. All state lives in the instance and is overwritten by the next
 * OpenAndRead call, so one reader must not serve two reads at once.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Diagnostics;

using ElveRo.PG5.SymbolDefinitionBuilder;
using ElveRo.PG5.DBxBinaryReaders;

namespace ElveRo.PG5.ConfigurationConversion
{
  /// <summary>
  /// The DBxReader class allows to open dbx file and retrieve the whole configuration.
  /// It reads the DBx file, merges collected elements to find the configuration and 
  /// stores them into a list of ModuleConfiguration.
  /// </summary>
  public class DBxReader
  {
    #region Internal types

    // used to compound the DBx configuration
    class DBxModuleDescription
    {
      /// <summary>
      /// Taken from the first byte of a type 12 record. Only IOSlot and OnboardIO modules receive
      /// slot and transfer data in MergeConfiguration.
      /// </summary>
      public SlotTypes slotType;
      /// <summary>
      /// Read from a single byte, so it is at most 255, even though the field is a ushort.
      /// </summary>
      public ushort usNumberOfIOSlotConfigurations;
      /// <summary>
      /// Holds one global slot number per IO slot configuration, in file order. The list is created
      /// only when the count is above zero, so a count of 0 leaves it null.
      /// </summary>
      public List<ushort> globalSlotNumbers;
      public ushort usBoardSlotNumber;
      public string sModuleIdent;
      public ushort usNumberOfInputTransferFunction;
      public ushort usNumberOfOutputTransferFunction;
      /// <summary>
      /// One byte per input transfer position of the module. MergeConfiguration only tests each
      /// entry against 255, which marks an unused position that receives a disabled placeholder.
      /// </summary>
      public int[] iTransferInputOrder;
      public int[] iTransferOutputOrder;
    };

    /// <summary>
    /// Raw entry from a type 2 or type 3 record, which is later matched to a module description by
    /// slot number.
    /// </summary>
    class DBxSlotConfiguration
    {
      public ushort usSlotNumber;
      public ushort usModuleIdent;
      /// <summary>
      /// Holds the bytes that follow the module ident, entry length and slot number. They are
      /// handed on unparsed to IOSlotConfiguration.streamConfigurations.
      /// </summary>
      public MemoryStream streamConfiguration;
    };

    #endregion

    #region definitions

    /// <summary>
    /// Function numbers 0 to 15 describe output transfers, whose source is a register or flag.
    /// Numbers 128 to 144 describe input transfers, whose destination is a register or flag.
    /// GetInputTransferDefinition and GetOutputTransferDefinition each accept only their own set
    /// and reject every other value.
    /// </summary>
    const byte byTRANSFER_8FLAGTOPIBYTESWAP = 0;
    const byte byTRANSFER_16FLAGTOPIWORDSWAP = 1;
    const byte byTRANSFER_BYTEOFREGISTEREXPANDED = 2;
    const byte byTRANSFER_WORDOFREGISTEREXPANDED = 3;
    const byte byTRANSFER_BYTEOFREGISTERCONCATENATED = 4;
    const byte byTRANSFER_WORDOFREGISTERCONCATENATED = 5;
    const byte byTRANSFER_DOUBLEBYTEOFREGISTEREXPANDED = 6;
    const byte byTRANSFER_WORDOFREGISTEREXPANDEDSWAPPED = 7;
    const byte byTRANSFER_WORDOFREGISTERCONCATENATEDSWAPPED = 8;
    const byte byTRANSFER_DOUBLEBYTEOFREGISTEREXPANDEDSWAPPED = 9;

    const byte byTRANSFER_8FLAGTOPIBYTE = 10;
    const byte byTRANSFER_16FLAGTOPIWORD = 11;
    const byte byTRANSFER_BYTEOFREGISTERSIGNEDEXPANDED = 12;
    const byte byTRANSFER_WORDOFREGISTERSIGNEDEXPANDED = 13;
    const byte byTRANSFER_WORDOFREGISTERSWAPPEDSIGNEDEXPANDED = 14;
    const byte byTRANSFER_REGISTERTODWORD = 15;

    /// <summary>
    /// Threshold used by GetInOutTransferDefinition: a function number above 127 is read as an
    /// input transfer, and 127 or below as an output transfer.
    /// </summary>
    const byte byTRANSFER_MAX_MEDIA_TO_IMAGE = 127;
    const byte byTRANSFER_BYTETO8FLAGSWAPBYTE = 128;
    const byte byTRANSFER_WORDTO16FLAGSWAPBYTE = 129;
    const byte byTRANSFER_BYTETOREGISTEREXPANDED = 130;
    const byte byTRANSFER_WORDTOREGISTEREXPANDED = 131;
    const byte byTRANSFER_BYTETOREGISTERCONCATENATED = 132;
    const byte byTRANSFER_WORDTOREGISTERCONCATENATED = 133;
    const byte byTRANSFER_DOUBLEBYTETOREGISTEREXPANDED = 134;
    const byte byTRANSFER_WORDTOREGISTEREXPANDEDSWAPPED = 135;
    const byte byTRANSFER_WORDTOREGISTERCONCATENATEDSWAPPED = 136;
    const byte byTRANSFER_DOUBLEBYTETOREGISTEREXPANDEDSWAPPED = 137;

    const byte byTRANSFER_BYTETO8FLAG = 138;
    const byte byTRANSFER_WORDTO16FLAG = 139;
    const byte byTRANSFER_BYTETOREGISTERSIGNEDEXPANDED = 140;
    const byte byTRANSFER_WORDTOREGISTERSIGNEDEXPANDED = 141;
    const byte byTRANSFER_WORDTOREGISTERSWAPPEDSIGNEDEXPANDED = 142;
    const byte byTRANSFER_DWORDTOREGISTER = 143;
    const byte byTRANSFER_DWORDTOREGISTERSWAPPED = 144;
    
    /// <summary>
    /// Every warning and info message in this class is written only when this switch is set to the
    /// matching level. The switch is public, so callers can change its level at run time.
    /// </summary>
    public TraceSwitch DBxReaderSwitch = new TraceSwitch("DBxReaderSwitch", "DBx reader trace switch");

    #endregion

    #region fields

    /** Header **/
    string sHeaderName;

    /** DBx configurator version **/
    ushort usDBXStructureVersion;
    ushort usConfigurationUtilityVersion;

    /**  Input/Output transfer definition **/
    ushort usNumberOfInputTransfer;
    /// <summary>
    /// Both counts come from a type 8 record and are only stored. MergeConfiguration uses the real
    /// list lengths instead.
    /// </summary>
    ushort usNumberOfOutputTransfer;

    /// <summary>
    /// Filled in file order by type 10 records. The order matters because MergeConfiguration
    /// assigns definitions to modules by position alone.
    /// </summary>
    List<InputTransferDefinition> inputTransferDefinitionList;
    List<OutputTransferDefinition> outputTransferDefinitionList;

    /** IO Slot configuration **/
    List<DBxSlotConfiguration> dbxIOSlotConfigurationList;
    /** On board IO configuration **/
    List<DBxSlotConfiguration> dbxOnboardIOConfigurationList;

    /** IO module description **/
    List<DBxModuleDescription> dbxModuleDescriptionList;

    /** Module configuration list **/
    List<ModuleConfiguration> moduleConfigurationList;

    /** Peripheral address definition **/
    PeripheralAddressDefinitionType peripheralAddressDef;

     #endregion

    #region life cycle

    /// <summary>
    /// The working lists are created once here and only cleared on later reads.
    /// moduleConfigurationList is created lazily in MergeConfiguration.
    /// </summary>
    public DBxReader()
    {
      inputTransferDefinitionList = new List<InputTransferDefinition>();
      outputTransferDefinitionList = new List<OutputTransferDefinition>();

      /** IO Slot configuration **/
      dbxIOSlotConfigurationList = new List<DBxSlotConfiguration>();
      /** On board IO configuration **/
      dbxOnboardIOConfigurationList = new List<DBxSlotConfiguration>();

      /** IO module description **/
      dbxModuleDescriptionList = new List<DBxModuleDescription>();
    }

    #endregion

    #region public methods

    /// <summary>
    /// Opens the DBx file which name is passed as a parameter, reads the contents and
    /// returns a list of module configuration.
    /// </summary>
    /// <param name="sFilePath">DBx file.</param>
    /// <returns>The list of module configuration if succeeded, a null list if failed.</returns>
    public List<ModuleConfiguration> OpenAndRead(string sFilePath)
    {
      // Init member lists
      InitList();
      // Resetting to null means a file with no module description records returns null. For
      // example, a missing path makes OpenBinFile return at once, MergeConfiguration adds nothing,
      // and the call returns null.
      moduleConfigurationList = null;

      // Read the DBx file.
      OpenBinFile(sFilePath);

      // Merge configuration
      MergeConfiguration();

      // The result holds one entry per module description record, Expansion modules included, or
      // is null if none was read. A list returned earlier is never touched again, because the next
      // read starts from null and builds a new list.
      return moduleConfigurationList;
    }

    /// <summary>
    /// Returns the peripheral address definition fond in the DBx.
    /// </summary>
    /// <remarks>Available after a call to OpenAndRead.</remarks>
    public PeripheralAddressDefinitionType PeripheralAddressDefType { get { return peripheralAddressDef; } }

    #endregion
    
    #region private methods

    /// <summary>
    /// Initializes member lists except the module configuration list.
    /// </summary>
    private void InitList()
    {
      // Every list that a read fills is cleared here, so nothing from a previous file leaks into
      // the merge.
      inputTransferDefinitionList.Clear();
      outputTransferDefinitionList.Clear();

      /** IO Slot configuration **/
      dbxIOSlotConfigurationList.Clear();
      /** On board IO configuration **/
      dbxOnboardIOConfigurationList.Clear();

      /** IO module description **/
      dbxModuleDescriptionList.Clear();
    }

    /// <summary>
    /// Opens the Dbx binary file and drives the reading. 
    /// </summary>
    /// <param name="sFilePath">DBx file path.</param>
    private void OpenBinFile(string sFilePath)
    {
      // A missing file is only traced. No exception is raised, and OpenAndRead then returns null.
      if (!File.Exists(sFilePath))
      {
        Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to open bin file '{0}'.", sFilePath));
        return;
      }
      // An open failure other than a missing file, such as a sharing or access error, is not
      // caught here and propagates out of OpenAndRead.
      FileStream fileStream = new FileStream(sFilePath, FileMode.Open, FileAccess.Read);

      // Read all structures in stream
      DBxBinaryReader binaryFileReader = new DBxBinaryReader(fileStream);
      // Each record starts with a ushort total length that counts the length field itself. The
      // remaining length minus 2 bytes begin with a two-byte type tag. For example, a length of 6
      // reads 4 bytes: the type tag plus 2 payload bytes.
      ushort usStreamLength;
      MemoryStream partStream;
      do
      {
        // Read stream length
        try
        {
          // An EndOfStreamException while reading the length is the normal way the loop ends after
          // the last record.
          usStreamLength = binaryFileReader.ReadUInt16();
        }
        catch (EndOfStreamException)
        {
          Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, "Verbose : end of stream reached.");
          break;
        }

        // Read stream
        try
        {
          // The record is copied into its own read-only stream, so a handler cannot read past its
          // record into the next one. A length below 2 yields a negative byte count, which lands
          // in the catch and stops the read.
          partStream = new MemoryStream(binaryFileReader.ReadBytes(usStreamLength - sizeof(ushort)), false);
        }
        catch (Exception exception)
        {
          Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read stream part ({0}).", exception.Message));
          partStream = null;
          break;
        }
      }
      while (GetPartType(partStream));
      binaryFileReader.Close();
      fileStream.Close();
    }

    /// <summary>
    /// Reads the two-byte type tag at the start of one record and returns the chosen handler's
    /// result. The handler's reader is positioned just after the tag, so each handler sees only the
    /// payload.
    /// </summary>
    private bool GetPartType(MemoryStream streamPart)
    {
      // A fresh reader is built per record. Any read past the end of this record throws inside the
      // handler, which then reports failure.
      DBxBinaryReader dbxBinaryReader = new DBxBinaryReader(streamPart);

      ushort usStructureType;

      try
      {
        usStructureType = dbxBinaryReader.ReadUInt16();
      }
      catch (Exception exception)
      {
        Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read the structure type ({0}).", exception.Message));
        return false;
      }

      // Only tags 0, 1, 2, 3, 8, 10, 11 and 12 are recognised. Any other tag returns false, which
      // ends the read of the whole file.
      switch (usStructureType)
      {
      case 0:
        return GetHeader(dbxBinaryReader);

      case 1:
        return GetConfiguratorVersion(dbxBinaryReader);

      case 2:
        return GetIOSlotsConfiguration(dbxBinaryReader);

      case 3:
        return GetOnboardIOConfiguration(dbxBinaryReader);

      case 8:
        return GetInputOutputAreaDef(dbxBinaryReader);

      case 10:
        return GetInOutTransferDefinition(dbxBinaryReader);

      case 11:
        return GetPeripheralAddressDefinition(dbxBinaryReader);

      case 12:
        return GetIOModuleDescription(dbxBinaryReader);
        
      default:
        Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unknow structure type '{0}'.", usStructureType.ToString()));
        return false;
      }
    }

    /// <summary>
    /// Reads the header.
    /// </summary>
    private bool GetHeader(DBxBinaryReader binaryReader)
    {
      // The header is everything after the type tag: the record length minus the 2 tag bytes. For
      // example, a 10-byte record gives 8 header bytes. ASCII decoding turns any byte above 127
      // into '?'.
      bool bSucceeded = true;

      // Get header
      try
      {
        // For Unicode we need uint16 / ASCII uint8
        sHeaderName = ASCIIEncoding.ASCII.GetString(binaryReader.ReadBytes((int)(binaryReader.BaseStream.Length - sizeof(ushort))));
        return true;
      }
      catch (Exception exception)
      {
        Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to get header info ({0}).", exception.Message));
        bSucceeded = false;
      }

      return bSucceeded;
    }

    /// <summary>
    /// Reads the configurator version.
    /// </summary>
    private bool GetConfiguratorVersion(DBxBinaryReader binaryReader)
    {
      // Reads two ushort values in a fixed order: the structure version, then the configurator
      // version. Extra bytes in the record are ignored, and a record shorter than 4 bytes is
      // rejected.
      try
      {
        usDBXStructureVersion = binaryReader.ReadUInt16();
      }
      catch (Exception exception)
      {
        Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to get DBx structure version ({0}).", exception.Message));
        return false;
      }

      try
      {
        usConfigurationUtilityVersion = binaryReader.ReadUInt16();
      }
      catch (Exception exception)
      {
        Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to get configurator version ({0}).", exception.Message));
        return false;
      }

      return true;
    }

    /// <summary>
    /// Reads the IO Slot configurations.
    /// </summary>
    private bool GetIOSlotsConfiguration(DBxBinaryReader binaryReader)
    {
      // One record holds any number of slot entries back to back, up to the end of the record.
      // Each entry is: ushort module ident, ushort entry length (which counts its own three ushort
      // fields), ushort slot number, then entry length minus 6 configuration bytes. For example,
      // an entry length of 10 gives 4 configuration bytes.
      DBxSlotConfiguration newSlotConfiguration;
      ushort usStreamLength;
      uint uiNumberOfSlots = 0;
      for (; ; )
      {
        newSlotConfiguration = new DBxSlotConfiguration();

        // Get module id
        try
        {
          newSlotConfiguration.usModuleIdent = binaryReader.ReadUInt16();
        }
        catch (EndOfStreamException)
        {
          // Running out of data exactly at an entry boundary is the normal end of the record, so
          // the handler reports success.
          Trace.WriteLineIf(DBxReaderSwitch.TraceInfo, string.Format("Info : End of stream : {0} slot(s) found.", uiNumberOfSlots.ToString()));
          break;
        }
        catch (Exception exception)
        {
          Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read slot configuration ('{0}').", exception.Message));
          return false;
        }

        try
        {
          usStreamLength = binaryReader.ReadUInt16();

          // Get slot number
          newSlotConfiguration.usSlotNumber = binaryReader.ReadUInt16();

          // Get stream configuration
          newSlotConfiguration.streamConfiguration = new MemoryStream(binaryReader.ReadBytes(usStreamLength - 3 * sizeof(ushort)));

          // Store module configuration
          dbxIOSlotConfigurationList.Add(newSlotConfiguration);
          uiNumberOfSlots++;
        }
        catch (Exception exception)
        {
          Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read slot configuration ('{0}').", exception.Message));
          // A failure partway through an entry rejects the record and stops the file read. Entries
          // already added stay in the list and are still merged.
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Uses the same entry layout as GetIOSlotsConfiguration, but stores entries in the onboard
    /// list. GetDBxSlotConfigurationFromList searches this list for modules of any slot type other
    /// than IOSlot.
    /// </summary>
    private bool GetOnboardIOConfiguration(DBxBinaryReader binaryReader)
    {
      DBxSlotConfiguration newSlotConfiguration;
      ushort usStreamLength;
      uint uiNumberOfSlots = 0;
      for (; ; )
      {
        newSlotConfiguration = new DBxSlotConfiguration();

        // Get module id
        try
        {
          newSlotConfiguration.usModuleIdent = binaryReader.ReadUInt16();
        }
        catch (EndOfStreamException)
        {
          Trace.WriteLineIf(DBxReaderSwitch.TraceInfo, string.Format("Info : End of stream : {0} slot(s) found.", uiNumberOfSlots.ToString()));
          break;
        }
        catch (Exception exception)
        {
          Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read slot configuration ('{0}').", exception.Message));
          return false;
        }

        try
        {
          usStreamLength = binaryReader.ReadUInt16();

          // Get slot number
          newSlotConfiguration.usSlotNumber = binaryReader.ReadUInt16();

          // Get stream configuration
          newSlotConfiguration.streamConfiguration = new MemoryStream(binaryReader.ReadBytes(usStreamLength - 3 * sizeof(ushort)));

          // Store module configuration
          dbxOnboardIOConfigurationList.Add(newSlotConfiguration);
          uiNumberOfSlots++;
        }
        catch (Exception exception)
        {
          Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read slot configuration ('{0}').", exception.Message));
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Reads the input area definition
    /// </summary>
    private bool GetInputOutputAreaDef(DBxBinaryReader binaryReader)
    {
      // The record holds four ushort values. The first and third are read into the local only to
      // move past them; the second and fourth are kept as the input and output transfer counts.
      try
      {
        ushort usNumberOfInputsOutputsTransfer;

        usNumberOfInputsOutputsTransfer = binaryReader.ReadUInt16();
        usNumberOfInputTransfer = binaryReader.ReadUInt16();
        usNumberOfInputsOutputsTransfer = binaryReader.ReadUInt16();
        usNumberOfOutputTransfer = binaryReader.ReadUInt16();
      }
      catch (Exception exception)
      {
        Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read slot configuration ('{0}').", exception.Message));
        return false;
      }

      return true;
    }

    /// <summary>
    /// Reads input or output transfer definition.
    /// </summary>
    private bool GetInOutTransferDefinition(DBxBinaryReader binaryReader)
    {
      // Each type 10 record describes one transfer. Its first byte is the function number, which
      // selects the input or output layout. For example, 130 is read as an input to a register and
      // 2 as an output from a register.
      byte byFunctionNumber;

      // Get function number
      try
      {
        byFunctionNumber = binaryReader.ReadByte();
      }
      catch (Exception exception)
      {
        Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (function number) ('{0}').", exception.Message));
        return false;
      }

      if (byFunctionNumber > byTRANSFER_MAX_MEDIA_TO_IMAGE)
      {
        return GetInputTransferDefinition(binaryReader, byFunctionNumber);
      }
      else
      {
        return GetOutputTransferDefinition(binaryReader, byFunctionNumber);
      }
    }

    /// <summary>
    /// Reads input transfer definition (byte >= 128).
    /// </summary>
    private bool GetInputTransferDefinition(DBxBinaryReader binaryReader, byte byFunctionNumber)
    {
      // Input layout after the function byte: one byte element count, a uint source address kept
      // as read, and a uint destination address. The destination address is converted to a
      // register or flag number, chosen by the function number.
      InputTransferDefinition newInputTransferDefinition = new InputTransferDefinition();
      newInputTransferDefinition.byFunctionNumber = byFunctionNumber;

      // Get number of elements
      try
      {
        newInputTransferDefinition.byNumberOfElement = binaryReader.ReadByte();
      }
      catch (Exception exception)
      {
        Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (number of elements) ('{0}').", exception.Message));
        return false;
      }

      // Get source address
      try
      {
        newInputTransferDefinition.iSourceAddress = binaryReader.ReadUInt32();
      }
      catch (Exception exception)
      {
        Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (source address) ('{0}').", exception.Message));
        return false;
      }

      // Register destinations are function numbers 130 to 137 and 140 to 144. Flag destinations
      // are 128, 129, 138 and 139. Anything from 145 to 255 falls to the final else and rejects
      // the record.
      if (byFunctionNumber == byTRANSFER_BYTETOREGISTEREXPANDED ||
        byFunctionNumber == byTRANSFER_WORDTOREGISTEREXPANDED ||
        byFunctionNumber == byTRANSFER_BYTETOREGISTERCONCATENATED ||
        byFunctionNumber == byTRANSFER_WORDTOREGISTERCONCATENATED ||
        byFunctionNumber == byTRANSFER_DOUBLEBYTETOREGISTEREXPANDED ||
        byFunctionNumber == byTRANSFER_WORDTOREGISTEREXPANDEDSWAPPED ||
        byFunctionNumber == byTRANSFER_WORDTOREGISTERCONCATENATEDSWAPPED ||
        byFunctionNumber == byTRANSFER_DOUBLEBYTETOREGISTEREXPANDEDSWAPPED ||
        byFunctionNumber == byTRANSFER_BYTETOREGISTERSIGNEDEXPANDED ||
        byFunctionNumber == byTRANSFER_WORDTOREGISTERSIGNEDEXPANDED ||
        byFunctionNumber == byTRANSFER_WORDTOREGISTERSWAPPEDSIGNEDEXPANDED ||
        byFunctionNumber == byTRANSFER_DWORDTOREGISTER ||
        byFunctionNumber == byTRANSFER_DWORDTOREGISTERSWAPPED)
      {
        // Register

        // Set type
        newInputTransferDefinition.DestinationMediaType = SymbolType.Register;

        // Get address
        try
        {
          // A destination address that cannot be converted to a register number rejects the
          // record, which also ends the read of the file.
          if (!LanverexLib.TryToConvertRegisterNumberFromAddress(binaryReader.ReadUInt32(), out newInputTransferDefinition.iDestinationMediaAddress))
          {
            Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, "Warning : unable to read transfer definition (destination address: unable to convert address to register number).");
            return false;
          }
        }
        catch (Exception exception)
        {
          Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (destination address: register) ('{0}').", exception.Message));
          return false;
        }
      }
      else if (byFunctionNumber == byTRANSFER_BYTETO8FLAGSWAPBYTE ||
        byFunctionNumber == byTRANSFER_WORDTO16FLAGSWAPBYTE ||
        byFunctionNumber == byTRANSFER_BYTETO8FLAG ||
        byFunctionNumber == byTRANSFER_WORDTO16FLAG)
      {
        // Flag

        // Set type
        newInputTransferDefinition.DestinationMediaType = SymbolType.Flag;

        // Get address
        try
        {
          if (!LanverexLib.TryToConvertFlagNumberFromAddress(binaryReader.ReadUInt32(), out newInputTransferDefinition.iDestinationMediaAddress))
          {
            Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, "Warning : unable to read transfer definition (destination address: unable to convert address to flag number).");
            return false;
          }
        }
        catch (Exception exception)
        {
          Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (destination address: flag) ('{0}').", exception.Message));
          return false;
        }
      }
      else
      {
        Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (function number not valid '{0}').", byFunctionNumber.ToString()));

        return false;
      }
      // Set to true by default
      newInputTransferDefinition.bEnabled = true;

      // Store function definition
      inputTransferDefinitionList.Add(newInputTransferDefinition);
      return true;
    }

    /// <summary>
    /// Reads output transfer definition (byte &lt; 128).
    /// </summary>
    private bool GetOutputTransferDefinition(DBxBinaryReader dbxBinaryReader, byte byFunctionNumber)
    {
      // Output layout after the function byte: one byte element count, a uint source address
      // converted to a register or flag number, then a uint destination address kept as read.
      OutputTransferDefinition newOutputTransferDefinition = new OutputTransferDefinition();
      newOutputTransferDefinition.byFunctionNumber = byFunctionNumber;

      // Get number of elements
      try
      {
        newOutputTransferDefinition.byNumberOfElement = dbxBinaryReader.ReadByte();
      }
      catch (Exception exception)
      {
        Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (number of elements) ('{0}').", exception.Message));
        return false;
      }

      // Register sources are function numbers 2 to 9 and 12 to 15. Flag sources are 0, 1, 10 and
      // 11. Numbers 16 to 127 fall to the final else and reject the record.
      if (byFunctionNumber == byTRANSFER_BYTEOFREGISTEREXPANDED ||
         byFunctionNumber == byTRANSFER_WORDOFREGISTEREXPANDED ||
         byFunctionNumber == byTRANSFER_BYTEOFREGISTERCONCATENATED ||
         byFunctionNumber == byTRANSFER_WORDOFREGISTERCONCATENATED ||
         byFunctionNumber == byTRANSFER_DOUBLEBYTEOFREGISTEREXPANDED ||
         byFunctionNumber == byTRANSFER_WORDOFREGISTEREXPANDEDSWAPPED ||
         byFunctionNumber == byTRANSFER_WORDOFREGISTERCONCATENATEDSWAPPED ||
         byFunctionNumber == byTRANSFER_DOUBLEBYTEOFREGISTEREXPANDEDSWAPPED ||
         byFunctionNumber == byTRANSFER_BYTEOFREGISTERSIGNEDEXPANDED ||
         byFunctionNumber == byTRANSFER_WORDOFREGISTERSIGNEDEXPANDED ||
         byFunctionNumber == byTRANSFER_WORDOFREGISTERSWAPPEDSIGNEDEXPANDED ||
         byFunctionNumber == byTRANSFER_REGISTERTODWORD)
      {
        // Register

        // Set type
        newOutputTransferDefinition.SourceMediaType = SymbolType.Register;

        // Get address
        try
        {
          if (!LanverexLib.TryToConvertRegisterNumberFromAddress(dbxBinaryReader.ReadUInt32(), out newOutputTransferDefinition.iSourceMediaAddress))
          {
            Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, "Warning : unable to read transfer definition (source address: unable to convert address to register number).");
            return false;
          }
        }
        catch (Exception exception)
        {
          Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (source address: register) ('{0}').", exception.Message));
          return false;
        }
      }
      else if (byFunctionNumber == byTRANSFER_8FLAGTOPIBYTESWAP ||
        byFunctionNumber == byTRANSFER_16FLAGTOPIWORDSWAP ||
        byFunctionNumber == byTRANSFER_8FLAGTOPIBYTE ||
        byFunctionNumber == byTRANSFER_16FLAGTOPIWORD)
      {
        // Flag

        // Set type
        newOutputTransferDefinition.SourceMediaType = SymbolType.Flag;

        // Get address
        try
        {
          if (!LanverexLib.TryToConvertFlagNumberFromAddress(dbxBinaryReader.ReadUInt32(), out newOutputTransferDefinition.iSourceMediaAddress))
          {
            Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, "Warning : unable to read transfer definition (source address: unable to convert address to flag number).");
            return false;
          }
        }
        catch (Exception exception)
        {
          Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (source address: flag) ('{0}').", exception.Message));
          return false;
        }
      }
      else
      {
        Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (function number not valid '{0}').", byFunctionNumber.ToString()));

        return false;
      }
      // Get destination address
      try
      {
        // The destination address is stored raw, without the conversion applied to the source
        // side.
        newOutputTransferDefinition.iDestinationAddress = dbxBinaryReader.ReadUInt32();
      }
      catch (Exception exception)
      {
        Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (destination address) ('{0}').", exception.Message));
        return false;
      }
      // Set to true by default
      newOutputTransferDefinition.bEnabled = true;

      // Store function definition
      outputTransferDefinitionList.Add(newOutputTransferDefinition);
      return true;
    }

    /// <summary>
    /// Reads peripheral address definition.
    /// </summary>
    private bool GetPeripheralAddressDefinition(DBxBinaryReader binaryReader)
    {
      // A type byte of 1 selects auto. Every other value, including 0 and out-of-range bytes,
      // selects userdef.
      byte byType;

      try
      {
        byType = binaryReader.ReadByte();
      }
      catch (Exception exception)
      {
        Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read peripheral address definition ('{0}').", exception.Message));
        return false;
      }

      peripheralAddressDef = ((byType == 1) ? PeripheralAddressDefinitionType.auto : PeripheralAddressDefinitionType.userdef);

      return true;
    }

    /// <summary>
    /// Reads io module description.
    /// </summary>
    private bool GetIOModuleDescription(DBxBinaryReader binaryReader)
    {
      // Layout, each field one byte unless noted: slot type, IO slot count, that many global slot
      // numbers, board slot number, ident length, the ident bytes, input transfer count with that
      // many order bytes, then output transfer count with that many order bytes. A short read
      // anywhere lands in the single catch and rejects the whole record.
      DBxModuleDescription newModuleDescription = new DBxModuleDescription();
      // Slot type
      try
      {
        byte byType;

        byType = binaryReader.ReadByte();

        // Only 0 (IOSlot), 1 (Expansion) and 2 (OnboardIO) are accepted. Any other value rejects
        // the record and stops the file read.
        switch (byType)
        {
        case 0:
          newModuleDescription.slotType = SlotTypes.IOSlot;
          break;

        case 1:
          newModuleDescription.slotType = SlotTypes.Expansion;
          break;

        case 2:
          newModuleDescription.slotType = SlotTypes.OnboardIO;
          break;

        default:
          Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : slot type not valid ('{0}').", byType.ToString()));
          return false;
        }

        // Number of slots
        newModuleDescription.usNumberOfIOSlotConfigurations = binaryReader.ReadByte();

        // Global slot number list
        for (int iIndex = 0; iIndex < newModuleDescription.usNumberOfIOSlotConfigurations; iIndex++)
        {
          // The list is created on the first iteration, so a count of 0 leaves it null.
          // MergeConfiguration never indexes it in that case because its loop uses the same count.
          if (newModuleDescription.globalSlotNumbers == null)
            newModuleDescription.globalSlotNumbers = new List<ushort>();
          newModuleDescription.globalSlotNumbers.Add((ushort)binaryReader.ReadByte());
        }

        newModuleDescription.usBoardSlotNumber = binaryReader.ReadByte();
        int iIdentLength = binaryReader.ReadByte();
        newModuleDescription.sModuleIdent = ASCIIEncoding.ASCII.GetString(binaryReader.ReadBytes(iIdentLength));
        // The last decoded character is dropped, so an ident length of 5 keeps 4 characters. A
        // length of 0 makes Substring(0, -1) throw, which the catch turns into a rejected record.
        newModuleDescription.sModuleIdent = newModuleDescription.sModuleIdent.Substring(0, newModuleDescription.sModuleIdent.Length - 1);

        newModuleDescription.usNumberOfInputTransferFunction = binaryReader.ReadByte();
        // The order array is sized by its count byte, so it always has exactly as many entries as
        // MergeConfiguration iterates over.
        newModuleDescription.iTransferInputOrder = new int[newModuleDescription.usNumberOfInputTransferFunction];
        for (ushort usIndex = 0; usIndex < newModuleDescription.usNumberOfInputTransferFunction; usIndex++)
        {
          newModuleDescription.iTransferInputOrder[usIndex] = binaryReader.ReadByte();
        }

        newModuleDescription.usNumberOfOutputTransferFunction = binaryReader.ReadByte();
        newModuleDescription.iTransferOutputOrder = new int[newModuleDescription.usNumberOfOutputTransferFunction];
        for (int iIndex = 0; iIndex < newModuleDescription.usNumberOfOutputTransferFunction; iIndex++)
        {
          newModuleDescription.iTransferOutputOrder[iIndex] = binaryReader.ReadByte();
        }
      }
      catch (Exception exception)
      {
        Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read slot description ('{0}').", exception.Message));
        return false;
      }

      // The description is added only after every field has been read, so a partial description
      // never reaches the merge.
      dbxModuleDescriptionList.Add(newModuleDescription);

      return true;
    }

    /// <summary>
    /// Builds one ModuleConfiguration per description, in file order. The two transfer indices are
    /// shared across all modules: every order entry other than 255 takes the next unused definition
    /// from the file-order list. For example, with input orders [0,255,1] for module A and [2] for
    /// module B, and three input definitions, A gets def0, a placeholder, then def1, and B gets
    /// def2. Expansion modules receive only their identity fields and consume no transfer
    /// definitions.
    /// </summary>
    private void MergeConfiguration()
    {
      // The find the configuration we must merge the module description with the list of input transfer definition(s) ,the list 
      // of output transfer definition(s) and the IO slot configuration(s) and the onboard IO configuration(s).
      int iInputTransferDefIndex = 0;
      int iOutputTransferDefIndex = 0;

      int iNumberOfInputTransferDef = inputTransferDefinitionList.Count;

      ModuleConfiguration newModuleConfiguration;
      foreach (DBxModuleDescription currentModuleDescription in dbxModuleDescriptionList)
      {
        newModuleConfiguration = new ModuleConfiguration();
        newModuleConfiguration.sModuleIndentifier = currentModuleDescription.sModuleIdent;
        newModuleConfiguration.slotType = currentModuleDescription.slotType;
        newModuleConfiguration.usBoardSlotNumber = currentModuleDescription.usBoardSlotNumber;
        newModuleConfiguration.usNumberOfIOSlotConfigurationUsedByModule = currentModuleDescription.usNumberOfIOSlotConfigurations;
        
        if (newModuleConfiguration.slotType == SlotTypes.OnboardIO || newModuleConfiguration.slotType == SlotTypes.IOSlot)
        {
          // We need to find the corresponding IO slot configuration

          // An IO module description can hold multiple IO slot configurations
          for (ushort usIndex = 0; usIndex < newModuleConfiguration.usNumberOfIOSlotConfigurationUsedByModule; usIndex++)
          {
            IOSlotConfiguration newIOSlotConfiguration = new IOSlotConfiguration();
            // The index is always in range because globalSlotNumbers and the loop bound were built
            // from the same count byte.
            newIOSlotConfiguration.usGlobalSlotNumber = currentModuleDescription.globalSlotNumbers[usIndex];
            
            // The slot type decides which list is searched: IOSlot searches the IO slot list, and
            // OnboardIO searches the onboard list.
            DBxSlotConfiguration dbxIOSlotConfiguration = GetDBxSlotConfigurationFromList(newIOSlotConfiguration.usGlobalSlotNumber, newModuleConfiguration.slotType);
            if (dbxIOSlotConfiguration == null)
            {
              // A slot without a matching entry is skipped rather than failing the merge. The
              // module is still added, and ioSlotConfiguration stays null if no slot matched at
              // all. The message prints the board slot number, not the global slot number that was
              // searched.
              Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to find the slot configuration for slot '{0}'", newModuleConfiguration.usBoardSlotNumber.ToString()));
              continue;
            }
            else
            {
              newIOSlotConfiguration.usModuleIdent = dbxIOSlotConfiguration.usModuleIdent;
              newIOSlotConfiguration.streamConfigurations = dbxIOSlotConfiguration.streamConfiguration;
              // The slot list is created only when the first slot matches.
              if (newModuleConfiguration.ioSlotConfiguration == null)
                newModuleConfiguration.ioSlotConfiguration = new System.Collections.Generic.List<IOSlotConfiguration>();
              newModuleConfiguration.ioSlotConfiguration.Add(newIOSlotConfiguration);
            }
          }

          List<InputTransferDefinition> builtInputTransferDefinitionList = new List<InputTransferDefinition>();
          for (ushort usIndex = 0; usIndex < currentModuleDescription.usNumberOfInputTransferFunction; usIndex++)
          {
            // An order entry of 255 marks an unused position. It gets a disabled placeholder and
            // does not advance iInputTransferDefIndex, so the next real definition goes to the
            // next used position.
            if (currentModuleDescription.iTransferInputOrder[usIndex] != 255)
            {
              if (iInputTransferDefIndex < inputTransferDefinitionList.Count)
              {
                builtInputTransferDefinitionList.Add(inputTransferDefinitionList[iInputTransferDefIndex++]);
              }
              else
              {
                // When the file holds fewer input definitions than used positions, each extra
                // position gets a disabled placeholder and a warning, and the module keeps its
                // full length.
                builtInputTransferDefinitionList.Add(GetUndefinedInputTransferDefinition());
                Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, "Warning : input transfer function not available in list");
              }
            }
            else
            {
              builtInputTransferDefinitionList.Add(GetUndefinedInputTransferDefinition());
            }
          }
          newModuleConfiguration.inputTransferDefinitionList = builtInputTransferDefinitionList;

          List<OutputTransferDefinition> builtOutputTransferDefinitionList = new List<OutputTransferDefinition>();
          for (ushort usIndex = 0; usIndex < currentModuleDescription.usNumberOfOutputTransferFunction; usIndex++)
          {
            // Same rule as for inputs: 255 yields a placeholder without consuming a definition,
            // and any other value takes the next output definition in file order.
            if (currentModuleDescription.iTransferOutputOrder[usIndex] != 255)
            {
              if (iOutputTransferDefIndex < outputTransferDefinitionList.Count)
              {
                builtOutputTransferDefinitionList.Add(outputTransferDefinitionList[iOutputTransferDefIndex++]);
              }
              else
              {
                builtOutputTransferDefinitionList.Add(GetUndefinedOutputTransferDefinition());
                Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, "Warning : output transfer function not available in list");
              }
            }
            else
            {
              builtOutputTransferDefinitionList.Add(GetUndefinedOutputTransferDefinition());
            }
          }
          newModuleConfiguration.outputTransferDefinitionList = builtOutputTransferDefinitionList;

        }
        // The result list is created lazily, so it stays null when there are no module
        // descriptions, which OpenAndRead relies on.
        if (moduleConfigurationList == null)
          moduleConfigurationList = new System.Collections.Generic.List<ModuleConfiguration>();

        moduleConfigurationList.Add(newModuleConfiguration);
      }
    }

    /// <summary>
    /// Get the DBxSlotConfiguration having the specified global slot number in this.
    /// </summary>
    /// <param name="usGlobalSlotNumber">Global slot number of the DBxSlotConfiguration.</param>
    /// <param name="slotType">Type of the slot, selects the IO slot or the onboard IO list.</param>
    /// <returns>The DBxSlotConfiguration having the specified slot number, null if it isn't found in this.</returns>
    DBxSlotConfiguration GetDBxSlotConfigurationFromList(ushort usGlobalSlotNumber, SlotTypes slotType)
    {
      // Linear search in which the first entry with a matching slot number wins, so a later
      // duplicate slot number is never returned. Returns null when nothing matches.
      DBxSlotConfiguration foundDBxSlotConfiguration = null;      

      // Any slot type other than IOSlot searches the onboard list. MergeConfiguration calls this
      // only for IOSlot and OnboardIO.
      if (slotType == SlotTypes.IOSlot)
      {
        foreach (DBxSlotConfiguration currentDBxSlotConfiguration in dbxIOSlotConfigurationList)
        {
          if (currentDBxSlotConfiguration.usSlotNumber == usGlobalSlotNumber)
          {
            foundDBxSlotConfiguration = currentDBxSlotConfiguration;
            break;
          }
        }
      }
      else
      {
        foreach (DBxSlotConfiguration currentDBxSlotConfiguration in dbxOnboardIOConfigurationList)
        {
          if (currentDBxSlotConfiguration.usSlotNumber == usGlobalSlotNumber)
          {
            foundDBxSlotConfiguration = currentDBxSlotConfiguration;
            break;
          }
        }
      }
      return foundDBxSlotConfiguration;
    }

    /// <summary>
    /// Builds the filler entry for an unused or missing transfer position. Only bEnabled is set (to
    /// false); every other field keeps its default value.
    /// </summary>
    private InputTransferDefinition GetUndefinedInputTransferDefinition()
    {
      InputTransferDefinition undefinedInputTransferDefinition = new InputTransferDefinition();
      undefinedInputTransferDefinition.bEnabled = false;
      return undefinedInputTransferDefinition;
    }

    /// <summary>
    /// Output counterpart of GetUndefinedInputTransferDefinition, used by MergeConfiguration to
    /// keep each module's output list at its declared length.
    /// </summary>
    private OutputTransferDefinition GetUndefinedOutputTransferDefinition()
    {
      OutputTransferDefinition undefinedOutputTransferDefinition = new OutputTransferDefinition();
      undefinedOutputTransferDefinition.bEnabled = false;
      return undefinedOutputTransferDefinition;
    }

    #endregion
    
  }
}
