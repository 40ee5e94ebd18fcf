using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Components.UI.Config;

namespace Components.UI.DDR.Models
{
    /// <summary>
    /// One entry of a media player's playlist: a clip, still or audio file, a shortcut, or a
    /// transition bound between two clips.
    /// </summary>
    public class ClipModel : INotifyPropertyChanged
    {
        private string _Alias;
        private string _ThumbnailPath;
        private int _DisplayIndex;

        public event PropertyChangedEventHandler PropertyChanged;

        public int? Id { get; set; }
        public string Path { get; set; }
        public string Alias { get { return _Alias; } set { _Alias = value; Notify(); } }
        public string Comment { get; set; }
        public double Duration { get; set; }
        public double Framerate { get; set; }
        public double StartTime { get; set; }
        public double ClipIn { get; set; }
        public double ClipOut { get; set; }
        public double Speed { get; set; }
        public bool IsRecording { get; set; }
        public DirectoryProperties.ShortcutType Type { get; set; }
        public bool HasAudio { get; set; }
        public string TransitionAudioPath { get; set; }
        public string TransitionRevAudioPath { get; set; }
        public double AudioLevel { get; set; }
        public double TransitionDuration { get; set; }
        public string StartMacroName { get; set; }
        public string StopMacroName { get; set; }
        public bool FileExists { get; set; }
        public List<PtzValue> Keyframes { get; set; }

        public string ThumbnailPath { get { return _ThumbnailPath; } private set { _ThumbnailPath = value; Notify(); } }

        /// <summary>A transition bound between the clip before it and the clip after it.</summary>
        public bool IsBoundTransition
        {
            get { return Type == DirectoryProperties.ShortcutType.TransitionBoundFile; }
        }

        /// <summary>
        /// 1-based position among the playlist's regular clips; a bound transition carries the
        /// index of the clip before it.
        /// </summary>
        public int DisplayIndex { get { return _DisplayIndex; } set { _DisplayIndex = value; Notify(); } }

        /// <summary>Sets the thumbnail image file; without force an existing thumbnail is kept.</summary>
        public void SetThumbnail(string path, bool force)
        {
            if (force || string.IsNullOrEmpty(ThumbnailPath))
                ThumbnailPath = path;
        }

        private void Notify([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
