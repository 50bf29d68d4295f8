/*
 * Abstract base for device names: subclasses supply Name and the ordering, and the hash code is
 * taken from Name.
 */
using System;

namespace ElveRo.CALLAREL.SBMaster_UsbPlugin
{
	public abstract class IDeviceName: IComparable
	{
		protected IDeviceName()
		{
		}

		public abstract string Name
		{
			get;
		}

		public abstract int CompareTo (object o);

		public override int GetHashCode()
		{
			return Name.GetHashCode();
		}
	}
}
