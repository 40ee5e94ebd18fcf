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
    
        /// <summary>A thumbnail of an image file, at most size pixels wide; null when the file is no image it can read.</summary>
        public static System.Windows.Media.ImageSource GenerateThumbnail_DontUseMe_Legacy(string path, int size)
        {
            try
            {
                var image = new System.Windows.Media.Imaging.BitmapImage();
                image.BeginInit();
                image.UriSource = new System.Uri(System.IO.Path.GetFullPath(path));
                image.DecodePixelWidth = size;
                image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                image.EndInit();
                return image;
            }
            catch (System.Exception)
            {
                return null;
            }
        }
}
}
