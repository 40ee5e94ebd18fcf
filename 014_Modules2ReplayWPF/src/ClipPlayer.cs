/*
 * Wraps a Clip so a project player can read its timing, mark which outputs show it, turn it into
 * playback XML and pass UI edits on as seek or parameter-set signals. The selected input number
 * decides each branch. A value of 0 or more means one camera angle of a recorded source: the XML
 * carries track and camera attributes, and the per-input missing mask is used. A negative value
 * means a file-based clip: the XML carries the file path, and the file-missing mask is used. The
 * constructors subscribe to the clip's UIChangedParamEvent, so the clip keeps calling this player
 * until Detach runs.
 */
using System;
using System.Linq;
using System.Windows;

using Components.UI.Config;
using Components.UI.Controls;

using Framework.UI;

namespace Modules2.Replay.WPF
{
    public class ClipPlayer : ItemPlayer
    {
        /// <summary>
        /// Set by both constructors and also stored in WrappedObj. UpdateIn, UpdateOut, ToXMLString
        /// and ToHUDString return early when it is null.
        /// </summary>
        private Clip m_clip;

        /// <summary>
        /// A value of -1 means no input is selected. It is set only by the two-argument
        /// constructor, or by UpdateCameraAngle for native clips.
        /// </summary>
        private int m_input_no = -1;

        public override double GetDuration()
        {
            return m_clip.Duration;
        }

        public override double GetInPoint()
        {
            return m_clip.InTC;
        }

        public override double GetOutPoint()
        {
            return m_clip.OutTC;
        }

        public override void OnOutput(int output, bool b_media_missing)
        {
            // One bit per output: output 2 gives 1 << 2 = 4. ORing it into State marks the clip as
            // shown on that output. C# takes the shift count modulo 32, so output 33 maps to the
            // same bit as output 1.
            Int32 m = 1 << output;

            if (b_media_missing)
            {
                // With no input selected, the single file-missing flag is set. Otherwise the flag
                // for this input, from GetInputMissingMask, is set.
                if (0 > m_input_no)
                {
                    m_clip.State = m_clip.State | m | Clip.GetFileMissingMask();
                }
                else
                {
                    m_clip.State = m_clip.State | m | Clip.GetInputMissingMask(m_input_no);
                }
            }
            else
            {
                if (0 > m_input_no)
                {
                    // The output bit is ORed in first and the missing flag is cleared afterwards,
                    // so only the chosen missing flag is cleared. Bits for other outputs are kept.
                    m_clip.State = (m_clip.State | m) & ~Clip.GetFileMissingMask();
                }
                else
                {
                    m_clip.State = (m_clip.State | m) & ~Clip.GetInputMissingMask(m_input_no);
                }
            }

        }

        public override void OffOutput(int output)
        {
            Int32 m = 1 << output;
            // The inverted mask keeps every bit except this output's. For output 1 it is ~2.
            // Missing flags are left as they are.
            m = ~m;

            m_clip.State = m_clip.State & m;
        }

        public override int GetCameraAngle()
        {
            // Returns -1 when the player was built without an input and none was set later.
            return m_input_no;
        }

        public override void UpdateCameraAngle(int angle)
        {
            // Non-native clips ignore the request and keep their current input number.
            if (m_clip.IsNative)
            {
                m_input_no = angle;
            }
        }

        // In point has changed, cut the clip to reflect new timing
        public override void UpdateIn(double in_tc)
        {
            if (null == m_clip)
            {
                return;
            }
            m_clip.UpdateIn(in_tc, true);
        }

        // Out point has changed, cut the clip to reflect new timing
        public override void UpdateOut(double out_tc)
        {
            if (null == m_clip)
            {
                return;
            }
            m_clip.UpdateOut(out_tc, true);
        }

        // ProjectPlayer interface
        public override string ToXMLString(PlayerParams playParams)
        {
            if (null == m_clip)
            {
                return "";
            }

            // When audio is disabled, the level is a fixed -1000 instead of the clip's level. The
            // input branches below add MainModel.RecordedAudioLevelOffset to it; the file branch
            // writes it unchanged.
            double audio_level = m_clip.AudioEnabled ? m_clip.AudioLevel : -1000d;

            if (0 <= m_input_no)
            {
                double outForXML;
                double padding;
                double tempOut;
                // RefreshOutsForPlayback fills outForXML, the out point to write, and tempOut, the
                // limit for padding. Its negated return value becomes the grows attribute, written
                // as "1" or "0".
                var grows = !m_clip.RefreshOutsForPlayback(out outForXML, out tempOut);
                const double max = 3.155378976e+11;
                padding = 0;
                // An out point above the cap is clamped to it and gets no padding. Otherwise
                // padding stops at tempOut. For example, out 10, OutpointPadding 2 and tempOut 11
                // give min(12, 11) - 10 = 1.
                if (outForXML > max)
                {
                    outForXML = max;
                }
                else
                {
                    // do not add padding if it will extend past the end of the file
                    padding = Math.Min(outForXML + playParams.OutpointPadding, tempOut) - outForXML;
                }

                // With preview thumbnails the element is multi_segment and adds preview_thumbs and
                // output_thumb. Both forms pass m_input_no, so only keyframes for this camera are
                // emitted.
                if (playParams.PreviewThumbnails)
                {
                    return injectKeyframesAndCloseTag(string.Format(FixedConvert.Cult, "<multi_segment " +
                                                                                "id=\"{0}\" " +
                                                                                "track_no=\"{1}\" " +
                                                                                "camera=\"{2}\" " +
                                                                                "in=\"{3}\" " +
                                                                                "out=\"{4}\" " +
                                                                                "out_padding=\"{5}\" " +
                                                                                "front_volume=\"{6}\" " +
                                                                                "rear_volume=\"{6}\" " +
                                                                                "preview_thumbs=\"true\" " +
                                                                                "output_thumb=\"{7}\" " +
                                                                                "grows=\"{8}\" " +
                                                                                "preroll_ok=\"1\">",
                         ID,
                         m_clip.TrackNo,
                         m_input_no,
                         m_clip.InTC,
                         outForXML,
                         padding,
                         audio_level + MainModel.RecordedAudioLevelOffset,
                         playParams.OutputThumbnail,
                         grows ? "1" : "0"),
                        "</multi_segment>",
                        m_input_no);
                }

                // Same attributes as the multi_segment form, minus the thumbnail ones, closed with
                // </segment>.
                return injectKeyframesAndCloseTag(string.Format(FixedConvert.Cult, "<segment " +
                                                                        "id=\"{0}\" " +
                                                                        "track_no=\"{1}\" " +
                                                                        "camera=\"{2}\" " +
                                                                        "in=\"{3}\" " +
                                                                        "out=\"{4}\" " +
                                                                        "out_padding=\"{5}\" " +
                                                                        "front_volume=\"{6}\" " +
                                                                        "rear_volume=\"{6}\" " +
                                                                        "grows=\"{7}\" " +
                                                                        "preroll_ok=\"1\">",
                        ID,
                        m_clip.TrackNo,
                        m_input_no,
                        m_clip.InTC,
                        outForXML,
                        padding,
                        audio_level + MainModel.RecordedAudioLevelOffset,
                        grows ? "1" : "0"),
                    "</segment>",
                    m_input_no);
            }

            double padding2 = 0;
            double out_tc = m_clip.OutTC;
            // An out point of double.MaxValue gets no padding. Otherwise padding is limited by the
            // file's EndTC: out 20, padding 5 and EndTC 22 give 2.
            if (out_tc != double.MaxValue)
            {
                // do not add padding if it will extend past the end of the file
                padding2 = Math.Min(out_tc + playParams.OutpointPadding, m_clip.EndTC) - out_tc;
            }

            // The path is XML-encoded. output_thumb is -1 when thumbnails are off. No camera
            // filter is passed, so the ptz element has no camera attribute and every enabled
            // keyframe is written.
            return injectKeyframesAndCloseTag(string.Format(FixedConvert.Cult, "<segment " +
                                                                    "id=\"{0}\" " +
                                                                    "path=\"{1}\" " +
                                                                    "in=\"{2}\" " +
                                                                    "out=\"{3}\" " +
                                                                    "out_padding=\"{4}\" " +
                                                                    "front_volume=\"{5}\" " +
                                                                    "rear_volume=\"{5}\" " +
                                                                    "preview_thumbs=\"{6}\" " +
                                                                    "output_thumb=\"{7}\" " +
                                                                    "preroll_ok=\"1\">",
                      ID,
                      XMLValidator.EncodeXML(m_clip.FilePath),
                      m_clip.InTC,
                      out_tc,
                      padding2,
                      audio_level,
                      playParams.PreviewThumbnails ? "true" : "false",
                      playParams.PreviewThumbnails ? playParams.OutputThumbnail : -1),
                "</segment>");
        }

        /// <summary>
        /// Appends a ptz element holding the keyframes, then the closing tag. When filter has a
        /// value, the ptz tag gets a camera attribute and only keyframes whose Angle equals filter
        /// are kept.
        /// </summary>
        private string injectKeyframesAndCloseTag(string firstPart, string closingTag, Int32? filter = null)
        {
            var sb = new System.Text.StringBuilder(firstPart);
            if (filter.HasValue)
            {
                sb.Append($"<ptz camera=\"{filter.Value}\">");
            }
            else
            {
                sb.Append("<ptz>");
            }
            // Keyframes are added only when the main window is a MainWindow with a MainModel and
            // the active output has a CurrentOutput. Otherwise the ptz element is written empty,
            // so the markup stays balanced either way.
            if (Application.Current.MainWindow is MainWindow win && win.GetMainModel is MainModel mainModel)
            {
                int outIndex = win.GetMainModel.ActiveOutput;
                var output = mainModel.Output(outIndex).CurrentOutput;
                if (output != null)
                {
                    var keyframes = m_clip.GetKeyframes();
                    if (filter.HasValue)
                    {
                        // The filtered array is wrapped back into a ReadOnlyCollection so the loop
                        // below handles both cases the same way.
                        keyframes = new System.Collections.ObjectModel.ReadOnlyCollection<PtzKeyframe>(keyframes.Where(x => x.Angle == filter).ToArray());
                    }

                    // Disabled keyframes are skipped. Invariant culture keeps '.' as the decimal
                    // separator whatever the machine's locale.
                    keyframes.Where(x => x.IsEnabled).ForEach(x =>
                    {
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

            sb.Append(closingTag);
            return sb.ToString();
        }

        public override string ToHUDString()
        {
            if (null == m_clip)
            {
                return "";
            }

            // With no input selected, index 0 is used both for the one-based angle and for the
            // alias. For example, ParentID 3 and ID 7 give "3-7-1".
            Int32 input_no = (0 <= m_input_no) ? m_input_no : 0;
            string res = string.Format("{0}-{1}-{2}", m_clip.ParentID, m_clip.ID, input_no + 1);

            // The alias of the chosen input is appended after ": " only when it is non-empty.
            if (string.IsNullOrEmpty(m_clip.Aliases[input_no]))
            {
                return res;
            }
            return string.Format("{0}: {1}", res, m_clip.Aliases[input_no]);
        }

        #region Clip specific methods
        public Clip TheClip => m_clip;
        /// <summary>
        /// Leaves m_input_no at -1, so the clip takes the file-path branches.
        /// </summary>
        public ClipPlayer(Clip aClip)
        {
            m_clip = aClip;
            WrappedObj = aClip;
            aClip.UIChangedParamEvent += UIChangedParamEventHandler;
        }
        public ClipPlayer(Clip aClip, Int32 input_no)
        {
            m_clip = aClip;
            WrappedObj = aClip;
            m_input_no = input_no;
            aClip.UIChangedParamEvent += UIChangedParamEventHandler;
        }

        public override void Detach()
        {
            // The unsubscribe mirrors the constructor's subscribe. Without it the clip keeps
            // raising events into this player.
            m_clip.UIChangedParamEvent -= UIChangedParamEventHandler;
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
                    tc = m_clip.InTC;
                }
                else if ("Out" == e.ParamName)
                {
                    tc = m_clip.OutTC;
                }
                else if ("Duration" == e.ParamName)
                {
                    // A Duration change seeks to the out point, since that is where the new
                    // duration ends.
                    tc = m_clip.OutTC;
                }
                else
                {
                    // For any other name, the name itself is parsed as a timecode. TryParse leaves
                    // tc at 0 when parsing fails, so the seek goes to 0.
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
    }
}
