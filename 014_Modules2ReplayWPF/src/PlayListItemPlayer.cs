/*
 * Wraps a PlayListItem so a project player can read its timing, mark which outputs show it, write
 * it as a playback segment and pass UI edits on as seek or parameter-set signals. Output state
 * uses one bit per output plus a single media-missing flag. The camera angle is read from the
 * item's RecordedDesc. The XML has four shapes: an item with a file path is identified by that
 * path, otherwise by track and camera; the nle_audio_fx feature setting adds audio-effect
 * attributes to either shape. The constructor subscribes to the item's UIChangedParamEvent, and
 * Detach removes that subscription.
 */
using System;
using System.Linq;
using System.Windows;

using Components.UI.Config;
using Components.UI.Controls;

using Framework.UI;

namespace Modules2.Replay.WPF
{
    public class PlayListItemPlayer : ItemPlayer
    {
        /// <summary>
        /// Assigned only in the constructor and also stored in WrappedObj.
        /// </summary>
        public readonly PlayListItem m_item;

        public override double GetDuration()
        {
            return m_item.GetDuration();
        }

        public override double GetInPoint()
        {
            return m_item.InTimecode;
        }

        public override double GetOutPoint()
        {
            return m_item.OutTimecode;
        }

        public override void OnOutput(int output, bool b_media_missing)
        {
            // One bit per output: output 3 gives 8. Unlike ClipPlayer, there is one missing flag
            // whatever the camera angle.
            Int32 m = 1 << output;

            if (b_media_missing)
            {
                m_item.State = m_item.State | m | PlayListItem.GetMediaMissingMask();
            }
            else
            {
                // The output bit is added first and then the media-missing flag is cleared; other
                // output bits are kept.
                m_item.State = (m_item.State | m) & ~PlayListItem.GetMediaMissingMask();
            }
        }

        public override void OffOutput(int output)
        {
            Int32 m = 1 << output;
            // Clearing uses the inverted single bit, so other outputs and the missing flag stay as
            // they are.
            m = ~m;

            m_item.State = m_item.State & m;
        }

        public override int GetCameraAngle()
        {
            // Not stored in this player; the value always comes from the item's recorded
            // descriptor.
            return m_item.RecordedDesc.m_input_no;
        }

        public override void UpdateCameraAngle(int angle)
        {
            // Non-native items ignore the request.
            if (m_item.IsNative)
            {
                // Replace the angle part after the '-' of the Id with the new angle number
                string id = m_item.ID;
                int idx = id.IndexOf('-');
                // The text after the first '-' is replaced with the one-based angle: ID "12-3"
                // with angle 4 becomes "12-5". An ID with no '-', or one starting with '-', is
                // passed unchanged.
                if (0 < idx)
                {
                    id = id.Substring(0, idx + 1);
                    id = id + (angle + 1).ToString();
                }
                m_item.UpdateMulticlipAngle(angle, id);
            }
        }

        // In point has changed, cut the clip to reflect new timing
        public override void UpdateIn(double in_tc)
        {
            m_item.UpdateIn(in_tc, true);
        }

        // Out point has changed, cut the clip to reflect new timing
        public override void UpdateOut(double out_tc)
        {
            m_item.UpdateOut(out_tc, true);
        }

        // ProjectPlayer interface
        public override string ToXMLString(PlayerParams playParams)
        {
            if (null == m_item)
            {
                return "";
            }

            // Transition duration is 0 and the path is empty unless UseTransition is on. The path
            // also needs TransitionEffectPath to be non-null.
            double transition_dur = m_item.UseTransition ? m_item.TransitionDuration : 0;
            string trans_path = "";
            if (m_item.UseTransition && (null != m_item.TransitionEffectPath))
            {
                trans_path = XMLValidator.EncodeXML(m_item.TransitionEffectPath);
            }

            // The (int) cast writes Speed as a whole-number percentage and drops any fractional
            // part.
            Int32 spd_percent = (int)m_item.Speed;
            // Front and rear levels both come from AudioVolume, or a fixed -1000 when audio is
            // disabled. Each fills its own attribute.
            double audio_level = m_item.AudioEnabled ? m_item.AudioVolume : -1000d;
            double audio_level_rear = m_item.AudioEnabled ? m_item.AudioVolume : -1000d;

            // Set once from the nle_audio_fx feature setting. When on, audfx and audfx_vol are
            // added to the segment.
            if (ms_playlistAudioFX)
            {
                // The effect level is 0 when transition audio is off. The effect path needs
                // UseTransition and a non-null EffectAudioFilePath.
                double audio_fx_level = m_item.TransitionAudioEnabled ? m_item.TransitionAudioLevel : 0;
                string audio_fx_path = "";
                if (m_item.UseTransition && (null != m_item.EffectAudioFilePath))
                {
                    audio_fx_path = XMLValidator.EncodeXML(m_item.EffectAudioFilePath);
                }

                // A null or empty FilePath means the item is addressed by track and camera from
                // RecordedDesc instead of a path.
                if ((null == m_item.FilePath) || (0 == m_item.FilePath.Length))
                {
                    return injectKeyframesAndCloseTag(string.Format(FixedConvert.Cult, "<segment " +
                                                                            "id=\"{0}\" " +
                                                                            "track_no=\"{1}\" " +
                                                                            "camera=\"{2}\" " +
                                                                            "in=\"{3}\" " +
                                                                            "out=\"{4}\" " +
                                                                            "spd_percent=\"{5}\" " +
                                                                            "trans_dur=\"{6}\" " +
                                                                            "trans_path=\"{7}\" " +
                                                                            "front_volume=\"{8}\" " +
                                                                            "rear_volume=\"{9}\" " +
                                                                            "audfx=\"{10}\" " +
                                                                            "audfx_vol=\"{11}\">",
                            ID,
                            m_item.RecordedDesc.m_track_no,
                            m_item.RecordedDesc.m_input_no,
                            m_item.InTimecode,
                            m_item.OutTimecode,
                            spd_percent,
                            transition_dur,
                            trans_path,
                            audio_level,
                            audio_level_rear,
                            audio_fx_path,
                            audio_fx_level));
                }

                // An item with a file: the XML-encoded path replaces the track and camera
                // attributes.
                return injectKeyframesAndCloseTag(string.Format(FixedConvert.Cult, "<segment " +
                                                                        "id=\"{0}\" " +
                                                                        "path=\"{1}\" " +
                                                                        "in=\"{2}\" " +
                                                                        "out=\"{3}\" " +
                                                                        "spd_percent=\"{4}\" " +
                                                                        "trans_dur=\"{5}\" " +
                                                                        "trans_path=\"{6}\" " +
                                                                        "front_volume=\"{7}\" " +
                                                                        "rear_volume=\"{8}\" " +
                                                                        "audfx=\"{9}\" " +
                                                                        "audfx_vol=\"{10}\">",
                  ID,
                  XMLValidator.EncodeXML(m_item.FilePath),
                  m_item.InTimecode,
                  m_item.OutTimecode,
                  spd_percent,
                  transition_dur,
                  trans_path,
                  audio_level,
                  audio_level_rear,
                  audio_fx_path,
                  audio_fx_level));
            }

            // Same choice between track/camera and path as above, but without the audio-effect
            // attributes.
            if ((null == m_item.FilePath) || (0 == m_item.FilePath.Length))
            {
                return injectKeyframesAndCloseTag(string.Format(FixedConvert.Cult, "<segment " +
                                                                        "id=\"{0}\" " +
                                                                        "track_no=\"{1}\" " +
                                                                        "camera=\"{2}\" " +
                                                                        "in=\"{3}\" " +
                                                                        "out=\"{4}\" " +
                                                                        "spd_percent=\"{5}\" " +
                                                                        "trans_dur=\"{6}\" " +
                                                                        "trans_path=\"{7}\" " +
                                                                        "front_volume=\"{8}\" " +
                                                                        "rear_volume=\"{9}\">",
                    ID,
                    m_item.RecordedDesc.m_track_no,
                    m_item.RecordedDesc.m_input_no,
                    m_item.InTimecode,
                    m_item.OutTimecode,
                    spd_percent,
                    transition_dur,
                    trans_path,
                    audio_level,
                    audio_level_rear));
            }

            return injectKeyframesAndCloseTag(string.Format(FixedConvert.Cult, "<segment " +
                                                                    "id=\"{0}\" " +
                                                                    "path=\"{1}\" " +
                                                                    "in=\"{2}\" " +
                                                                    "out=\"{3}\" " +
                                                                    "spd_percent=\"{4}\" " +
                                                                    "trans_dur=\"{5}\" " +
                                                                    "trans_path=\"{6}\" " +
                                                                    "front_volume=\"{7}\" " +
                                                                    "rear_volume=\"{8}\">",
              ID,
              XMLValidator.EncodeXML(m_item.FilePath),
              m_item.InTimecode,
              m_item.OutTimecode,
              spd_percent,
              transition_dur,
              trans_path,
              audio_level,
              audio_level_rear));
        }

        /// <summary>
        /// Always closes with &lt;/segment&gt;. No camera filter is applied, so every enabled
        /// keyframe of the item is written.
        /// </summary>
        private string injectKeyframesAndCloseTag(string firstPart)
        {
            var sb = new System.Text.StringBuilder(firstPart);
            sb.Append("<ptz>");

            // Keyframes are written only when the main window is a MainWindow with a MainModel and
            // the active output has a CurrentOutput. Otherwise the ptz element is empty.
            if (Application.Current.MainWindow is MainWindow win && win.GetMainModel is MainModel mainModel)
            {
                int outIndex = win.GetMainModel.ActiveOutput;
                var output = mainModel.Output(outIndex).CurrentOutput;
                if (output != null)
                {
                    //inject keyframes in here in the form of <keyframe pan="float" tilt="float" zoom="float" time="double"/>
                    m_item.GetKeyframes().Where(x => x.IsEnabled).ForEach(x =>
                    {
                        // Invariant culture keeps '.' as the decimal separator in pan, zoom, tilt
                        // and time.
                        sb.Append(@"<keyframe ");
                        sb.Append(@"pan=""" + x.Pan.ToString(System.Globalization.CultureInfo.InvariantCulture) + @""" ");
                        sb.Append(@"zoom=""" + x.Zoom.ToString(System.Globalization.CultureInfo.InvariantCulture) + @""" ");
                        sb.Append(@"tilt=""" + x.Tilt.ToString(System.Globalization.CultureInfo.InvariantCulture) + @""" ");
                        sb.Append(@"time=""" + x.RealTimecode.ToString(System.Globalization.CultureInfo.InvariantCulture) + @""" ");
                        sb.Append(@"/>");
                    });
                }
            }

            sb.Append("</ptz>");
            sb.Append("</segment>");
            return sb.ToString();
        }

        public override string ToHUDString()
        {
            if (null == m_item)
            {
                return "";
            }

            // The label is the ID alone, or "ID: Name" when the item has a name.
            if (String.IsNullOrEmpty(m_item.Name))
            {
                return m_item.ID;
            }
            return string.Format("{0}: {1}", m_item.ID, m_item.Name);
        }

        #region PlaylistItem specific methods
        public PlayListItemPlayer(PlayListItem item)
        {
            m_item = item;
            WrappedObj = item;
            // The subscription stays until Detach removes it.
            item.UIChangedParamEvent += UIChangedParamEventHandler;
        }

        public override void Detach()
        {
            m_item.UIChangedParamEvent -= UIChangedParamEventHandler;
            base.Detach();
        }

        private void UIChangedParamEventHandler(object sender, UIChangedParamEventArgs e)
        {
            // Scrubbing seeks to a timecode taken from the changed parameter. Any other change
            // raises SignalCommandParamSet instead.
            if (e.Scrubbing)
            {
                double tc = 0;
                if ("In" == e.ParamName)
                {
                    tc = m_item.InTimecode;
                }
                else if ("Out" == e.ParamName)
                {
                    tc = m_item.OutTimecode;
                }
                else if ("Duration" == e.ParamName)
                {
                    // A Duration change seeks to the out point, where the new duration ends.
                    tc = m_item.OutTimecode;
                }
                else
                {
                    // Any other name is parsed as a timecode. A failed parse leaves tc at 0.
                    double.TryParse(e.ParamName, out tc);
                }

                SignalSeekEvent(tc);
            }
            else
            {
                SignalCommandParamSet();
            }
        }
        #endregion

        /// <summary>
        /// Read once when the type is initialised. Only the exact string "true" turns the feature
        /// on. Nothing in this class changes the value afterwards.
        /// </summary>
        static private bool ms_playlistAudioFX = "true" == FrameWork.Versions.CLR.Access.Setting("/features/nle_audio_fx");
    }
}
