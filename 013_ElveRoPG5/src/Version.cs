/*
 * A version number of up to four parts (major, minor, build and revision), kept in an int array
 * where -1 marks an absent part. Every setter goes through checkSetValue, which keeps absent parts
 * trailing: clearing a part clears all later ones, and setting a part after absent ones fills the
 * gap with 0. Comparison treats an absent part like 0, so 1.2 equals 1.2.0. The operators go
 * through a static helper that orders null below any version.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Text;

namespace ElveRo.PG5
{
	/// <summary>Version</summary>
	public class Version : ICloneable, IComparable, IComparable<Version>, IEquatable<Version>
	{
		/// <summary>
		/// A new version is plain "0": major 0 and the other three parts absent.
		/// </summary>
		private int[] version = new int[4]{0,-1,-1,-1};

		/// <summary>Major version accessor</summary>
		public int Major
		{
			get {return version[0];}
			set
			{
				if(value < 0)
				{
					version[0] = 0;
					// A negative major is stored as 0 and clears minor, build and revision, so
					// Major = -3 gives "0".
					checkSetValue(-1,1);
				} else
				{
					version[0] = value;
				}
			}
		}

		/// <summary>Minor version accessor</summary>
		public int Minor
		{
			get {return version[1];}
			set {checkSetValue(value,1);}
		}

		/// <summary>Build version accessor</summary>
		public int Build
		{
			get {return version[2];}
			set {checkSetValue(value,2);}
		}

		/// <summary>Revision version accessor</summary>
		public int Revision
		{
			get {return version[3];}
			set {checkSetValue(value,3);}
		}

		public static Version MinVersion{get{return new Version();}}
		/// <summary>
		/// MinVersion is the default "0", and each access builds a new object.
		/// </summary>
		public static Version MaxVersion{get{return new Version(int.MaxValue,int.MaxValue,int.MaxValue,int.MaxValue);}}

		/// <summary>Default constructor</summary>
		public Version(){}

		/// <summary>Default constructor using an float</summary>
		/// <param name="fVersion">float: float value</param>
		/// <param name="minorSize">int: minor size</param>
		/// <param name="buildSize">int: build size</param>
		/// <param name="revisionSize">int: revision size</param>
		public Version(float fVersion, int minorSize, int buildSize, int revisionSize)
		{
			float f = fVersion;

			Major = (int)f;
			f -= version[0];
			// Worked case: 1.25 with every size 2 gives Major 1, then 0.25 times 100 gives Minor
			// 25, and the remaining 0 gives Build 0 and Revision 0, i.e. 1.25.0.0. The (int) casts
			// truncate, so float rounding can lower a part.
			f *= (float)Math.Pow(10,minorSize);
			Minor = (int)f;
			f -= version[1];
			f *= (float)Math.Pow(10,buildSize);
			Build = (int)f;
			f -= version[2];
			f *= (float)Math.Pow(10,revisionSize);
			Revision = (int)f;
		}

		/// <summary>Default constructor using an string</summary>
		/// <param name="version">string</param>
		public Version(string version)
		{
			// A null string leaves the default "0".
			if(version == null) return;

			string[] numbers = version.Split('.');

			int i=0, val;
			foreach(string number in numbers)
			{
				// An empty part, as in "2..3", counts as 0 and gives 2.0.3. A non-numeric part
				// stops parsing, so "2.x.3" keeps only 2. A negative part such as "-1" clears that
				// part and all later ones.
				val = -1;

				// check can use Pasre methode
				if(string.IsNullOrEmpty(number)) val = 0;
				else if(!Int32.TryParse(number, out val)) break;

				switch(i)
				{
					case 0: Major = val; break;
					case 1: Minor = val; break;
					case 2: Build = val; break;
					case 3: Revision = val; break;
				}
				i++;

				// Parts after the fourth are ignored.
				if(i >= 4) return;
			}
		}		

		/// <summary>Default constructor</summary>
		/// <param name="major">int</param>
		public Version(int major)
		{
			Major = major;
		}

		/// <summary>Default constructor</summary>
		/// <param name="major">int</param>
		/// <param name="minor">int</param>
		public Version(int major, int minor)
		{
			Major = major;
			Minor = minor;
		}

		/// <summary>Default constructor</summary>
		/// <param name="major">int</param>
		/// <param name="minor">int</param>
		/// <param name="build">int</param>
		public Version(int major, int minor, int build)
		{
			Major = major;
			Minor = minor;
			Build = build;
		}

		/// <summary>Default constructor</summary>
		/// <param name="major">int</param>
		/// <param name="minor">int</param>
		/// <param name="build">int</param>
		/// <param name="revision">int</param>
		public Version(int major, int minor, int build, int revision)
		{
			Major = major;
			Minor = minor;
			Build = build;
			Revision = revision;
		}

		/// <summary>
		/// Example: on version 1 with other parts absent, setting Build to 5 fills Minor with 0 and
		/// gives 1.0.5. Setting Minor to -1 afterwards clears Minor, Build and Revision, leaving 1.
		/// </summary>
		private void checkSetValue(int value, int pos)
		{
			if(value < 0)
			{
				for(int i=pos;i<4;i++) version[i] = -1;
			} else
			{
				if(version[pos] < 0)
				{
					for(int i=pos-1;i>=0;i--)
					{
						if(version[i] >= 0) break;
						version[i] = 0;
					}
				}
				version[pos] = value;
			}
		}

		/// <summary>Clone object</summary>
		/// <returns>object</returns>
		public object Clone()
		{
			Version v = new Version();
			// The array is copied element by element, so the clone does not share storage with
			// this object.
			for(int i=0;i<4;i++) v.version[i] = this.version[i];
			return v;
		}

		/// <summary>Compare two objects</summary>
		/// <param name="obj1">object</param>
		/// <param name="obj2">object</param>
		/// <returns>int</returns>
		private static int CompareTo( object obj1, object obj2)
		{
			if(obj1 == null)
			{
				if(obj2 == null) return 0;
				// A null version sorts below any non-null one and two nulls are equal, so v ==
				// null works without a separate null check.
				return -1;
			}
			if(obj2 == null) return 1;
			return (obj1 as Version).CompareTo(obj2 as Version);
		}

		/// <summary>Implement IComparable</summary>
		/// <param name="version">object</param>
		public int CompareTo( object version )
		{
			// A null or non-Version object, including a subclass, always compares as smaller than
			// this.
			if(version == null || version.GetType() != typeof(Version)) return 1;

			return this.CompareTo(version as Version);
		}

		/// <summary>Implement IComparable</summary>
		/// <param name="version">Version</param>
		public int CompareTo(Version version)
		{
			if(version == null) return 1;
			int i=0,j,result=0;
			foreach(int val in version.version)
			{
				j = val;
				if(j < 0)
				{
					// Both parts absent ends the loop as equal, which relies on later parts also
					// being absent. An absent part against a positive one loses; against 0 the
					// loop continues.
					if(this.version[i] < 0) {result = 0;break;}
					else if(this.version[i] > 0) {result = 1;break;}
				} else
				{
					if(this.version[i] < 0)
					{
						if(j > 0) {result = -1;break;}
					} else
					{
						if(this.version[i] < j) {result = -1;break;}
						else if(this.version[i] > j) {result = 1;break;}
					}
				}
				i++;
			}
			return result;
		}

		/// <summary>Compare two version</summary>
		public override bool Equals(object obj)
		{
			// The exact type check means a subclass instance is never equal to a Version.
			if(obj == null || obj.GetType() != typeof(Version)) return false;
			return Equals(obj as Version);
		}

		/// <summary>Implement IEquable</summary>
		public bool Equals(Version obj)
		{
			return this.CompareTo(obj) == 0;
		}

		/// <summary>Create a unique id for this version</summary>
		/// <returns>HashCode</returns>
		public override int GetHashCode()
		{
			int hash = 17;
			// Absent parts hash like 0, matching the comparison.
			for(int i=0;i<4;i++) hash = unchecked(hash * 31 + Math.Max(version[i], 0));
			return hash;
		}

		/// <summary>operator ==</summary>
		public static bool operator ==(Version v1, Version v2)
		{
			return CompareTo(v1,v2) == 0;
		}

		/// <summary>operator !=</summary>
		public static bool operator !=(Version v1, Version v2)
		{
			return ! (CompareTo(v1,v2) == 0);
		}

		/// <summary>operator ></summary>
		public static bool operator >(Version v1, Version v2)
		{
			return CompareTo(v1,v2) > 0;
		}

		/// <summary>operator >=</summary>
		public static bool operator >=(Version v1, Version v2)
		{
			return CompareTo(v1,v2) >= 0;
		}

		/// <summary>operator &lt;</summary>
		public static bool operator <(Version v1, Version v2)
		{
			return CompareTo(v1,v2) < 0;
		}

		/// <summary>operator &lt;=</summary>
		public static bool operator <=(Version v1, Version v2)
		{
			return CompareTo(v1,v2) <= 0;
		}

		/// <summary>Implement toString methode</summary>
		/// <returns>sString</returns>
		public override string ToString()
		{
			if(version[0] < 0) return "0";

			StringBuilder builder = new StringBuilder(version[0].ToString());
			for(int i=1;i<4;i++)
			{
				// Output stops at the first absent part, so parts 1, 2 and absent give "1.2".
				if(version[i] < 0) return builder.ToString();
				builder.AppendFormat(".{0}",version[i]);
			}
			return builder.ToString();
		}

		/// <summary>Implement toString methode with a specific separator</summary>
		/// <param name="separator">char</param>
		/// <returns>sString</returns>
		public string ToString(char separator)
		{
			if(version[0] < 0) return "0";

			StringBuilder builder = new StringBuilder(version[0].ToString());
			for(int i=1;i<4;i++)
			{
				if(version[i] < 0) return builder.ToString();
				// Same as ToString but with the caller's separator, so '_' gives "1_2".
				builder.AppendFormat("{0}{1}",separator,version[i]);
			}
			return builder.ToString();
		}

		/// <summary>Convert from this version class to float</summary>
		/// <param name="minorSize">minor size</param>
		/// <param name="buildSize">build size</param>
		/// <param name="revisionSize">revision size</param>
		public float ToFloat(int minorSize, int buildSize, int revisionSize)
		{
			if(version[0] < 0) return 0.0f;

			float val = (float)version[0];
			float[] pow = new float[]{1.0f,(float)Math.Pow(10,minorSize),(float)Math.Pow(10,buildSize),(float)Math.Pow(10,revisionSize)};
			float f = pow[0];
			for(int i=1;i<4;i++)
			{
				if(version[i] < 0) return val;
				float j = (float)version[i];
				// Each present part must be below 10 to the power of its size, so a minor of 100
				// with minorSize 2 throws.
				if(j >= pow[i]) throw new Exception("Version value to big to convert in float, or size to small.");
				f /= pow[i];
				val += j * f;
			}
			return val;
		}
	}
}
