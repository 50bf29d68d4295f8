using System;
using ElveRo.PG5.SymbolDefinitionBuilder;

namespace ElveRo.PG5.DBBuilder
{
	/// <summary>
	/// Class to store a media reference.
	/// It contains the value of the media inside the PIGC to pass to the FBs.
	/// Size and offset of the block is not available.
	/// </summary>
	public class MediaElement : ADBElement
	{
		private int iValue;
		private SymbolType mediaType;
		/// <summary>
		/// Value of the element
		/// </summary>
		public int Value
		{
			set
			{
				iValue=value;
			}
			get
			{
				return iValue;
			}
		}
		/// <summary>
		/// Type of the element
		/// </summary>
		public SymbolType MediaType
		{
			set
			{
				mediaType=value;
			}
			get
			{
				return mediaType;
			}
		}
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="mediaType">Type of the element</param>
		/// <param name="iValue">Value of the element</param>
		/// <param name="sComment">Comment on the element</param>
		public MediaElement(SymbolType mediaType, int iValue,string sComment):base(sComment)
		{
			this.iValue=iValue;
			this.mediaType=mediaType;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="mediaType">Type of the element</param>
		/// <param name="iValue">Value of the element</param>
		public MediaElement(SymbolType mediaType, int iValue)
		{
			this.iValue = iValue;
			this.mediaType = mediaType;
		}

		/// <summary>
		/// Returns the value of the element in its form used in the .symtb file.
		/// Does not contain the comment
		/// </summary>
		/// <returns>Value of the element in its form used in the .symtb file</returns>
		public override string GetValueString()
		{
			return string.Format("{0} {1}",SymbolDefinition.GetSymbolTypeString(mediaType),iValue.ToString());
		}
		/// <summary>
		/// Returns an empty string
		/// </summary>
		/// <returns></returns>
		public override string GetValueStringXX7()
		{
			return "";
		}
		/// <summary>
		/// Returns an empty string
		/// </summary>
		/// <returns></returns>
		public override string GetTypeStringXX7()
		{
			return "";
		}


		/// <summary>
		/// Return the size of the block representing this block (4).
		/// </summary>
		/// <returns>4</returns>
		public override int GetValueSize()
		{
			return 4;
		}

		/// <summary>
		/// Return the size of the block addressed by the symbol (4).
		/// </summary>
		/// <returns>4</returns>
		public override int GetDbSize()
		{
			return 4;
		}
	}
}
