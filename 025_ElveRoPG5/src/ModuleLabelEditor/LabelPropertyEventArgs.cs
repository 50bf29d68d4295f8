using System;
using System.Xml;

namespace ElveRo.PG5.ModuleLabelEditor
{
	/// <summary>
	/// Properties of a selected label, sent to the window that shows them.
	/// </summary>
	public class LabelPropertyEventArgs : EventArgs
	{
		public LabelPropertyEventArgs(string sObjectName, int iLabelIndex, XmlElement xLabelProperties)
		{
			ObjectName = sObjectName;
			LabelIndex = iLabelIndex;
			LabelProperties = xLabelProperties;
		}

		/// <summary>Object (module) the label belongs to.</summary>
		public string ObjectName { get; }

		/// <summary>Index of the label in the view.</summary>
		public int LabelIndex { get; }

		/// <summary>Label properties merged with their data.</summary>
		public XmlElement LabelProperties { get; }
	}
}
