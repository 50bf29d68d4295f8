/*
 * A data holder for one I/O mapping entry: slot path, module name and ID, range, direction, media
 * type, media count, master and slave media addresses, and update interval. Each value has a
 * get/set property with no checks.
 */
using System;

using ElveRo.PG5.SymbolDefinitionBuilder;

namespace ElveRo.PG5.IOMap
{
	public class IOMapping
	{
		/// <summary>
		/// Strings start as null and numbers as zero, so unset properties read null or 0.
		/// </summary>
		private string sSlotPath     = null;
		private string sModuleName   = null;
		private string sModuleID     = null;
		private int    iRange        = 0;
		private bool   bIsInput      = false;		
		/// <summary>
		/// Has no initializer, so it starts as the default value of SymbolType.
		/// </summary>
		private SymbolType mediaType;
		/// <summary>
		/// Being a ushort, the count is limited to 0 through 65535.
		/// </summary>
		private ushort usNumberOfMedia = 0;
		private int iMediaAddressMaster = 0;
		private int iMediaAddressSlave  = 0;
		private int iUpdateInterval  = 0;
		


		/// <summary>
		/// A public instance field, not a constant, so each instance has its own copy and that copy
		/// can be changed.
		/// </summary>
		public string sSLOTPATH_DATATRANSFER = "DATA_TRANSFER";


		#region Properties

		public string SlotPath
		{
			get { return this.sSlotPath; }
			set { this.sSlotPath = value; }
		}

		public string ModuleName
		{
			get { return this.sModuleName; }
			set { this.sModuleName = value; }
		}

		public string ModuleID
		{
			get { return this.sModuleID; }
			set { this.sModuleID = value; }
		}

		public int Range
		{
			get { return this.iRange; }
			set { this.iRange = value; }
		}

		public bool IsInput
		{
			get { return this.bIsInput; }
			set { this.bIsInput = value; }
		}

		public SymbolType MediaType
		{
			get { return this.mediaType; }
			set { this.mediaType = value; }
		}

		public ushort NumberOfMedia
		{
			get { return this.usNumberOfMedia; }
			set { this.usNumberOfMedia = value; }
		}

		public int MediaAddressMaster
		{
			get { return this.iMediaAddressMaster; }
			set { this.iMediaAddressMaster = value; }
		}

		public int MediaAddressSlave
		{
			get { return this.iMediaAddressSlave; }
			set { this.iMediaAddressSlave = value; }
		}

		public int UpdateInterval
		{
			get { return this.iUpdateInterval; }
			set { this.iUpdateInterval = value; }
		}

		#endregion
	}
}
