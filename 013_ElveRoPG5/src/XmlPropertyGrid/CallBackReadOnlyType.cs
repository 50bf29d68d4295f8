using System.Drawing.Design;

namespace ElveRo.PG5.XmlPropertyGrid
{
	/// <summary>
	/// delegate required for event to notify a custom editor
	/// has attached a new instance. This is necessary when
	/// editor instances are destroyed and others are build
	/// </summary>
	public delegate void PropertySpecEventHandler(object sender, PropertySpecEventArgs e);
	/// <summary>
	/// Call back enum to inidicate what is call back scope, in order
	/// that user does not have to analyze extended informations in java script
	/// </summary>
	public enum CallBackReadOnlyType
	{
		/// <summary>
		/// no callback notification
		/// </summary>
		No							= 0,	// no notification
		/// <summary>
		/// callback is done to notify a category or a property is new. call back can come from java script
		/// </summary>
		CategoryOrProperty			= 1,	// notification is intended for category or for property
		/// <summary>
		/// callback done to set entire object READ-ONLY or not READ-ONLY.
		/// call back is base done by each IsReadOnly function of each object independent of category
		/// </summary>
		General						= 2		// notification is done for read only in general
	}
}
