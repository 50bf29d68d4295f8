/*
 * Abstract base for types that write themselves to a byte array and read themselves back. Static
 * helpers serialize any instance, or create an instance of a given subclass by reflection and fill
 * it from bytes.
 */
using System;
using System.Reflection;

namespace ElveRo.CALLAREL.NorviLix.Serialize
{
	/// <summary>
	/// Summary description for CSerialize.
	/// </summary>
	public abstract class CSerialize
	{
		/// <summary>
		/// retrieve the byte length of the object
		/// </summary>
		public abstract int GetSize();

		/// <summary>
		/// serialize this object into a byte array
		/// </summary>
		public abstract byte[] Serialize();

		/// <summary>
		/// deserialize the byte array into this object
		/// </summary>
		/// <param name="buffer">Source</param>
		public abstract void	Deserialize(byte[] buffer);

		/// <summary>
		/// Default Constructor
		/// </summary>
		public CSerialize()
		{}

		/// <summary>
		/// Constructor
		/// </summary>
		public CSerialize(byte[] buffer)
		{
			// The abstract Deserialize runs here, before the derived constructor body, so it must
			// not rely on state that the body sets.
			Deserialize(buffer);
		}

		/// <summary>
		/// Serialize to a byteArray
		/// </summary>
		/// <param name="myObject">The obiect sourceto serialize</param>
		public static byte[] ToByteArray(object myObject)
		{
			byte[] dataArray = null;
			// Any object that is not a CSerialize, including null, gives null.
			if( myObject is CSerialize)
			{
				dataArray = ((CSerialize) myObject).Serialize();
			}
			return dataArray;
		}


		/// <summary>
		/// Serialize a Serialize ID to byte array
		/// </summary>
		public static byte[] ToByteArray(CSerialize myObject)
		{
			return myObject.Serialize();
		}

		/// <summary>
		/// deserialize an object from a byte array
		/// </summary>
		/// <param name="data">Byte array source</param>
		/// <param name="myObjectType">object type</param>
		public static object FromByteArray(byte[] data, Type myObjectType)
		{
			object myObject = null;
			Type parentType = typeof(CSerialize);

			if (myObjectType.IsSubclassOf(parentType))
			{	//only works if the requested type is valid
				Assembly asm = myObjectType.Assembly;
				// The subclass needs a public parameterless constructor; a type outside the
				// CSerialize hierarchy returns null, and the data is not read.
				myObject = asm.CreateInstance(myObjectType.FullName);
				((CSerialize) myObject).Deserialize(data);
			}
			return myObject;
		}

		public byte[] ToByteArray()
		{
			return this.Serialize();
		}
	}
}
