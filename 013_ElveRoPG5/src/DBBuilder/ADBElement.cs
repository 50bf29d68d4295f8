/*
 * Elements of a data block render themselves as text lines in two formats. ToString builds an
 * "@size: value" line and pads an optional comment out to a fixed column. ToStringXX7 fills a
 * caller-supplied format string with the comment, type name, value text and slot number.
 * Subclasses supply the value text, type text and byte size. An element whose size is zero renders
 * as a comment-only line, or as an empty string if it has no comment.
 */
using System.Text;

namespace ElveRo.PG5.DBBuilder
{
	public abstract class ADBElement
	{
		const int COMMENT_COL = 20;

		#region private Members

		private string sComment; //comment
		private string sNamedLine;  //possible named line

		#endregion

		#region Properties

		/// <summary>
		/// Named line.
		/// </summary>
		public string NamedLine
		{
			get
			{
				return sNamedLine;
			}

		}

		public string Comment
		{
			get
			{
				return sComment;
			}
		}

		public bool HasComment
		{
			get
			{
				return sComment != null;
			}
		}

		#endregion

		public ADBElement()
		{
		}

		public ADBElement(string comment)
		{
			// An empty comment leaves sComment null, so HasComment stays false.
			if (comment.Length > 0)
			{
				sComment = comment;
			}
		}

		#region virtual Members

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			string sTemp;
			if (GetValueSize() != 0)
			{

				// Tracks how many characters are on the line so far, starting with the "@".
				int iLenTemp = 1;

				sb.Append("@");

				sTemp = GetDbSize().ToString(); //calculate it only once
				sb.Append(sTemp);
				iLenTemp += sTemp.Length;

				sb.Append(": ");
				iLenTemp += 2;

				sTemp = this.GetValueString();
				sb.Append(sTemp);
				iLenTemp += sTemp.Length;

				//Comment?
				if (HasComment)
				{
					// Pads to column 18 so that "  ; " puts the semicolon at zero-based index 20.
					// For example, "@2: 5" is 5 characters long and gets 13 spaces. Text that is
					// already 18 or more characters long gets no padding.
					for(;iLenTemp < COMMENT_COL -2 ; iLenTemp++)
					{
						sb.Append(" ");
					}    

					sb.Append("  ; ");
					sb.Append(Comment);
				}
			}
			else
			{
				//What we have here are comments only...
				if (HasComment)
				{
					sb.Append("; ");
					sb.Append(Comment);
				}
				else
				{
					return "";
				}
			}

			return sb.ToString();

		}

		#region XXX.7

		public string ToStringXX7(string format, ref int slotNumber )
		{     
			if (GetValueSize() != 0)
			{      
				// Format placeholders map as {0} comment, {1} type, {2} value and {3} slot number.
				return string.Format(format,
					this.sComment, this.GetTypeStringXX7(), this.GetValueStringXX7(), slotNumber);
			}
				//What we have here are comments only...
			else if (HasComment)
			{
				return "// " + Comment;
			}
			else
			{					
				return "";
			}
		}
		#endregion

		/// <summary>
		/// The default reports the value size; an override can report a different size for the "@"
		/// prefix.
		/// </summary>
		public virtual int GetDbSize()
		{
			return this.GetValueSize();
		}

		public abstract string GetValueString();
		public abstract string GetValueStringXX7();
		public abstract string GetTypeStringXX7();
		public abstract int GetValueSize();
		#endregion

	};//end class


	public class IntElement: ADBElement
	{
		short iValue;

		public short Value
		{
			set
			{
				iValue = value;
			}

			get
			{
				return iValue;
			}
		}

		public IntElement(short iValue, string sComment)
			:base(sComment)
		{
			this.iValue = iValue;
		}

		public IntElement(short iValue)
		{
			this.iValue = iValue;
		}

		public override string GetValueString()
		{
			if( iValue >= 0)
			{
				return iValue.ToString();
			}
			else
			{
				// Negative values print as hex with a leading 0 and a trailing H; for example, -1
				// becomes "0FFFFH".
				return	string.Format("0{0}H", iValue.ToString("X"));
			}
		}

		public override string GetValueStringXX7()
		{
			return iValue.ToString();
		}

		public override string GetTypeStringXX7()
		{
			return "INT";
		}

		public override int GetValueSize()
		{
			return 2;
		}


	} //End of class

	/// <summary>
	/// byte
	/// </summary>
	public class ByteElement: ADBElement
	{ 
		byte byVal;

		public byte Value
		{
			set
			{
				byVal = value;
			}
			get
			{
				return byVal;
			}
		}

		public ByteElement(byte val, string comment)
			: base(comment)
		{
			byVal = val;
		}

		public ByteElement(byte val)
		{
			byVal = val;
		}

		public override string GetValueString()
		{
			return byVal.ToString();		
		}

		public override string GetValueStringXX7()
		{
			// Uppercase hex without zero padding; for example, 10 becomes "B#16#A".
			return string.Format("B#16#{0:X}", byVal);			
		}

		public override string GetTypeStringXX7()
		{
			return "BYTE";			
		}

		public override int GetValueSize()
		{
			return 1;
		}

	} //end of class
}
