/*
 * Keeps a list of controller type descriptions and translates between short XML name, full XML
 * name, type number and type constant. The constructor seeds fixed entries, one of them
 * conditional, and Add appends more. Before each lookup, every query raises UpdateControllerList
 * while no earlier raise has returned true, so a subscriber can extend the list through Add before
 * answers are given. Lookups scan in insertion order and return the first match.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ElveRo.PG5.XmlTemplateManager
{
	public class ControllerTypeList
	{
		/// <summary>
		/// Only the last handler's return value counts when several are attached; true stops
		/// further raising for this instance.
		/// </summary>
		public event UpdateControllerList UpdateControllerList;

		public ControllerTypeList()
		{
			ControllerType	= new List<ControllerTypeDescription>();
			// One struct is reused for every entry; List.Add stores a copy, so refilling its
			// fields leaves entries already added unchanged.
			ControllerTypeDescription td;

			td.iPCDTypeNumber		= -1;
			td.sXmlPCDType			= "undefined";
			td.sXmlPCDTypeFull		= "undefined";
			td.sPCDTypeConstant		= string.Empty;
			td.sComments			= string.Empty;
			ControllerType.Add(td);

			td.iPCDTypeNumber		=  0;
			td.sXmlPCDType			= "unknow";
			td.sXmlPCDTypeFull		= "unknow";
			td.sPCDTypeConstant		= string.Empty;
			td.sComments			= string.Empty;
			ControllerType.Add(td);

			// Seeded hardware entries have empty XML names, so looking up "" finds number 4 first,
			// and GetPCDTypeConstantFromXml("") returns "PCD4_Mxxx".
			td.iPCDTypeNumber		=  4;
			td.sXmlPCDType			= "";
			td.sXmlPCDTypeFull		= "";
			td.sPCDTypeConstant		= "PCD4_Mxxx";
			td.sComments			= "PCD4.M110/M12x/M14x/M240/M340";
			ControllerType.Add(td);

			td.iPCDTypeNumber		=  5;
			td.sXmlPCDType			= "";
			td.sXmlPCDTypeFull		= "";
			td.sPCDTypeConstant		= "PCD6_M5xx";
			td.sComments			= "PCD6.M5xx";
			ControllerType.Add(td);

			td.iPCDTypeNumber		=  6;
			td.sXmlPCDType			= "";
			td.sXmlPCDTypeFull		= "";
			td.sPCDTypeConstant		= "PCD6_Mxxx";
			td.sComments			= "PCD6.M1/M2/M3";
			ControllerType.Add(td);

			td.iPCDTypeNumber		= 9;
			td.sXmlPCDType			= "";
			td.sXmlPCDTypeFull		= "";
			td.sPCDTypeConstant		= "PCD4_M170";
			td.sComments			= "PCD4.M170 only";
			ControllerType.Add(td);

			td.iPCDTypeNumber		= 11;
			td.sXmlPCDType			= "";
			td.sXmlPCDTypeFull		= "";
			td.sPCDTypeConstant		= "PCD2_M910";
			td.sComments			= "PCD2.M910 only";
			ControllerType.Add(td);

            // Entry 14 is added only when LanverexLib.IsBUESEnabled() returns false.
            if (!LanverexLib.IsBUESEnabled())
            {
                td.iPCDTypeNumber = 14;
                td.sXmlPCDType = "";
                td.sXmlPCDTypeFull = "";
                td.sPCDTypeConstant = "PCD2_BUES";
                td.sComments = string.Empty;
                ControllerType.Add(td);
            }
		}

		private struct ControllerTypeDescription
		{
			public string		sXmlPCDType;
			public string		sXmlPCDTypeFull;
			public int			iPCDTypeNumber;
			public string		sPCDTypeConstant;
			public string		sComments;
		}

		/// <summary>
		/// Duplicates are not checked; because lookups take the first match, a repeated number or
		/// XML name stays hidden behind the earlier entry.
		/// </summary>
		public void Add(int iTypeNumber, string sXmlType, string sXmlFullType, string sTypeConstant, string sComments)
		{
			ControllerTypeDescription td;
			td.iPCDTypeNumber	= iTypeNumber;
			td.sXmlPCDType		= sXmlType;
			td.sXmlPCDTypeFull	= sXmlFullType;
			td.sPCDTypeConstant = sTypeConstant;
			td.sComments		= sComments;
			ControllerType.Add(td);
		}

		private List<ControllerTypeDescription>	ControllerType;

		/// <summary>
		/// Compares only the short XML name; no match gives 0, the same number as the "unknow"
		/// entry, while "undefined" gives -1.
		/// </summary>
		public int GetPCDTypeNumberFromXml(string sXMLType)
		{
			if (bDeviceListUpdated == false && UpdateControllerList != null)
			{
				bDeviceListUpdated = UpdateControllerList();
			}
			foreach (ControllerTypeDescription type in ControllerType)
			{
				if (type.sXmlPCDType == sXMLType)
				{
					return type.iPCDTypeNumber;
				}
			}
			return 0;
		}

		/// <summary>
		/// An empty result means either no match or a match on entry -1 or 0, whose constants are
		/// empty.
		/// </summary>
		public string GetPCDTypeConstantFromNumber(int iPCDTypeNumber)
		{
			if (bDeviceListUpdated == false && UpdateControllerList != null)
			{
				bDeviceListUpdated = UpdateControllerList();
			}
			foreach (ControllerTypeDescription type in ControllerType)
			{
				if (type.iPCDTypeNumber == iPCDTypeNumber)
				{
					return type.sPCDTypeConstant;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// The bool tells a missing number apart from an entry whose constant or comment is empty.
		/// </summary>
		public bool GetPCDTypeConstantAndCommentFromNumber(int iPCDTypeNumber, out string sTypeConstant, out string sComment)
		{
			if (bDeviceListUpdated == false && UpdateControllerList != null)
			{
				bDeviceListUpdated = UpdateControllerList();
			}
			foreach (ControllerTypeDescription type in ControllerType)
			{
				if (type.iPCDTypeNumber == iPCDTypeNumber)
				{
					sTypeConstant	= type.sPCDTypeConstant;
					sComment		= type.sComments;
					return true;
				}
			}
			sTypeConstant	= string.Empty;
			sComment		= string.Empty;
			return false;
		}

		/// <summary>
		/// Includes the -1 and 0 entries, so 7 or 8 before any Add.
		/// </summary>
		public int GetPCDTypeCount()
		{
			if (bDeviceListUpdated == false && UpdateControllerList != null)
			{
				bDeviceListUpdated = UpdateControllerList();
			}
			return ControllerType.Count;
		}

		/// <summary>
		/// No match gives sUNKOWNTYPE, not an empty string; seeded hardware entries return "" for
		/// both forms.
		/// </summary>
		public string GetXmlPCDTypeFromNumber(int iPCDTypeNumber, bool bFullXmlPath)
		{
			if (bDeviceListUpdated == false && UpdateControllerList != null)
			{
				bDeviceListUpdated = UpdateControllerList();
			}
			foreach (ControllerTypeDescription type in ControllerType)
			{
				if (type.iPCDTypeNumber == iPCDTypeNumber)
				{
					if (bFullXmlPath == true)
					{
						return type.sXmlPCDTypeFull;
					}
					else
					{
						return type.sXmlPCDType;
					}
				}
			}
			return sUNKOWNTYPE;
		}

		/// <summary>
		/// Accepts either name form per entry, e.g. "undefined" matches entry -1 and yields an
		/// empty constant.
		/// </summary>
		public string GetPCDTypeConstantFromXml(string sXmlPCDType)
		{
			if (bDeviceListUpdated == false && UpdateControllerList != null)
			{
				bDeviceListUpdated = UpdateControllerList();
			}
			foreach (ControllerTypeDescription type in ControllerType)
			{
				if (type.sXmlPCDTypeFull == sXmlPCDType || type.sXmlPCDType == sXmlPCDType)
				{
					return type.sPCDTypeConstant;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Stays false while no handler is attached, so a handler subscribed later is still raised
		/// on the next query.
		/// </summary>
		private bool bDeviceListUpdated = false;

		public const string sUNKOWNTYPE = "unknow pcd type";
	}
}
