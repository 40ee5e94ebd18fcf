// Stand-in for the file browser library's chosen file (outside code).
namespace Components.UI.FileBrowsers.FileBrowserHelper
{
    public class Asset
    {
        public string Filename { get; set; }
    }
}
