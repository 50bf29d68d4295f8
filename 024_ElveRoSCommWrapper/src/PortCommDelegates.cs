/*
 * Declares shared numeric constants: combinable flag bits, ordinal baud-rate codes, and CPU type
 * and subtype codes.
 */
namespace ElveRo.SCommWrapper
{
    #region enums

    /// <summary>
    /// Each member is a distinct single bit, so values combine with bitwise OR and are tested with
    /// AND; for example PCD_ZERO | PCD_NEG is 12.
    /// </summary>
    public enum enumAccuFlags
    {
      PCD_ZERO  = 8,
      PCD_NEG   = 4,
      PCD_ERROR = 2,
      PCD_ACCU  = 1,
    };

    public enum enumBUESFLAGS
    {
        BUES_RAW_MODE   = 1,
    }

    /// <summary>
    /// Members are ordinal codes, not rates: PCD_110 is 0 and each later member adds one, so
    /// PCD_76800 is 10 and PCD_57600 is 11.
    /// </summary>
    public enum enumBaudRate
    {
        PCD_110 = 0,
        PCD_150,
        PCD_300, 
        PCD_600,
        PCD_1200, 
        PCD_2400, 
        PCD_4800, 
        PCD_9600, 
        PCD_19200, 
        PCD_38400, 
        PCD_76800,
        PCD_57600, 
        PCD_115200, 
        /// <summary>
        /// Aliases PCD_115200, so its value is 12.
        /// </summary>
        PCD_LASTBAUDRATE = PCD_115200
    };

    public enum enumCHANNELDLGEXFLAGS
    {
        CHANNELEX_MERGE = 1,
    }

    public enum enumCPUSubType
    {
        PCDX_M1         = 1,
        PCDX_M2         = 2,
        PCDX_M3         = 3,
        PCDX_M4         = 4,
        PCDX_M5         = 5,

        PCDX_M150       = 0x0F,
        PCDX_M170       = 0x11,

        PCDX_M480       = 0x30,
        PCDX_T770       = 0x4D,
        PCDX_M910       = 0x5B,
    };

    public enum enumCPUType
    {
        PCDUNKNOWN       = 0,
        PCD1             = 1,
        PCD2             = 2,
        PCD3             = 3,
        PCD4             = 4,
        PCD5             = 5,
        PCD6             = 6,
        PCD7             = 7,
        PCS1             = 8,
        PCD7V            = 9,
       
        PCDMxx7          = 0xff,

        /// <summary>
        /// Equals PCS1 (8), so PCD7V (9) and PCDMxx7 (255) lie above this marker.
        /// </summary>
        PCD_LAST_TYPE    = PCS1
    };

    #endregion enums

}
