namespace ElveRo.PG5.XmlTemplateManager
{
	/// <summary>
	/// Delegate to inform calling method to update the Pcd device list
	/// </summary>
	/// <returns>true if updated</returns>
	public delegate bool UpdateControllerList();
}
