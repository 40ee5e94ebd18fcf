// Stand-in for the file browser library's browser (outside code): the system's open-file dialog.
using System;
using System.Collections.Generic;

namespace Components.UI.FileBrowsers.FileBrowserHelper
{
    public class XDFileBrowserController
    {
        public class FileBrowserChangedEventArgs : EventArgs
        {
            public string Error { get; set; }

            public IEnumerable<object> ListOfAssets { get; set; } = new List<object>();
        }

        /// <summary>Raised when the user chose files (or the browser failed).</summary>
        public event EventHandler<FileBrowserChangedEventArgs> FileBrowserChanged;

        /// <summary>Lets the user choose one file of the content types ("Clips|Stills|Audio").</summary>
        public void ShowFileBrowser(string contentTypes)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Title = contentTypes };
            var args = new FileBrowserChangedEventArgs();
            try
            {
                if (dialog.ShowDialog() != true)
                    return;
                args.ListOfAssets = new List<object> { new Asset { Filename = dialog.FileName } };
            }
            catch (Exception ex)
            {
                args.Error = ex.Message;
            }
            FileBrowserChanged?.Invoke(this, args);
        }
    }
}
