// Stand-in for the controls library's media browser (outside code): a file dialog for the media kinds asked for.
using System.Collections.Generic;
using System.Windows;
using Microsoft.Win32;

namespace Components.UI.Controls
{
    public class MediaBrowser
    {
        private readonly Window m_Owner;

        public MediaBrowser(Window owner)
        {
            m_Owner = owner;
        }

        public bool AllowMultiple { get; set; }
        public bool Clips { get; set; }
        public bool Stills { get; set; }
        public bool Audio { get; set; }
        /// <summary>The paths picked by the last Show.</summary>
        public List<object> SelectedClips { get; } = new List<object>();

        /// <summary>Lets the user pick media files; true when some were picked.</summary>
        public bool Show()
        {
            var filters = new List<string>();
            if (Clips)
                filters.Add("Clips|*.mov;*.mp4;*.avi;*.mxf;*.mkv;*.mpg;*.wmv");
            if (Stills)
                filters.Add("Stills|*.png;*.jpg;*.jpeg;*.bmp;*.tif;*.tiff;*.gif");
            if (Audio)
                filters.Add("Audio|*.wav;*.mp3;*.aac;*.wma;*.ogg");
            filters.Add("All files|*.*");
            var dialog = new OpenFileDialog { Multiselect = AllowMultiple, Filter = string.Join("|", filters) };
            SelectedClips.Clear();
            if (dialog.ShowDialog(m_Owner) != true)
                return false;
            SelectedClips.AddRange(dialog.FileNames);
            return SelectedClips.Count > 0;
        }
    }
}
