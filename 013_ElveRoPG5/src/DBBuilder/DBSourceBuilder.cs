/*
 * Builds the text source of a data block from an ordered list of ADBElement entries and renders it
 * in two formats. GetDb writes a ';' comment line, an optional DB or DBX header, one line per
 * element and the matching EDB or EDBX end line. GetDbXX7 writes each element's XX7 line,
 * optionally wrapped in per-slot structure blocks. Each Add method creates one element, appends it
 * at the end and returns it so the caller keeps a handle to it. A builder made with the
 * parameterless constructor writes no header or end line and can be spliced into a numbered
 * builder with AddRange, while Size sums the element byte sizes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ElveRo.PG5.SymbolDefinitionBuilder;

namespace ElveRo.PG5.DBBuilder
{
  public class DBSourceBuilder
  {
    /// <summary>
    /// Shared by both renderers and by Size; list order is output order, and AddRange appends
    /// another builder's element objects into this same list.
    /// </summary>
    private List<ADBElement> dbElements;    
    private bool bDBx;
    /// <summary>
    /// Set true only by the numbered constructors; when false, GetDb writes neither the DB/DBX
    /// header nor the end line.
    /// </summary>
    private bool bGeneratesStartEndStatement;
    private uint iNr;
    private string sComment;
    private int iSlotNumber;


    public uint DbNumber
    {
      get 
      {
        return iNr;
      }
      set 
      {
        iNr = value;
      }
    } // DbNumber


    public bool IsDBX
    {
      get 
      { 
        return bDBx; 
      }
      set 
      { 
        bDBx = value; 
      }
    } // IsDBX


    public string Comment
    {
      get 
      { 
        return sComment; 
      }
      set 
      { 
        sComment = value;
      }
    } // Comment


    /// <summary>
    /// Returns the live list, not a copy, so elements added or removed through it change what
    /// GetDb, GetDbXX7 and Size see.
    /// </summary>
    public List<ADBElement> dbElementsList
    {
      get 
      { 
        return dbElements; 
      }
    } // dbElementsList


    public int Size
    {
      get
      {
        int bytesCount = 0;

      // calculate sum of all element sizes
        foreach (ADBElement element in dbElements)
        {
          // Each element reports its own byte count; for example, one DWordElement (4) and one
          // WordElement (2) give a Size of 6.
          bytesCount += element.GetValueSize();
        }

        return bytesCount;
      }
    } // Size


    public int SlotNumber
    {
      get 
      { 
        return iSlotNumber; 
      }
      set 
      {
        iSlotNumber = value;
      }
    } // SlotNumber


    /// <summary>
    /// Numbered block: header and end line are written, and a null sComment suppresses the leading
    /// comment line in GetDb.
    /// </summary>
    public DBSourceBuilder( uint iNr, bool bDBx, string sComment )
    {
      this.bDBx = bDBx;
      this.iNr = iNr;
      this.sComment = sComment;
      bGeneratesStartEndStatement = true;
      dbElements = new List<ADBElement>();
    } // Ctor


    /// <summary>
    /// Same as the three-argument form with a null comment, so GetDb output starts directly with
    /// the DB or DBX line.
    /// </summary>
    public DBSourceBuilder( uint nr, bool dbx )
      : this( nr, dbx, null )
    {
    } // Ctor


    /// <summary>
    /// Segment builder with number 0, not DBX, no comment and no start/end statements, so GetDb
    /// returns only the element lines.
    /// </summary>
    public DBSourceBuilder()
    {
      bGeneratesStartEndStatement = false;
      dbElements = new List<ADBElement>();
    } // Ctor

    
    public ByteElement AddByte( byte btVal, string sComment )
    {
        // Every Add overload follows this pattern: construct the element, append it to the end of
        // dbElements and return it; the overloads without a comment use the element's comment-less
        // constructor.
        ByteElement element = new ByteElement(btVal, sComment);
        dbElements.Add(element);
        return element;
    } // AddByte


    public ByteElement AddByte( byte btVal )
    {
        ByteElement element = new ByteElement(btVal);
        dbElements.Add(element);
        return element;
    } // AddByte


    public WordElement AddWord( ushort iValue, string sComment )
    {
        WordElement element = new WordElement(iValue, sComment);
        dbElements.Add(element);
        return element;
    } // AddWord


    public WordElement AddWord( ushort iVal )
    {
        WordElement element = new WordElement(iVal);
        dbElements.Add(element);
        return element;
    } // AddWord


    public DWordElement AddDWord( uint iVal, string comment, bool bToHex )
    {
        // bToHex selects hexadecimal output in GetDb, so 255 prints as 0FFH instead of 255; the
        // two shorter overloads leave it off.
        DWordElement element = new DWordElement(iVal, comment, bToHex);
        dbElements.Add( element );
        return element;
    } // AddDword


    public DWordElement AddDWord( uint iVal, string sComment )
    {
      DWordElement element = new DWordElement( iVal, sComment );
      dbElements.Add( element );
      return element;
    } // AddDword


    public DWordElement AddDWord( uint iVal )
    {
        DWordElement element = new DWordElement(iVal);
        dbElements.Add(element);
        return element;
    } // AddDword


    public DWordConstElement AddDWordConstant( string sVal, string comment, bool bToHex )
    {
        DWordConstElement element = new DWordConstElement(sVal, comment, bToHex);
        dbElements.Add(element);
        return element;
    } // AddDWordConstant


    public DWordConstElement AddDWordConstant( string sVal, string sComment )
    {
      DWordConstElement element = new DWordConstElement( sVal, sComment );
      dbElements.Add( element );
      return element;
    } // AddDWordConstant


    public DWordConstElement AddDWordConstant( string sVal )
    {
        DWordConstElement element = new DWordConstElement(sVal);
        dbElements.Add(element);
        return element;
    } // AddDWordConstant


    public IntElement AddInt( short iVal, string sComment )
    {
        IntElement element = new IntElement(iVal, sComment);
        dbElements.Add(element);
        return element;
    } // AddInt


    public IntElement AddInt( short iVal )
    {
        IntElement element = new IntElement(iVal);
        dbElements.Add(element);
        return element;
    } // AddInt


    public LIntElement AddLInt( int iVal, string sComment )
    {
        LIntElement element = new LIntElement(iVal, sComment);
        dbElements.Add(element);
        return element;
    } // AddLInt


    public LIntElement AddLInt( int iVal )
    {
        LIntElement element = new LIntElement(iVal);
        dbElements.Add(element);
        return element;
    } // AddLInt


    public StringElement AddString( string sVal, string sComment )
    {
        StringElement element = new StringElement(sVal, sComment);
        dbElements.Add(element);
        return element;
    } // AddString


    public StringElement AddString( string sVal )
    {
        StringElement element = new StringElement(sVal);
        dbElements.Add(element);
        return element;
    } // AddString


    public MediaElement AddMedia( SymbolType mediaType, int iValue, string sComment )
    {
      MediaElement element = new MediaElement( mediaType, iValue, sComment );
      dbElements.Add( element );
      return element;
    } // AddMedia


    public MediaElement AddMedia( SymbolType mediaType, int iValue )
    {
      MediaElement element = new MediaElement( mediaType, iValue );
      dbElements.Add( element );
      return element;
    } // AddMedia


    public SymbolElement AddSymbol( string sSymbolName, string sComment )
    {
        SymbolElement element = new SymbolElement(sSymbolName, sComment);
        dbElements.Add(element);
        return element;
    } // AddSymbol


    public SymbolElement AddSymbol( string sSymbolName )
    {
        SymbolElement element = new SymbolElement(sSymbolName);
        dbElements.Add(element);
        return element;
    } // AddSymbol


    public CommentElement AddComment( string sComment )
    {
        CommentElement element = new CommentElement(sComment);
        dbElements.Add(element);
        return element;
    } // AddComment


    public bool AddRange(DBSourceBuilder segmentOfDB)
    {
        // Only a non-DBX segment is merged; for a DBX segment this builder is left untouched and
        // false is returned.
        if (segmentOfDB.IsDBX == true)
        {
            return false;
        }

        // The segment's element objects are appended by reference, in their order, after the
        // existing elements; the segment's comment, number and header flag are ignored.
        dbElements.AddRange(segmentOfDB.dbElements);
        return true;
    } // AddRange


    public TagElement AddTag(string value, string comment)
    {
        // A tag whose value is "NextSlot" acts as a slot separator in GetDbXX7 instead of
        // producing an element line there.
        TagElement element = new TagElement(value, comment);
        dbElements.Add(element);
        return element;
    } // AddTag


    public TagElement AddTag(string value)
    {
        TagElement element = new TagElement(value);
        dbElements.Add(element);
        return element;
    } // AddTag


    public string GetDb()
    {
      StringBuilder strB = new StringBuilder();

      // The comment line comes before the header and is written only when sComment is non-null; an
      // empty string still yields "; ".
      if ( sComment != null )
        strB.AppendFormat( "; {0}\r\n", sComment );

      if ( bGeneratesStartEndStatement )
      {
        // For example, number 12 gives "DBX 12" for a DBX block and "DB 12" otherwise, closed
        // below by EDBX or EDB.
        if ( bDBx )
          strB.AppendFormat( "DBX {0}\r\n", iNr );
        else
          strB.AppendFormat( "DB {0}\r\n", iNr );
      }

      foreach ( ADBElement element in dbElements )
      {
        // Each element contributes its ToString text followed by CRLF in list order; a NextSlot
        // tag is written here like any other element.
        strB.Append( element.ToString() );
        strB.Append( "\r\n" );
      }

      if ( bGeneratesStartEndStatement )
      {
        if ( bDBx )
          strB.Append( "EDBX\r\n" );
        else
          strB.Append( "EDB\r\n" );
      }

      return strB.ToString();
    } // GetDb


    /// <summary>
    /// slotNumber is read and advanced by ref, so the caller gets back the last slot used;
    /// startStruct and endStruct are format strings whose {0} receives the current slot, and if
    /// either is null no structure lines are written, but NextSlot tags still advance the slot.
    /// </summary>
    public string GetDbXX7( string format, ref int slotNumber, string startStruct, string endStruct )
    {
      bool structSet = (startStruct != null) && (endStruct != null);
      StringBuilder strB = new StringBuilder();

      if ( structSet )
        strB.AppendLine( string.Format( startStruct, slotNumber ) );

      foreach ( ADBElement element in dbElements )
      {
      // if tag NextSlot is defined then close previous STRUCT and start a new one.
        if ( element is TagElement && (element as TagElement).Value == "NextSlot" )
        {
          if ( structSet )
            strB.AppendLine( string.Format( endStruct, slotNumber ) );

          // For example, starting at slot 3 with one NextSlot tag yields start(3), the earlier
          // elements, end(3), start(4), the later elements and end(4), and the caller's slotNumber
          // ends at 4.
          slotNumber += 1;

          if ( structSet )
            strB.AppendLine( string.Format( startStruct, slotNumber ) );
        }
        else
        {
          // An element may also change slotNumber through the ref parameter, and later structure
          // lines use that updated value.
          strB.AppendLine( element.ToStringXX7( format, ref slotNumber ) );
        }
      }

      if ( structSet )
        strB.AppendLine( string.Format( endStruct, slotNumber ) );

      return strB.ToString();
    } // GetDbXX7
  } // DBSourceBuilder
}
