// Stand-in for the framework's thumbnail generator (outside code): an item whose file is an image gets that
// image as its icon (no video decoding here).
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Framework.UI
{
    public static class ThumbnailGenerator
    {
        private static readonly string[] s_imageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif", ".tiff" };

        public static void Add(IThumbnail item)
        {
            var file = item.ThumbnailFile;
            if (!string.IsNullOrEmpty(file) && File.Exists(file) && Array.IndexOf(s_imageExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
            {
                try
                {
                    item.IconImageSource = new BitmapImage(new Uri(Path.GetFullPath(file)));
                }
                catch
                {
                }
            }
        }
    }
}
