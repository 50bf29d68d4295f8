/*
 * Stores a device's full name and legacy name and reports the legacy name as Name whenever it is
 * set, falling back to the full name otherwise. CompareTo orders devices by Name, so each device
 * sorts by whichever of its names is in use.
 */
using System;

namespace ElveRo.CALLAREL.SBMaster_UsbPlugin
{
	public class CEDeviceName : IDeviceName
	{
		string legacyName = null;
		string fullName = null;

		public override string Name
		{
			get
			{
				if (legacyName != null)
					return legacyName;
				else
					return fullName;
			}
		}

		public string DeviceName
		{
			get { return fullName; }
		}
		public string LegacyName
		{
			get { return legacyName; }
		}

		public CEDeviceName(string name)
		{
			// A single name longer than five characters is stored as the full name, and five or
			// fewer characters (e.g. "COM1") becomes the legacy name. A null name throws here when
			// its Length is read.
			if (name.Length > 5)
				fullName = name;
				else
				legacyName = name;
		}

		public CEDeviceName(string fullName, string legacyName)
		{
			this.fullName = fullName;
			this.legacyName = legacyName;
		}
		public override int CompareTo(object obj)
		{
			if (obj is CEDeviceName)
			{
				CEDeviceName ed = (CEDeviceName)obj;
				return Name.CompareTo(ed.Name);
			}
			else
				throw new ArgumentException("object is not a Temperature");
		}

		public override string ToString()
		{
			return String.Concat("Device (Full name: ", fullName, 
				" legacy name: ", legacyName, ")");
		}
	}
}
