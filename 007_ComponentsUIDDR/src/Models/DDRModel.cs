using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Components.UI.Config;

namespace Components.UI.DDR.Models
{
    /// <summary>
    /// A media player's state: its playlist, the current clip, the transport, and the video and
    /// audio delays applied to its output.
    /// </summary>
    public class DDRModel : INotifyPropertyChanged
    {
        private double _VideoDelay;
        private double _AudioDelay;
        private int _CurrentIndex = -1;
        private bool _IsPlaying;

        public DDRModel()
        {
            Clips = new ObservableCollection<ClipModel>();
            Clips.CollectionChanged += OnClipsChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<ClipModel> Clips { get; private set; }

        /// <summary>Prefix of this player's shortcut names.</summary>
        public string ShortcutPrefix { get; set; }

        public double VideoDelay { get { return _VideoDelay; } private set { _VideoDelay = value; Notify(); } }
        public double AudioDelay { get { return _AudioDelay; } private set { _AudioDelay = value; Notify(); } }

        /// <summary>Index in Clips of the clip on the deck, -1 for none.</summary>
        public int CurrentIndex { get { return _CurrentIndex; } set { _CurrentIndex = value; Notify(); Notify(nameof(CurrentClip)); } }

        public ClipModel CurrentClip
        {
            get { return CurrentIndex >= 0 && CurrentIndex < Clips.Count ? Clips[CurrentIndex] : null; }
        }

        public bool IsPlaying { get { return _IsPlaying; } set { _IsPlaying = value; Notify(); } }

        /// <summary>Applies a video delay to the player's output.</summary>
        public void NLESendVideoDelay(double delay)
        {
            VideoDelay = delay;
        }

        /// <summary>Applies an audio delay to the player's output.</summary>
        public void NLESendAudioDelay(double delay)
        {
            AudioDelay = delay;
        }

        /// <summary>Moves the deck to the next (+1) or previous (-1) regular clip, if there is one.</summary>
        public void StepClip(int direction)
        {
            for (int i = CurrentIndex + direction; i >= 0 && i < Clips.Count; i += direction)
            {
                if (!Clips[i].IsBoundTransition)
                {
                    CurrentIndex = i;
                    return;
                }
            }
        }

        /// <summary>Appends the clips of a shared playlist.</summary>
        public void AddSharedPlaylist(List<SharedPlaylistClip> clips)
        {
            foreach (var clip in clips)
            {
                Clips.Add(new ClipModel
                {
                    Path = clip.Path,
                    Alias = clip.Name,
                    StartTime = clip.StartTime,
                    ClipIn = clip.InTime,
                    ClipOut = clip.OutTime,
                    Speed = clip.Speed,
                    Type = DirectoryProperties.ShortcutType.Clip,
                    Keyframes = clip.Keyframes
                });
            }
        }

        /// <summary>Numbers the regular clips from 1; a bound transition takes its previous clip's number.</summary>
        private void OnClipsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            int displayIndex = 0;
            foreach (var clip in Clips)
            {
                if (!clip.IsBoundTransition)
                    ++displayIndex;
                clip.DisplayIndex = displayIndex;
            }
        }

        private void Notify([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
