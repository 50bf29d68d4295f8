/*
 * Holds one 32-bit unsigned value as a data block element that reports 4 bytes. In the DB format
 * it is written as decimal, or as hexadecimal when toHex is set; in the XX7 format it is always
 * DW#16# hexadecimal, for example 255 gives DW#16#FF.
 */
using System;


namespace ElveRo.PG5.DBBuilder
{
  public class DWordElement : ADBElement
  {
    private uint val;
    /// <summary>
    /// Set only by the three-argument constructor; otherwise false, so GetValueString returns
    /// decimal text.
    /// </summary>
    private bool toHex;

    public uint Value
    {
      get { return val; }
      set { val = value; }
    } // Value
  
    
    public DWordElement(uint val, string comment, bool toHex) 
      : base (comment)
    {
      this.val = val;
      this.toHex = toHex;
    } // Ctor


    public DWordElement(uint val, string comment)
      : base(comment)
    {
      this.val = val;
    } // Ctor


    public DWordElement(uint val)
    {
      this.val = val;
    } // Ctor


    public override string GetValueString()
    {
      if (toHex)
      {
        return ToHex(val);
      }
      else // normal
      {
        return val.ToString();
      }
    } // GetValueString


    public override string GetValueStringXX7()
    {
      return string.Format( "DW#16#{0:X}", val );
    } // GetValueStringXX7


    public override string GetTypeStringXX7()
    {
      return "DWORD";
    } // GetTypeStringXX7


    public override int GetValueSize()
    {
      return 4;
    } // GetValueSize


    private string ToHex(uint val)
    {
      // For example, 255 gives "0FFH": a leading 0 and a trailing H around the uppercase hex
      // digits.
      return String.Format("0{0:X}H", val);
    } // ToHex
  } // DWordElement
}
