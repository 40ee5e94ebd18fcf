// Stand-in for the framework's interface of an item that gets a thumbnail image (outside code).
using System.Windows.Media;

namespace Framework.UI
{
    public interface IThumbnail
    {
        string ThumbnailFile { get; set; }

        ImageSource IconImageSource { get; set; }

        bool CacheThumbnails { get; }

        bool HasCustomRender { get; }

        bool CustomRender(int xres, int yres);
    }
}
