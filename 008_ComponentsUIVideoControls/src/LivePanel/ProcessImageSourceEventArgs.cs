using System;
using System.Windows.Media;

namespace Components.UI.VideoControls.LivePanel
{
    /// <summary>
    /// An image picked for a button background, and the file it came from.
    /// </summary>
    public class ProcessImageSourceEventArgs : EventArgs
    {
        public ProcessImageSourceEventArgs(ImageSource imageSource, string imageSourcePath)
        {
            TheImageSource = imageSource;
            ImageSourcePath = imageSourcePath;
        }

        public ImageSource TheImageSource { get; }

        public string ImageSourcePath { get; }
    }
}
