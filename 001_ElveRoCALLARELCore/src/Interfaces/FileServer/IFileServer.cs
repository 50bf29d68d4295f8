namespace ElveRo.CALLAREL.Core.Interfaces.FileServer
{
    /// <summary>
    /// The component that serves the files of the web pages folder.
    /// </summary>
    public interface IFileServer
    {
        bool AllowDirectoryListing { get; set; }
        string WebPagesDirectory { get; set; }
    }
}
