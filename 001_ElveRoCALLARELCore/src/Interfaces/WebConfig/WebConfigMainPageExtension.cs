namespace ElveRo.CALLAREL.Core.Interfaces.WebConfig
{
	/// <summary>
	/// Various WebComponents may extend th main page by providing additional buttons at the layout top.
	/// </summary>
	/// <remarks>
	/// This class is the extension info used to link it to a component (and it's content provider) and act
	/// as a datacontainer for the buttons to be displayed.
	/// </remarks>
	public class WebConfigMainPageExtension : WebConfigExtension
	{
		public string titleBtnPath;
		public string titleImgPath;
		public string titleBtnPressedPath;

		public WebConfigMainPageExtension(string id, string displayName, int prio, string htmlPath, string jsPath, IWebConfigContentProvider owner, bool advOnly, string titleImgPath, string titleBtnPath, string titleBtnPressedPath) : base(id, displayName, prio, htmlPath, jsPath, owner, advOnly)
		{
			this.titleImgPath = titleImgPath;
			this.titleBtnPath = titleBtnPath;
			this.titleBtnPressedPath = titleBtnPressedPath;
		}

		public string TitleImagePath{get{return titleImgPath;}}
		public string TitleButtonPath{get{return titleBtnPath;}}
		public string TitleButtonPressedPath{get{return titleBtnPressedPath;}}
	}
}
