/*
 * Plain data types that describe a device module's configuration. They record where the module
 * sits (slot type and board slot number), the raw configuration bytes for each I/O slot it uses,
 * and the input and output transfer functions. Input transfers copy from a numeric source address
 * into typed media, and output transfers copy from typed media to a numeric destination address.
 * ModuleConfiguration gathers the others in lists, and it stores the count fields next to those
 * lists separately.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ElveRo.PG5.ConfigurationConversion
{
    /// <summary>
    /// Because this is a struct holding List and MemoryStream references, copying it copies only
    /// the references, so every copy shares the same lists and streams.
    /// </summary>
    public struct ModuleConfiguration
    {
        public string sModuleIndentifier;
        public SlotTypes slotType;
        public UInt16 usBoardSlotNumber;
        public UInt16 usNumberOfIOSlotConfigurationUsedByModule;
        public List<IOSlotConfiguration> ioSlotConfiguration;
        public int iNumberOfInputTransferFunction;
        public List<InputTransferDefinition> inputTransferDefinitionList;
        public int iNumberOfOutputTransferFunction;
        public List<OutputTransferDefinition> outputTransferDefinitionList;
    }

    public struct IOSlotConfiguration
    {
        public UInt16 usGlobalSlotNumber;
        public UInt16 usModuleIdent;
        public MemoryStream streamConfigurations;
    }

    public struct InputTransferDefinition
    {
        public bool bEnabled;
        public byte byFunctionNumber;
        public byte byNumberOfElement;
        public UInt32 iSourceAddress;
        public ElveRo.PG5.SymbolDefinitionBuilder.SymbolType DestinationMediaType;
        public UInt32 iDestinationMediaAddress;
    }

    public struct OutputTransferDefinition
    {
        public bool bEnabled;
        public byte byFunctionNumber;
        public byte byNumberOfElement;
        public ElveRo.PG5.SymbolDefinitionBuilder.SymbolType SourceMediaType;
        public UInt32 iSourceMediaAddress;
        public UInt32 iDestinationAddress;
    }

    public enum SlotTypes { IOSlot, Expansion, OnboardIO };
    public enum PeripheralAddressDefinitionType { auto, userdef };
}
