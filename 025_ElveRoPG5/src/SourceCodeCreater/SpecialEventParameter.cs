namespace ElveRo.PG5.SourceCodeCreater
{
	/// <summary>
	/// Numbers of the special data blocks the PCD reads at run time.
	/// </summary>
	public enum SpecialEventParameter : uint
	{
		/// <summary>DBx of the IO handling configuration (uploaded as DBX13).</summary>
		SPEC_EVENT_PARAMETER_RTE_IO_CONFIGURATION_DATA = SCC_Global.iDBX_IOCONFIGURATION,
	}
}
