namespace ElveRo.PG5
{
	/// <summary>
	/// Messages exchanged with the desktop docking manager
	/// </summary>
	public enum DESKTOPDOCKMSG : int
	{
		SUBSCRIBE			= 1,
		UNSUBSCRIBE			= 2,
		WINDOWPOSCHANGED	= 3,
		DOCKPOSCHANGED		= 4
	}

	/// <summary>
	/// Docking positions on the desktop
	/// </summary>
	public enum DESKTOPDOCKPOS : int
	{
		NONE	= 1,
		LEFT	= 2,
		RIGHT	= 3,
		TOP		= 4,
		BOTTOM	= 5
	}
}
