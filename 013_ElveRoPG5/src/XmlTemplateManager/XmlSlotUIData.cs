/*
 * Holds the name and text fields of a template object, plus header and content lists for slot
 * columns.
 */
using System;
using System.Collections;

namespace ElveRo.PG5.XmlTemplateManager
{
	[Serializable()]
	public class LanverexObjectData 
	{
		public string Name;
		public string Desc;
		public string Info;
		public string Help;

		public LanverexObjectData()
		{
			Name = System.String.Empty;
			Desc = System.String.Empty;
			Info = System.String.Empty;
			Help = System.String.Empty; 
		}

		/// <summary>
		/// Copies the four string references from objectData. A null argument throws.
		/// </summary>
		public LanverexObjectData(LanverexObjectData objectData)
		{
			Name = objectData.Name;
			Desc = objectData.Desc;
			Info = objectData.Info;
			Help = objectData.Help;
		}
	}


	public class SlotColumnData
	{
		/// <summary>
		/// Both lists start empty and are public fields, so callers fill or replace them directly.
		/// </summary>
		public ArrayList HeaderTexts = new ArrayList();
		public System.Collections.Generic.List<string> Contents = new System.Collections.Generic.List<string>();
	}
}
