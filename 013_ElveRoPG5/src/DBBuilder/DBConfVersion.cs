/*
 * Holds two 16-bit version numbers, a DBX structure version and a configuration utility version,
 * both zero until set.
 */
namespace ElveRo.PG5.DBBuilder
{
	public class DBConfVersion
	{
		private ushort usDBXStructureVersion = 0;
		private ushort usCfgUtilityVersion = 0;

		public DBConfVersion()
		{
			this.usCfgUtilityVersion = 0;
			this.usDBXStructureVersion = 0;
		}

		public ushort DBXStructureVersion
		{
			get { return this.usDBXStructureVersion; }
			set { this.usDBXStructureVersion = value; }
		}

		public ushort CfgUtilityVersion
		{
			get { return this.usCfgUtilityVersion; }
			set { this.usCfgUtilityVersion = value; }
		}
	}
}
