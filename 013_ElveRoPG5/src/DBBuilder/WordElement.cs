/*
 * Holds one 16-bit unsigned value as a 2-byte data block element, written as decimal in the DB
 * format and as W#16# hexadecimal in the XX7 format.
 */
namespace ElveRo.PG5.DBBuilder
{
  public class WordElement : ADBElement
  {
    private ushort val;

    public ushort Value
    {
      get { return val; }
      set { val = value; }
    } // Value
  
    
    public WordElement( ushort val, string comment )
      : base( comment )
    {
      this.val = val;
    } // Ctor


    public WordElement( ushort val )
    {
      this.val = val;
    } // Ctor


    public override string GetValueString()
    {
      return val.ToString();
    } // GetValueString


    public override string GetValueStringXX7()
    {
      // For example, 4660 gives W#16#1234, with no zero padding added.
      return string.Format( "W#16#{0:X}", val );
    } // GetValueStringXX7


    public override string GetTypeStringXX7()
    {
      return "WORD";
    } // GetTypeStringXX7


    public override int GetValueSize()
    {
      return 2;
    } // GetValueSize
  } // WordElement
}
