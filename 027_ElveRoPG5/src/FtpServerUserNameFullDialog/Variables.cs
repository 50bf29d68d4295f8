namespace ElveRo.Utils.PG5.EE
{
	/// <summary>
	/// Variables of the PCD user management.
	/// </summary>
	public sealed class Variables
	{
		/// <summary>
		/// User groups of the PCD, one bit each: a user belongs to one group and is given
		/// access rights as a set of groups (the tags of the dialogs' radio buttons and check boxes).
		/// </summary>
		[System.Flags]
		public enum UserGroup
		{
			LanverexSupport = 0x01,
			LanverexAdministrator = 0x02,
			LanverexMaintenance = 0x04,
			LanverexCustomize = 0x08,
			LanverexOperator = 0x10,
			LanverexUser2 = 0x20,
			LanverexUser3 = 0x40,
			LanverexUser4 = 0x80,
		}
	}
}
