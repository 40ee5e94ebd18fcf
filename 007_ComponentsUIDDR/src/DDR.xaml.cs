/*
 * Part of the DDR user control: it persists the control's countdown toggle and its video and audio
 * delays as session attributes, and exposes its Tag through the IDDRSwitchedOnOffMain interface.
 * It also defines event arguments for the near-end-of-playlist case with an optional transition
 * speed. ClipDataObject is a serializable snapshot of a ClipModel: the constructor copies fields
 * out of a clip, and SetToClip writes them back into another clip, then registers that clip with
 * ClipInfoLoader and sets its thumbnail. PresetDataObject is a serializable companion type whose
 * parameterless constructor is declared here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.DDR.Interfaces;
using Components.UI.DDR.Models;
using Components.UI.Macros;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.VideoControls;
using Components.UI.VideoControls.PresetDock;
using Components.UI.WindowedControls;
using Framework.UI.Localization;
using Framework.UI.Video;
using System.Windows.Controls.Primitives;

#pragma warning disable 1591
#pragma warning disable 1573
#pragma warning disable 0472 

namespace Components.UI.DDR
{
    /// <summary>
    /// Interaction logic for DDR.xaml
    /// </summary>
    public partial class DDR : UserControl, IHasDeck, I_TabWithPresets, INotifyPropertyChanged, IDDRSwitchedOnOffMain
    {
        /// <summary>
        /// Keys are the control's Name lowercased plus a suffix, so a control named "DDR1" stores
        /// "ddr1_is_countdown", "ddr1_video_delay" and "ddr1_audio_delay", each as the value's
        /// string form. Each DDR instance therefore keeps its own settings, as long as the names
        /// differ.
        /// </summary>
        private void eg(object save_sender, EventArgs save_args)
        {
            // Save TC toggle.
            SessionHandler.GetSessionHandler().SetAttribute(Name.ToLower() + "_is_countdown",
                TheTimeCodeDisplay.IsCountdown.ToString(), false);
            SessionHandler.GetSessionHandler().SetAttribute(Name.ToLower() + "_video_delay",
                Model.VideoDelay.ToString(), false);
            SessionHandler.GetSessionHandler().SetAttribute(Name.ToLower() + "_audio_delay",
                Model.AudioDelay.ToString(), false);
        }

        /// <summary>
        /// Explicit implementation that forwards to the control's own Tag, so the interface and the
        /// control read and write a single value.
        /// </summary>
        object IDDRSwitchedOnOffMain.Tag
        {
            get { return this.Tag; }
            set { this.Tag = value; }
        }

        public class NearEndPlaylistEventArgs : EventArgs
        {
            /// <summary>
            /// Nullable: null means no speed was supplied with the event.
            /// </summary>
            public double? TransitionSpeed { get; set; }
        }

        // Used to store info between contexts
        [Serializable]
        public class ClipDataObject : IFrameBufferClipboardItem
        {
            public ClipDataObject()
            {
                
            }

            /// <summary>
            /// A null clip returns at once and leaves every property at its default.
            /// </summary>
            public ClipDataObject(ClipModel clip, bool automation = false)
            {
                if(clip == null)
                {
                    return;
                }
                Id = clip.Id;
                Path = clip.Path;
                Alias = clip.Alias;
                Comment = clip.Comment;
                Duration = clip.Duration;
                Framerate = clip.Framerate;
                StartTime = clip.StartTime;
                ClipIn = clip.ClipIn;
                ClipOut = clip.ClipOut;
                Speed = clip.Speed;
                ThumbnailPath = clip.ThumbnailPath;
                IsRecording = clip.IsRecording;
                Type = clip.Type;
                HasAudio = clip.HasAudio;
                TransitionAudioPath = clip.TransitionAudioPath;
                TransitionRevAudioPath = clip.TransitionRevAudioPath;
                AudioLevel = clip.AudioLevel;
                TransitionDuration = clip.TransitionDuration;
                // Without automation, the macro names stay null.
                if (automation)
                {
                    StartMacroName = clip.StartMacroName;
                    StopMacroName = clip.StopMacroName;
                }

                FileExits = clip.FileExists;

                // This assigns the same list reference, so the snapshot and the source clip share
                // one keyframe list.
                Keyframes = clip.Keyframes;

            }

            /// <summary>
            /// Does nothing for a null clip. Id and IsRecording are captured by the constructor but
            /// are not written back here.
            /// </summary>
            public void SetToClip(ClipModel clip)
            {
                if (clip == null)
                {
                    return; 
                }

                // Don't copy the path for shortcuts.
                if (Type != DirectoryProperties.ShortcutType.Shortcut)
                {
                    clip.Path = Path;
                }
                clip.Alias = Alias;
                clip.Comment = Comment;
                clip.Duration = Duration;
                clip.Framerate = Framerate;
                clip.StartTime = StartTime;
                clip.ClipIn = ClipIn;
                clip.ClipOut = ClipOut;
                clip.Speed = Speed;
                clip.Type = Type;
                clip.HasAudio = HasAudio;
                clip.TransitionAudioPath = TransitionAudioPath;
                clip.TransitionRevAudioPath = TransitionRevAudioPath;
                clip.AudioLevel = AudioLevel;
                clip.TransitionDuration = TransitionDuration;
                // These are written even when null, so applying a snapshot taken without
                // automation clears the target clip's macro names.
                clip.StartMacroName = StartMacroName;
                clip.StopMacroName = StopMacroName;
                clip.FileExists = FileExits;
                clip.Keyframes = Keyframes;

                // Runs after every field has been assigned and passes the snapshot's duration,
                // framerate, start time, type and audio flag along with the clip.
                ClipInfoLoader.AddClip(clip, Duration, Framerate, StartTime, Type, HasAudio);
                // The thumbnail is applied last, from the path stored in the snapshot.
                clip.SetThumbnail(ThumbnailPath, true);
            }

            public int? Id { get; set; }
            public string MainAnglePath { get; set; }
            public string Path { get; set; }
            public string Alias { get; set; }
            public string Comment { get; set; }
            public double Duration { get; set; }
            public double Framerate { get; set; }
            public double StartTime { get; set; }
            public double ClipIn { get; set; }
            public double ClipOut { get; set; }
            public double Speed { get; set; }
            public string ThumbnailPath { get; set; }
            public bool IsRecording { get; set; }

            public DirectoryProperties.ShortcutType Type { get; set; }
            public bool HasAudio { get; set; }
            public bool IsValid { get; set; }

            public string TransitionAudioPath { get; set; }

            public string TransitionRevAudioPath { get; set; }

            public double TransitionDuration { get; set; }

            public double AudioLevel { get; set; }

            public string StartMacroName { get; set; }
            public string StopMacroName { get; set; }

            /// <summary>
            /// Copied from ClipModel.FileExists and written back to it by SetToClip.
            /// </summary>
            public bool FileExits { get; set; }

            public List<PtzValue> Keyframes { get; set; }
        }

        [Serializable]
        public partial class PresetDataObject
        {
            public PresetDataObject()
            {
            }
        }
    }
}
