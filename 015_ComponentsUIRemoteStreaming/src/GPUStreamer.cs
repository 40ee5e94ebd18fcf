/*
 * Starts and stops hardware-encoded live streams and file recordings for one stream controller by
 * configuring muxers on a switcher record model that every instance shares. StartStreaming
 * configures the encoder and adds one muxer for each selected preset, and StartSingleStream adds
 * one preset to an output that may already be running. StopStreaming and StopSingleStream tear
 * those muxers down, and StopSingleStream can wait and restart the preset. The muxer status
 * handlers keep the controller's frame-count timecode moving forward and report it to the UI. On a
 * codec error they call StopSingleStream on a background thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using FrameWork.Communication3.CLR;
using FrameWork.Win32Utilities;
using Framework.UI.Localization;
using Framework.UI.Video.HardwareCodecs.Switcher;
using Components.UI.RemoteStreaming.ViewModels;
using Components.UI.RemoteStreaming.Plugins;
using FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types;
using Components.UI.Config;
using Components.UI.VideoControls;
using System.IO;
using System.Threading;
using Muxer = Framework.UI.Video.HardwareCodecs.Switcher.RecordOutput.Muxer;

namespace Components.UI.RemoteStreaming
{
    /// <summary>
    /// Each instance drives the switcher output whose index is the controller's Index. The state
    /// shared with the status handlers is the last controller passed in, the framerate fields and
    /// the three muxer lists. The start and stop methods must all be given the same controller for
    /// the handlers to update the right timecode.
    /// </summary>
    public class GPUStreamer
    {
        private const string pipe_prefix = @"\\.\pipe\gpustream";

        private const int SWITCHER_RECORD_START_TIMEOUT = 30000;
        /// <summary>
        /// Minimum time in seconds, read from Timecode.CurrentTime, that a non-SRT preset must have
        /// run before StopSingleStream will restart it. For example, a stream that ran 20 seconds
        /// is not restarted.
        /// </summary>
        private const int MIN_STREAM_TIME_FOR_RESTART = 30;
        /// <summary>
        /// SRT presets need only 5 seconds of running time before a restart is allowed.
        /// </summary>
        private const int MIN_SRT_STREAM_TIME_FOR_RESTART = 5;
        /// <summary>
        /// Delay in milliseconds before a restart, which StopSingleStream counts down in 500 ms
        /// steps so that AbortRestart can cut it short. The file and SRT values below replace this
        /// default, and the SRT value is checked last.
        /// </summary>
        private const int RESTART_WAIT_TIME = 30000;    
        private const int FILE_RESTART_WAIT_TIME = 5000;
        private const int SRT_RESTART_WAIT_TIME = 2000;

        /// <summary>
        /// The controller from the most recent start call, which the status handlers use for the
        /// timecode, the output index and command-line generation.
        /// </summary>
        private StreamController                _controller;

        /// <summary>
        /// A static model shared by all instances. Each controller writes only
        /// Outputs[controller.Index], and every edit is made inside a ChangeBlock that is retried
        /// until ChangedAndSync succeeds.
        /// </summary>
        private static Framework.UI.Video.HardwareCodecs.Switcher.Record _switcherRecord = new Framework.UI.Video.HardwareCodecs.Switcher.Record();

        /// <summary>
        /// The framerate sent to the encoder after clamping to the switcher rate. The status
        /// handlers reuse it in every frame-count message, so it keeps its earlier value when
        /// StartSingleStream joins an output that is already streaming.
        /// </summary>
        private int                             framerateNumerator;
        private int                             framerateDenominator;

        /// <summary>
        /// A static lock, so a stop on one controller waits for a stop on any other controller
        /// while muxer lists and the shared model are being changed.
        /// </summary>
        private static readonly object stopLockObject = new object();

        /// <summary>
        /// The error text from the last start or stop. The start methods clear it on entry, and
        /// StopStreaming and StopSingleStream pass its emptiness to PostStopAPIExec as the failure
        /// flag.
        /// </summary>
        public    string    Error { get; set; }
        /// <summary>
        /// True while StopSingleStream is waiting to restart a preset or is restarting it.
        /// </summary>
        public    bool      InRestart { get; set; }
        /// <summary>
        /// Polled every 500 ms during a restart wait, and checked again before the restart is
        /// attempted. Each start method resets it to false.
        /// </summary>
        public    bool      AbortRestart { get; set; }

        /// <summary>
        /// An entry in ErrorList that pairs one or two pieces of log text with a localization
        /// resource key.
        /// </summary>
        private  struct searchStrings
        {
            /// <summary>
            /// The primary text of the entry.
            /// </summary>
            public string cSearch1;
            /// <summary>
            /// The second text of the entry. It is null in entries that carry only one text.
            /// </summary>
            public string cSearch2;
            /// <summary>
            /// The resource key of the entry. It is null in some entries.
            /// </summary>
            public string ErrorString;
        }

        /// <summary>
        /// A static table of encoder and RTMP log texts with their resource keys. Entries sharing
        /// the same cSearch1 are listed from the most specific pair to the generic one, as with the
        /// three "failed to connect socket" rows.
        /// </summary>
        private static searchStrings[] ErrorList =
        {
            new searchStrings(){cSearch1 = "Video encoding failed", cSearch2 = null, ErrorString = "VideoEncodingFailed"},
            new searchStrings(){cSearch1 = "RTMP_Connect0, failed to connect socket.", cSearch2 = "10061", ErrorString = "ConnectionRefusedByServer"},
            new searchStrings(){cSearch1 = "RTMP_Connect0, failed to connect socket.", cSearch2 = "10060", ErrorString = "ConnectionToServerTimedOut"},
            new searchStrings(){cSearch1 = "RTMP_Connect0, failed to connect socket.", cSearch2 = null, ErrorString = "CannotConnectToRTMPServer"},
            new searchStrings(){cSearch1 = "RTMP_Connect0, SOCKS negotiation failed.", cSearch2 = null, ErrorString = "CannotConnectToRTMPServer"},
            new searchStrings(){cSearch1 = "RTMP_Connect0, failed to create socket.", cSearch2 = null, ErrorString = "CannotConnectToRTMPServer"},
            new searchStrings(){cSearch1 = "Setting socket timeout to", cSearch2 = "failed!", ErrorString = null},
            new searchStrings(){cSearch1 = "Setting socket send buffer to size", cSearch2 = "failed!", ErrorString = null},
            new searchStrings(){cSearch1 = "Setting socket TCP_NODELAY to", cSearch2 = "failed!", ErrorString = null},
            new searchStrings(){cSearch1 = "TLS_Connect failed", cSearch2 = null, ErrorString = "CannotConnectPeriodTLSConnectFailed"},
            new searchStrings(){cSearch1 = "handshake failed.", cSearch2 = null, ErrorString = "CannotConnectPeriodHandshakeFailed"},
            new searchStrings(){cSearch1 = "RTMP connect failed", cSearch2 = null, ErrorString = "CannotConnectPeriodRTMPConnectToServerFailed"},
            new searchStrings(){cSearch1 = "wrong pubUser & pubPasswd for publisher auth", cSearch2 = null, ErrorString = "AuthenticationFailedPeriodWrongCredentials"},
            new searchStrings(){cSearch1 = "need to set pubUser & pubPasswd for publisher auth", cSearch2 = null, ErrorString = "AuthenticationRequired"},
            new searchStrings(){cSearch1 = "Authentication failed: wrong password", cSearch2 = null, ErrorString = null},
            new searchStrings(){cSearch1 = "Authentication failed: no such user", cSearch2 = null, ErrorString = null},
            new searchStrings(){cSearch1 = "Authentication failed: unknown auth mode:", cSearch2 = null, ErrorString = null},
            new searchStrings(){cSearch1 = "PublisherAuth, Authentication failed", cSearch2 = null, ErrorString = "AuthenticationFailedPeriodWrongCredentials"},
            new searchStrings(){cSearch1 = "rtmp server sent error", cSearch2 = null, ErrorString = null},
            new searchStrings(){cSearch1 = "rtmp server requested close", cSearch2 = null, ErrorString = null},
            new searchStrings(){cSearch1 = "RTMP send error", cSearch2 = null, ErrorString = "ConnectionLostPeriodAborted"},
            new searchStrings(){cSearch1 = "RTMP_ReadPacket, failed to read RTMP packet header", cSearch2 = null, ErrorString = "CantReadFromRTMPServerPeriodConnectionLost"},
            new searchStrings(){cSearch1 = "authentication failed.", cSearch2 = null, ErrorString = "RTMPServerSaysAuthenticationFailed"},
            new searchStrings(){cSearch1 = "Property:", cSearch2 = "No such application.", ErrorString = "RTMPServerSaysNoSuchApplication"},
            new searchStrings(){cSearch1 = "NetStream.Publish.Failed", cSearch2 = null, ErrorString = "RTMPPublishFailedPeriodCheckAccountSettings"},
            new searchStrings(){cSearch1 = "NetStream.Publish.Denied", cSearch2 = null, ErrorString = "RTMPPublishDeniedPeriodPossibleDuplicateMBRStreamIDsPeriodCheckAccountSettings"},
            new searchStrings(){cSearch1 = "Problem accessing the DNS", cSearch2 = null, ErrorString = "StreamingColonProblemAccessingTheDNSPeriod"},
            new searchStrings(){cSearch1 = "No such file or directory", cSearch2 = null, ErrorString = null},
            new searchStrings(){cSearch1 = "Selected ratecontrol mode is not supported by the QSV runtime.", cSearch2 = null, ErrorString = null},
            new searchStrings(){cSearch1 = "Error while opening encoder for output", cSearch2 = null, ErrorString = "EncoderSettingsErrorPeridoMayBeBitrateCommaWidthCommaOrHeight"},
            new searchStrings(){cSearch1 = "Unknown error", cSearch2 = null, ErrorString = null},
        };

        /// <summary>
        /// A re-entrancy guard. Both start methods return false at once while it is set, and they
        /// clear it on every return path after setting it.
        /// </summary>
        public bool InStart { get; set; }
        public bool IsEncoding { get; set; }
        public bool IsFFmpegRunning { get; set; }

        public GPUStreamer()
        {
            IsEncoding = false;
            InStart = false;
        }

        /// <summary>
        /// Stream and record muxers created by this instance, each paired with its preset. Stop
        /// methods and error handlers find a muxer here by comparing its Filename with the
        /// regenerated URL or resolved path.
        /// </summary>
        private List<Tuple<Muxer, StreamConnectionPreset>> _StreamMuxers = new List<Tuple<Muxer, StreamConnectionPreset>>();
        private List<Tuple<Muxer, StreamConnectionPreset>> _RecordMuxers = new List<Tuple<Muxer, StreamConnectionPreset>>();

        /// <summary>
        /// Reads the audio output index of output 0 whatever the controller index is, and returns 0
        /// when no output exists yet or the entry is null.
        /// </summary>
        public int SelectedAudioOutput
        {
            get
            {
                if (_switcherRecord.Outputs.Count > 0 && _switcherRecord.Outputs[0] != null)
                {
                    return _switcherRecord.Outputs[0].AudioOutputIndex;
                }
                return 0;
            }
        }

        /// <summary>
        /// Muxers whose termination has already been handled by a CodecError event. This stops
        /// repeated events for the same muxer from starting another stop, and StopSingleStream
        /// removes the entry when it tears that muxer down.
        /// </summary>
        List<Tuple<Muxer, StreamConnectionPreset>> _PendingMuxers = new List<Tuple<Muxer, StreamConnectionPreset>>();

        #region GPULive
        /// <summary>
        /// Starts every selected stream and record preset of the controller as muxers on one
        /// encoder output. It validates the presets, resolves the record paths, clamps and rounds
        /// the resolution and framerate, resets the timecode, then sets the codec settings and
        /// rebuilds the muxer list in a single synced change block. It returns false with Error set
        /// on any failure.
        /// </summary>
        public bool StartStreaming(StreamController controller)
        {
            Error = String.Empty;

            string strMessage = string.Empty;

            _controller = controller;

            AbortRestart = false;
            
            List<StreamConnectionPreset> psStreams;   
            psStreams = controller.GetSelectedItems(eItemType.StreamItems);

            List<StreamConnectionPreset> psRecords;
            psRecords = controller.GetSelectedItems(eItemType.RecordItems);

            // The empty-selection check runs before the InStart guard, so it returns without
            // touching InStart.
            if ((psStreams.Count == 0) && (psRecords.Count == 0))
            {
                Error = LocalizedString.GetStringResource("NothingToStreamPleaseCheckYourSelectedStreamSettings");
                return false;
            }

            if (InStart)
            {
                return false;
            }

            InStart = true;

            string sPresetNames = String.Empty;

            // Resolves each record preset's output path. The first invalid path sets Error and
            // stops the loop, and the return happens only after the cleanup loop below.
            foreach (StreamConnectionPreset preset in psRecords)
            {
                // Resolve path
                var wszPath = preset.FileName;
                // The controller index is appended to FileName only while the URL is generated,
                // and the original is restored at once. For index 1 and FileName "clip", the path
                // is generated from "clip_1" and the preset keeps "clip".
                preset.FileName = wszPath + "_" + controller.Index;
                string resolvedPath = preset.GenerateBroadcastUrl();
                preset.FileName = wszPath;

                // "#ERROR#" is the value GenerateBroadcastUrl gives for a path that cannot be
                // resolved, and it leaves ResolvedRecordPath empty.
                if (resolvedPath == "#ERROR#")
                {
                    preset.ResolvedRecordPath = String.Empty;
                    Error = LocalizedString.GetStringResource("RecordFilenameIsInvalid");
                    break;
                }

                if (resolvedPath.StartsWith("file://"))
                {
                    resolvedPath = resolvedPath.Replace("file://", "");
                }

                // With more than one record preset, an empty file is created at each resolved
                // path, and the loop below deletes these files again before the muxers are
                // configured. Errors from creating the file are ignored.
                if (psRecords.Count > 1)
                {
                    try
                    {
                        //touch file
                        System.IO.File.Create(resolvedPath).Close();
                    }
                    catch { }
                }

                Utilities.FrameworkDebugOutput(String.Format("record file: {0}", resolvedPath), "STREAM" + controller.Index);
                preset.ResolvedRecordPath = resolvedPath;

                // Builds the preset list for the start notification. A record name gets ", " after
                // it when more records or any streams follow the first, otherwise " ". One record
                // "A" and one stream "B" give "A, B ".
                sPresetNames += preset.Name;
                if (psRecords.Count > 1 || psStreams.Count > 0)
                {
                    sPresetNames += ", ";
                }
                else
                {
                    sPresetNames += " ";
                }
            }

            if (psRecords.Count > 1) // selecting multiple record devices that trigger removable file dialog messes up the file name resolution, so pre-create the files if needed
            { 
                foreach (StreamConnectionPreset preset in psRecords)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(preset.ResolvedRecordPath) && System.IO.File.Exists(preset.ResolvedRecordPath))
                        {
                            System.IO.File.Delete(preset.ResolvedRecordPath);
                        }
                    }
                    catch { }
                }
            }

            // Reached only after the cleanup loop, so the pre-created files are gone even when a
            // record path was invalid.
            if (!String.IsNullOrEmpty(Error))
            {
                InStart = false;
                return false;
            }


            // Stream presets are checked only when some are selected. A record-only start skips
            // URL validation and the HEVC rule.
            if (psStreams.Count > 0)
            {
                if (!controller.StreamArgumentsValid())
                {
                    if (!String.IsNullOrEmpty(controller.Error))
                    {
                        Error = controller.Error;
                    }
                    else
                    {
                        Error = LocalizedString.GetStringResource("MissingOrInvalidBroadcastURLorStreamID");
                    }
                    InStart = false;
                    return false;
                }
                if (controller.SelectedProfile.Profile == H264Profile.HevcMain)
                {
                    foreach (StreamConnectionPreset preset in psStreams)
                    {
                        if (!(preset.Plugin is SRTPlugin))
                        {
                            if (!(preset.Plugin is CustomPlugin) || !preset.GenerateBroadcastUrl().ToLower().StartsWith("srt://"))
                            {
                                Error = LocalizedString.GetStringResource("RTMPDoesNotAllowHEVC");
                                InStart = false;
                                return false;
                            }
                        }
                    }
                }

                // Stream names get ", " only when there is more than one stream, so a single
                // stream ends in " ".
                foreach (StreamConnectionPreset preset in psStreams)
                {
                    sPresetNames += preset.Name;
                    if (psStreams.Count > 1)
                    {
                        sPresetNames += ", ";
                    }
                    else
                    {
                        sPresetNames += " ";
                    }
                }
            }

            // The requested frame size is clamped to the switcher session size, and the user is
            // told when clamping changed it.
            int xres = controller.SelectedProfile.Framesize.FrameWidth;
            int yres = controller.SelectedProfile.Framesize.FrameHeight;

            if (xres > SwitcherProperties.XRes)
            {
                xres = SwitcherProperties.XRes;
            }

            if (yres > SwitcherProperties.YRes)
            {
                yres = SwitcherProperties.YRes;
            }

            if (xres != controller.SelectedProfile.Framesize.FrameWidth || yres != controller.SelectedProfile.Framesize.FrameHeight)
            {
                strMessage = LocalizedString.GetStringResource("StreamingResolutionHasBeenLimitedToSession");
                NotificationSystem.Instance.AddMessage(strMessage, PriorityLevel.Medium);
            }

            // xres and yres must be multiple of 8
            xres = ((xres + 7) & ~((int)7));
            // Rounds each side up to a multiple of 8 by adding 7 and clearing the low three bits.
            // For example, 1078 becomes 1080, 1080 stays 1080, and 1366 becomes 1368. The rounding
            // happens after clamping, so the result can be above the session size.
            yres = ((yres + 7) & ~((int)7));

            if (xres != controller.SelectedProfile.Framesize.FrameWidth || yres != controller.SelectedProfile.Framesize.FrameHeight)
            {
                Utilities.FrameworkDebugOutput(String.Format("adjusted resolution: xres={0} yres={1}", xres, yres), "STREAM" + controller.Index);
            }

            // Uses the profile framerate unless the switcher properties are set and report a lower
            // rate. For example, a 60/1 profile on a 30 fps session takes the switcher's numerator
            // and denominator.
            framerateNumerator = _controller.SelectedProfile.Framerate.Numerator;
            framerateDenominator = _controller.SelectedProfile.Framerate.Denominator;

            // A full start clears both the frame count and the offset, so the timecode restarts
            // from zero.
            _controller.Timecode.FrameCount = 0;
            _controller.Timecode.FrameCountOffset = 0;

            if (SwitcherProperties.PropertiesSet)
            {
                if ((double)framerateNumerator / (double)framerateDenominator > SwitcherProperties.Framerate)
                {
                    framerateNumerator = SwitcherProperties.FramerateNumerator;
                    framerateDenominator = SwitcherProperties.FramerateDenominator;
                }
            }

            _controller.Timecode.FramerateN = framerateNumerator;
            _controller.Timecode.FramerateD = framerateDenominator;

            // Tells the UI about stream id, zero frame count and the chosen framerate before any
            // muxer runs.
            using (var message = new FrameWork.Communication3.CLR.Xml(new XElement("stream",
                new XAttribute("id", _controller.Index),
                new XAttribute("no_frames", _controller.Timecode.FrameCount),
                new XAttribute("frame_rate_n", framerateNumerator),
                new XAttribute("frame_rate_d", framerateDenominator)).ToString()))
            {
                message.Send("UI|streaming:response");
            }

            if (psRecords.Count + psStreams.Count > 1)
            {
                strMessage = LocalizedString.GetStringResource("StartingStreamsWithPresets") + " \"" + sPresetNames + "\"";
            }
            else
            {
                strMessage = LocalizedString.GetStringResource("StartingStreamWithPreset") + " \"" + sPresetNames + "\"";
            }
            NotificationSystem.Instance.AddMessage(strMessage, PriorityLevel.Low);

            // The codec settings and the muxer rebuild are made inside one change block. The
            // do/while repeats the whole body until ChangedAndSync returns true, and an exception
            // from any attempt fails the start.
            using (var block = new Framework.UI.Video.RootViewModel.ChangeBlock(_switcherRecord))
            {
                try
                {
                    do
                    {
                        // Adds default outputs until this controller's index exists. For example,
                        // index 2 with one output adds two outputs, and each new output gets video
                        // and audio index 0.
                        while (_switcherRecord.Outputs.Count <= controller.Index)
                        {
                            RecordOutput output = _switcherRecord.AddDefaultItemToList("Outputs") as RecordOutput;

                            if (output != null)
                            {
                                output.VideoOutputIndex = 0;
                                output.AudioOutputIndex = 0;
                            }
                        }

                        RecordOutput record_input = _switcherRecord.Outputs[controller.Index];

                        // When the is_mds setting is "true" (compared without regard to case), AGC
                        // follows the controller and the level is set to the dB value of a 1.0
                        // ratio, which is 0 dB.
                        if (String.Compare(FrameWork.Versions.CLR.Access.Setting(@"/features/is_mds"), "true", true) == 0)
                        {
                            record_input.AudioSettings.AGC = controller.IsAGCEnabled;
                            record_input.AudioSettings.LevelDB = (float)AudioUtilities.RatioToDB(1.0);
                        }

                        // The profile's audio bitrate is multiplied by 1000 before it is stored.
                        record_input.AudioCodecSettings.NumChannels = controller.SelectedProfile.AudioChannels;
                        record_input.AudioCodecSettings.Bitrate = controller.SelectedProfile.AudioBitrate * 1000;
                        record_input.AudioCodecSettings.SampleRate = controller.SelectedProfile.SampleRate;

                        string profileString = "unknown";
                        // Profiles not listed leave CodecProfile as it was and log "unknown".
                        switch (controller.SelectedProfile.Profile)
                        {
                            case H264Profile.Baseline:
                                {
                                    profileString = "Baseline";
                                    record_input.VideoCodecSettings.CodecProfile = e_codec_profile.eCP_Baseline;
                                }
                                break;
                            case H264Profile.Main:
                                {
                                    profileString = "Main";
                                    record_input.VideoCodecSettings.CodecProfile = e_codec_profile.eCP_Main;
                                }
                                break;
                            case H264Profile.High:
                                {
                                    profileString = "High";
                                    record_input.VideoCodecSettings.CodecProfile = e_codec_profile.eCP_High;
                                }
                                break;
                            case H264Profile.HevcMain:
                                {
                                    profileString = "HevcMain";
                                    record_input.VideoCodecSettings.CodecProfile = e_codec_profile.eCP_Hevcmain;
                                }
                                break;
                        }

                        // The keyframe interval defaults to the session value and is replaced by
                        // the value of the stream presets when they agree. For example, rates 2,2
                        // give 2. Rates 2,2,4 are a conflict: the session value is used, and every
                        // preset whose rate differs from it gets a notification.
                        int keyframerate = controller.SelectedProfile.KeyInterval;
                        if (psStreams.Count > 1)
                        {
                            bool bHaveConflict = false;
                            int item_rate = -1;
                            // item_rate starts at -1, so the first preset only seeds it. A rate
                            // that is zero or negative also means the next preset is not compared.
                            psStreams.ForEach(Item =>
                            {
                                if (item_rate > 0)
                                {
                                    if (item_rate != Item.KeyframeRate)
                                    {
                                        bHaveConflict = true;
                                    }
                                }
                                item_rate = Item.KeyframeRate;
                            });
                            if (bHaveConflict)
                            {
                                psStreams.ForEach(Item =>
                                {
                                    if (Item.KeyframeRate != controller.SelectedProfile.KeyInterval)
                                    {
                                        strMessage = LocalizedString.GetStringResource("KeyframeConflictMessage");
                                        strMessage = string.Format(strMessage, Item.Name);
                                        NotificationSystem.Instance.AddMessage(strMessage, PriorityLevel.Medium);
                                    }
                                });
                                keyframerate = controller.SelectedProfile.KeyInterval; //use session value
                            }
                            else
                            {
                                keyframerate = psStreams[0].KeyframeRate;
                            }
                        }
                        else if (psStreams.Count > 0)
                        {
                            keyframerate = psStreams[0].KeyframeRate;
                        }

                        {
                            record_input.VideoCodecSettings.KeyframeRate = keyframerate;
                            record_input.VideoCodecSettings.Framerate.N = framerateNumerator;
                            record_input.VideoCodecSettings.Framerate.D = framerateDenominator;
                            record_input.VideoCodecSettings.XRes = xres;
                            record_input.VideoCodecSettings.YRes = yres;
                            // Only frame sizes up to 720x576 get the switcher's aspect ratio.
                            // Larger frames are given 0.
                            if (xres <= 720 && yres <= 576)
                            {
                                record_input.VideoCodecSettings.AspectRatio = (float)SwitcherProperties.AspectRatioDouble;
                            }
                            else
                            {
                                record_input.VideoCodecSettings.AspectRatio = 0;
                            }
                            // The average bitrate is the profile value times 1000, and the peak is
                            // twice that. A profile value of 4000 gives 4,000,000 average and
                            // 8,000,000 maximum.
                            record_input.VideoCodecSettings.AverageBitrate = controller.SelectedProfile.VideoBitrate * 1000;
                            record_input.VideoCodecSettings.MaxBitrate = controller.SelectedProfile.VideoBitrate * 1000 * 2;

                            Utilities.FrameworkDebugOutput(String.Format("Start Streaming at {0}x{1}, {2}/{3} fps. VideoBitrate: {4} Profile: {5} Keyframes: {6}",
                                record_input.VideoCodecSettings.XRes,
                                record_input.VideoCodecSettings.YRes,
                                record_input.VideoCodecSettings.Framerate.N,
                                record_input.VideoCodecSettings.Framerate.D,
                                controller.SelectedProfile.VideoBitrate,
                                profileString,
                                record_input.VideoCodecSettings.KeyframeRate
                            ), "STREAM" + _controller.Index);
                        }
                        // Both local lists and the output's Muxers are cleared at the top of each
                        // attempt, so a repeated do/while pass rebuilds them instead of adding
                        // duplicates.
                        _RecordMuxers.Clear();
                        _StreamMuxers.Clear();

                        record_input.Clear("Muxers");

                        // One muxer is added for each stream preset, with its Filename set to the
                        // generated command line. That Filename is the key the stop methods and
                        // error handler later match on.
                        psStreams.ForEach((Item) =>
                        {
                            var commandLine = controller.GenerateStreamCommandLine(Item);

                            Utilities.FrameworkDebugOutput("commandline: " + commandLine, "STREAM" + controller.Index);
                            Muxer muxer = record_input.AddDefaultItemToList("Muxers") as Muxer;

                            if (muxer != null)
                            {
                                _StreamMuxers.Add(new Tuple<Muxer, StreamConnectionPreset>(muxer, Item));
                                muxer.Status.PropertyChanged += H264_Status_PropertyChanged;

                                if (commandLine.ToLower().StartsWith("srt://"))
                                {
                                    muxer.MuxerSettings.Format = FrameWork.Data.HardwareCodecs.muxer.Types.settings.Types.e_container_format.eCF_SRT;
                                }
                                else
                                {
                                    muxer.MuxerSettings.Format = FrameWork.Data.HardwareCodecs.muxer.Types.settings.Types.e_container_format.eCF_FLV; //this is a live streaming app!
                                }

                                muxer.Filename = commandLine;
                            }
                        });

                        // Record presets get MP4 muxers whose Filename is the path resolved above,
                        // and they report through the file status handler.
                        psRecords.ForEach((Item) =>
                        {
                            string resolvedFileName = Item.ResolvedRecordPath;

                            Muxer muxer = record_input.AddDefaultItemToList("Muxers") as Muxer;

                            if (muxer != null)
                            {
                                _RecordMuxers.Add(new Tuple<Muxer, StreamConnectionPreset>(muxer, Item));
                                muxer.Status.PropertyChanged += H264_File_Status_PropertyChanged;

                                muxer.MuxerSettings.Format = FrameWork.Data.HardwareCodecs.muxer.Types.settings.Types.e_container_format.eCF_MP4; // QuickTime Compatibility

                                muxer.Filename = resolvedFileName;
                            }
                        });
                    } while (!_switcherRecord.ChangedAndSync(block));
                }
                catch (Exception ex)
                {
                    // The change block is disposed as the return leaves the using statement, and
                    // the muxer lists may hold whatever the failed attempt had added.
                    Utilities.FrameworkDebugOutput("StartStream: " + ex.Message, "STREAM" + controller.Index);
                    Error = ex.Message;
                    InStart = false;
                    return false;
                }
            }

            // NumStreams counts the selected presets, not the muxers actually created.
            controller.NumStreams = psRecords.Count + psStreams.Count;
            controller.IsStreaming = true;

            InStart = false;

            return true;
        }

        /// <summary>
        /// Stops every muxer on this controller's output. Inside stopLockObject it detaches and
        /// marks each stream muxer, then each record muxer, as uninstalled in separate synced
        /// blocks, then clears the lists and the output's Muxers. After that it resets the
        /// controller and calls PostStopAPIExec for the selected non-file presets.
        /// </summary>
        public void StopStreaming(StreamController controller)
        {
            Utilities.FrameworkDebugOutput("StopStreaming (all)", "STREAM" + controller.Index);

            IsEncoding = false;

            HashSet<string> newlyRecordedFiles = new HashSet<string>();
            string message = LocalizedString.GetStringResource("StoppingAllStreams");
            NotificationSystem.Instance.AddMessage(message, PriorityLevel.Low);

            // Indexing the output before the lock throws if StartStreaming never created an output
            // for this index.
            RecordOutput output = _switcherRecord.Outputs[controller.Index];

            // The first block only logs the three muxer counts. Its exceptions are caught and
            // logged so the stop goes on.
            lock (stopLockObject)
            {
                try
                {
                    using (var block = new Framework.UI.Video.RootViewModel.ChangeBlock(_switcherRecord))
                    {
                        do
                        {
                            Utilities.FrameworkDebugOutput("StopStreaming: stream muxer count " + _StreamMuxers.Count, "STREAM" + controller.Index);
                            Utilities.FrameworkDebugOutput("StopStreaming: record muxer count " + _RecordMuxers.Count, "STREAM" + controller.Index);
                            Utilities.FrameworkDebugOutput("StopStreaming: output muxer count " + output.Muxers.Count, "STREAM" + controller.Index);
                        } while (!_switcherRecord.ChangedAndSync(block));
                    }
                }
                catch (Exception ex)
                {
                    Utilities.FrameworkDebugOutput("StopStream: error getting muxer count. " + ex.Message, "STREAM" + controller.Index);
                }

                using (var block = new Framework.UI.Video.RootViewModel.ChangeBlock(_switcherRecord))
                {
                    do
                    {
                        // Each muxer's Filename is emptied, its handler removed and its state set
                        // to uninstalled before the list is cleared. An exception for one item is
                        // logged and does not stop the rest.
                        _StreamMuxers.ForEach((Item) =>
                        {
                            try
                            {
                                Item.Item1.Filename = String.Empty;
                                Item.Item1.Status.PropertyChanged -= H264_Status_PropertyChanged;

                                Item.Item1.Status.State = FrameWork.Data.HardwareCodecs.switcher.Types.record.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.eCS_Uninstalled;
                            }
                            catch (Exception ex)
                            {
                                Utilities.FrameworkDebugOutput("StopStream: error closing stream muxer item. " + ex.Message, "STREAM" + controller.Index);
                            }
                        });
                    } while (!_switcherRecord.ChangedAndSync(block));
                }

                using (var block = new Framework.UI.Video.RootViewModel.ChangeBlock(_switcherRecord)) {
                    do {
                        // The record muxer filenames are collected before they are emptied.
                        _RecordMuxers.ForEach((Item) =>
                        {
                            try
                            {
                                if (Item != null)
                                {
                                    string newFile = Item.Item1.Filename;
                                    newlyRecordedFiles.Add(newFile);
                                    Item.Item1.Filename = String.Empty;
                                    Item.Item1.Status.PropertyChanged -= H264_File_Status_PropertyChanged;
                                    Item.Item1.Status.State = FrameWork.Data.HardwareCodecs.switcher.Types.record.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.eCS_Uninstalled;
                                }
                            }
                            catch (Exception ex)
                            {
                                Utilities.FrameworkDebugOutput("StopStream: error closing file muxer item. " + ex.Message, "STREAM" + controller.Index);
                            }
                        });
                    } while (!_switcherRecord.ChangedAndSync(block));
                }

                try
                {
                    using (var block = new Framework.UI.Video.RootViewModel.ChangeBlock(_switcherRecord))
                    {
                        do
                        {
                            Utilities.FrameworkDebugOutput("StopStreaming: stream muxer count " + _StreamMuxers.Count, "STREAM" + controller.Index);
                            Utilities.FrameworkDebugOutput("StopStreaming: record muxer count " + _RecordMuxers.Count, "STREAM" + controller.Index);
                            Utilities.FrameworkDebugOutput("StopStreaming: output muxer count " + output.Muxers.Count, "STREAM" + controller.Index);

                            Utilities.FrameworkDebugOutput("StopStreaming: delete muxer lists.", "STREAM" + controller.Index);
                            _RecordMuxers.Clear();
                            _StreamMuxers.Clear();

                            // Clearing Muxers removes every muxer from the shared output for this
                            // index, including any this instance never tracked.
                            output.Clear("Muxers");

                            Utilities.FrameworkDebugOutput("StopStreaming: stream muxer count " + _StreamMuxers.Count, "STREAM" + controller.Index);
                            Utilities.FrameworkDebugOutput("StopStreaming: record muxer count " + _RecordMuxers.Count, "STREAM" + controller.Index);
                            Utilities.FrameworkDebugOutput("StopStreaming: output muxer count " + output.Muxers.Count, "STREAM" + controller.Index);
                        } while (!_switcherRecord.ChangedAndSync(block));
                    }
                }
                catch (Exception ex)
                {
                    Utilities.FrameworkDebugOutput("StopStream: error getting muxer count. " + ex.Message, "STREAM" + controller.Index);
                }
            }

            // The controller is reset without regard to whether the teardown above succeeded.
            controller.NumStreams = 0;
            controller.IsStreaming = false;

            List<StreamConnectionPreset> streams = null;

            // The post-stop call uses the selection list for the controller index: 0 for main, 1
            // for aux, 2 for aux2. Any other index leaves streams null, and the call is skipped.
            if (controller.Index == 0)
            {
                streams = controller.GetSelectedMainItems(eItemType.StreamItems);
            }
            if (controller.Index == 1)
            {
                streams = controller.GetSelectedAuxItems(eItemType.StreamItems);
            }
            if (controller.Index == 2)
            {
                streams = controller.GetSelectedAux2Items(eItemType.StreamItems);
            }

            if (streams != null)
            {
                foreach (StreamConnectionPreset preset in streams)
                {
                    // Record presets and presets without a plugin are skipped. The argument is
                    // true when an earlier step left Error set.
                    if (preset.Plugin != null && !(preset.Plugin is RecordFile))
                    {
                        Utilities.FrameworkDebugOutput("Call PostStopAPIExec for " + preset.Name, "STREAM" + controller.Index);
                        preset.PostStopAPIExec(!String.IsNullOrEmpty(Error));
                    }
                }
            }

            foreach (string newFile in newlyRecordedFiles)
            {
                if (!String.IsNullOrEmpty(newFile))
                {
                    output = _switcherRecord.Outputs[controller.Index];
                }
            }

        }

        /// <summary>
        /// Adds one preset as a muxer. If the controller is not yet streaming, it also configures
        /// the encoder. With restart set, it keeps the frame count running from the stopped
        /// session. It returns false with Error set on validation or model failures, and on success
        /// it increments NumStreams.
        /// </summary>
        public bool StartSingleStream(StreamConnectionPreset preset, StreamController controller, bool restart = false)
        {
            Error = String.Empty;

            string message = String.Empty;

            _controller = controller;

            AbortRestart = false;

            // The null and InStart checks return before InStart is set, so they do not clear it.
            if (preset == null)
            {
                return false; 
            }

            if (preset.Plugin == null)
            {
                return false;
            }

            if (InStart)
            {
                return false;
            }

            InStart = true;
            
            // Non-file presets are checked by URL, and RecordFile presets by resolved path.
            if (!(preset.Plugin is RecordFile))
            {
                string commandLine = preset.GenerateBroadcastUrl();

                // A preset error message is kept in Error, but the start goes on unless the URL
                // checks below fail.
                if (!String.IsNullOrEmpty(preset.ErrorMessage))
                {
                    Error = preset.ErrorMessage;
                }


                if (String.IsNullOrEmpty(commandLine)
                    || commandLine.StartsWith("http")
                    || ((!commandLine.Contains(@"rtmp://") && !commandLine.Contains(@"rtmps://") && !commandLine.Contains(@"srt://")) ||
                        (!commandLine.Contains(@"localhost") && !commandLine.Contains(@"srt://") && String.IsNullOrEmpty(preset.StreamID))))
                {
                    if (!String.IsNullOrEmpty(controller.Error))
                    {
                        Error = controller.Error;
                    }
                    else
                    {
                        Error = LocalizedString.GetStringResource("MissingOrInvalidBroadcastURLorStreamID");
                    }
                    InStart = false;
                    return false;
                }
                if (controller.SelectedProfile.Profile == H264Profile.HevcMain)
                {
                    if (preset.Plugin is CustomPlugin && preset.GenerateBroadcastUrl().ToLower().StartsWith("rtmp://"))
                    {
                        Error = LocalizedString.GetStringResource("RTMPDoesNotAllowHEVC");
                        InStart = false;
                        return false;
                    }
                    else if ((!(preset.Plugin is CustomPlugin) && !(preset.Plugin is SRTPlugin)))
                    {
                        Error = LocalizedString.GetStringResource("RTMPDoesNotAllowHEVC");
                        InStart = false;
                        return false;
                    }
                }
            }
            else
            {
                // Resolve path
                string resolvedPath = preset.GenerateBroadcastUrl();

                // The path is used as GenerateBroadcastUrl returns it, without the
                // controller-index suffix that StartStreaming appends.
                if (resolvedPath == "#ERROR#")
                {
                    preset.ResolvedRecordPath = String.Empty;
                    Error = LocalizedString.GetStringResource("RecordFilenameIsInvalid");
                    InStart = false;
                    return false;
                }

                if (resolvedPath.StartsWith("file://"))
                {
                    resolvedPath = resolvedPath.Replace("file://", "");
                }

                Utilities.FrameworkDebugOutput(String.Format("record file: {0}", resolvedPath), "STREAM" + controller.Index);
                preset.ResolvedRecordPath = resolvedPath;
            }

            int xres = controller.SelectedProfile.Framesize.FrameWidth;
            int yres = controller.SelectedProfile.Framesize.FrameHeight;

            // Size and framerate are worked out only for the first preset on the controller. When
            // it is already streaming, the encoder keeps its settings and the framerate fields
            // keep their earlier values.
            if (!controller.IsStreaming)
            {
                if (xres > SwitcherProperties.XRes)
                {
                    xres = SwitcherProperties.XRes;
                }

                if (yres > SwitcherProperties.YRes)
                {
                    yres = SwitcherProperties.YRes;
                }

                if (xres != controller.SelectedProfile.Framesize.FrameWidth || yres != controller.SelectedProfile.Framesize.FrameHeight)
                {
                    message = LocalizedString.GetStringResource("StreamingResolutionHasBeenLimitedToSession");
                    NotificationSystem.Instance.AddMessage(message, PriorityLevel.Medium); 
                }

                // xres and yres must be multiple of 8
                xres = ((xres + 7) & ~((int)7));
                yres = ((yres + 7) & ~((int)7));

                if (xres != controller.SelectedProfile.Framesize.FrameWidth || yres != controller.SelectedProfile.Framesize.FrameHeight)
                {
                    Utilities.FrameworkDebugOutput(String.Format("adjusted resolution: xres={0} yres={1}", xres, yres), "STREAM" + controller.Index);
                }


                framerateNumerator = _controller.SelectedProfile.Framerate.Numerator;
                framerateDenominator = _controller.SelectedProfile.Framerate.Denominator;

                if (SwitcherProperties.PropertiesSet)
                {
                    if ((double)framerateNumerator / (double)framerateDenominator > SwitcherProperties.Framerate)
                    {
                        framerateNumerator = SwitcherProperties.FramerateNumerator;
                        framerateDenominator = SwitcherProperties.FramerateDenominator;
                    }
                }
            }

            // On restart, the frames counted so far become the offset and the count starts again
            // from 0. For example, a stop at 9000 frames gives offset 9000, and a new muxer
            // reporting 30 frames moves the timecode to 9030.
            if (!restart)
            {
                _controller.Timecode.FrameCount = 0;
                _controller.Timecode.FrameCountOffset = 0;
            }
            else
            {
                _controller.Timecode.FrameCountOffset = _controller.Timecode.FrameCount;
                _controller.Timecode.FrameCount = 0;
            }

            _controller.Timecode.FramerateN = framerateNumerator;
            _controller.Timecode.FramerateD = framerateDenominator;

            // Sends the count just set, which is 0 in both cases, with the current framerate
            // fields.
            using (var msg = new FrameWork.Communication3.CLR.Xml(new XElement("stream",
                new XAttribute("id", _controller.Index),
                new XAttribute("no_frames", _controller.Timecode.FrameCount),
                new XAttribute("frame_rate_n", framerateNumerator),
                new XAttribute("frame_rate_d", framerateDenominator)).ToString()))
            {
                msg.Send("UI|streaming:response");
            }

            message = LocalizedString.GetStringResource("StartingStreamWithPreset") + " \"" + preset.Name + "\"";
            NotificationSystem.Instance.AddMessage(message, PriorityLevel.Low);

            // Unlike StartStreaming, the try is inside the do/while, and nothing is cleared at the
            // top of a pass.
            using (var block = new Framework.UI.Video.RootViewModel.ChangeBlock(_switcherRecord))
            {
                do
                {
                    try
                    {
                        // Creates missing outputs up to this controller's index, each with video
                        // and audio index 0.
                        while (_switcherRecord.Outputs.Count <= controller.Index)
                        {
                            RecordOutput output = _switcherRecord.AddDefaultItemToList("Outputs") as RecordOutput;

                            if (output != null)
                            {
                                output.VideoOutputIndex = 0;
                                output.AudioOutputIndex = 0;
                            }
                        }

                        RecordOutput record_input = _switcherRecord.Outputs[controller.Index];

                        // The audio and video codec settings are written only when the controller
                        // is not streaming, so a preset that joins a running output inherits its
                        // encoder configuration.
                        if (!_controller.IsStreaming)
                        {
                            record_input.AudioCodecSettings.NumChannels = controller.SelectedProfile.AudioChannels;
                            record_input.AudioCodecSettings.Bitrate = controller.SelectedProfile.AudioBitrate * 1000;
                            record_input.AudioCodecSettings.SampleRate = controller.SelectedProfile.SampleRate;

                            string profileString = "unknown";
                            switch (controller.SelectedProfile.Profile)
                            {
                                case H264Profile.Baseline:
                                {
                                    profileString = "Baseline";
                                    record_input.VideoCodecSettings.CodecProfile = e_codec_profile.eCP_Baseline;
                                }
                                break;
                                case H264Profile.Main:
                                {
                                    profileString = "Main";
                                    record_input.VideoCodecSettings.CodecProfile = e_codec_profile.eCP_Main;
                                }
                                break;
                                case H264Profile.High:
                                {
                                    profileString = "High";
                                    record_input.VideoCodecSettings.CodecProfile = e_codec_profile.eCP_High;
                                }
                                break;
                                case H264Profile.HevcMain:
                                {
                                    profileString = "HevcMain";
                                    record_input.VideoCodecSettings.CodecProfile = e_codec_profile.eCP_Hevcmain;
                                }
                                break;
                            }

                            // KeyframeRate is not set here, so the encoder keeps its current or
                            // default interval.
                            record_input.VideoCodecSettings.Framerate.N = framerateNumerator;
                            record_input.VideoCodecSettings.Framerate.D = framerateDenominator;
                            record_input.VideoCodecSettings.XRes = xres;
                            record_input.VideoCodecSettings.YRes = yres;
                            // Frames up to 720x576 take the switcher aspect ratio, and larger
                            // frames get 0.
                            if (xres <= 720 && yres <= 576)
                            {
                                record_input.VideoCodecSettings.AspectRatio = (float)SwitcherProperties.AspectRatioDouble;
                            }
                            else
                            {
                                record_input.VideoCodecSettings.AspectRatio = 0;
                            }
                            record_input.VideoCodecSettings.AverageBitrate = controller.SelectedProfile.VideoBitrate * 1000;
                            record_input.VideoCodecSettings.MaxBitrate = controller.SelectedProfile.VideoBitrate * 1000 * 2;

                            Utilities.FrameworkDebugOutput(String.Format("Start Streaming at {0}x{1}, {2}/{3} fps. VideoBitrate: {4} Profile: {5}",
                                record_input.VideoCodecSettings.XRes,
                                record_input.VideoCodecSettings.YRes,
                                record_input.VideoCodecSettings.Framerate.N,
                                record_input.VideoCodecSettings.Framerate.D,
                                controller.SelectedProfile.VideoBitrate,
                                profileString,
                                record_input.VideoCodecSettings.KeyframeRate
                            ), "STREAM" + _controller.Index);
                        }

                        {
                            if (!(preset.Plugin is RecordFile))
                            {
                                // The encoder's current keyframe rate is only compared with the
                                // preset's, and the user is told of a mismatch. The muxer still
                                // joins. A restart skips the message.
                                if (!restart && record_input.VideoCodecSettings.KeyframeRate != preset.KeyframeRate)
                                {
                                    message = LocalizedString.GetStringResource("KeyframeMismatchMessage");
                                    message = String.Format(message, preset.Name, record_input.VideoCodecSettings.KeyframeRate);
                                    NotificationSystem.Instance.AddMessage(message, PriorityLevel.Medium);
                                }

                                // The generated command line is stored as the muxer Filename.
                                // StopSingleStream and the error handler regenerate it and
                                // compare, so it must come out the same for the same preset.
                                string commandLine = controller.GenerateStreamCommandLine(preset);
                                Utilities.FrameworkDebugOutput("commandline: " + commandLine, "STREAM" + controller.Index);

                                Muxer muxer = record_input.AddDefaultItemToList("Muxers") as Muxer;

                                if (muxer != null)
                                {
                                    _StreamMuxers.Add(new Tuple<Muxer, StreamConnectionPreset>(muxer, preset));
                                    muxer.Status.PropertyChanged += H264_Status_PropertyChanged;

                                    if (commandLine.ToLower().StartsWith("srt://"))
                                    {
                                        muxer.MuxerSettings.Format = FrameWork.Data.HardwareCodecs.muxer.Types.settings.Types.e_container_format.eCF_SRT;
                                    }
                                    else
                                    {
                                        muxer.MuxerSettings.Format = FrameWork.Data.HardwareCodecs.muxer.Types.settings.Types.e_container_format.eCF_FLV; //this is a live streaming app!
                                    }
                                    muxer.Filename = commandLine;
                                }
                            }
                            else
                            {
                                // Uses the ResolvedRecordPath set during validation above.
                                string resolvedFileName = preset.ResolvedRecordPath;

                                Muxer muxer = record_input.AddDefaultItemToList("Muxers") as Muxer;

                                if (muxer != null)
                                {
                                    _RecordMuxers.Add(new Tuple<Muxer, StreamConnectionPreset>(muxer, preset));
                                    muxer.Status.PropertyChanged += H264_File_Status_PropertyChanged;

                                    muxer.MuxerSettings.Format = FrameWork.Data.HardwareCodecs.muxer.Types.settings.Types.e_container_format.eCF_MP4; // QuickTime Compatibility

                                    muxer.Filename = resolvedFileName;
                                }
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        Utilities.FrameworkDebugOutput("StartSingleStream: " + ex.Message, "STREAM" + controller.Index);
                        Error = ex.Message;
                        InStart = false;
                        return false;
                    }
                } while (!_switcherRecord.ChangedAndSync(block));
            }

            // The count goes up even if AddDefaultItemToList did not return a muxer.
            controller.NumStreams++;
            controller.IsStreaming = true;

            InStart = false;

            return true;
        }

        /// <summary>
        /// Stops one preset's muxer and, when allowed, restarts it. Under stopLockObject it finds
        /// the muxer by URL among the stream muxers, or else by path among the record muxers, marks
        /// it uninstalled and removes it. It then adjusts the timecode for the remaining muxers and
        /// decides whether to wait and call StartSingleStream again. It returns true only when that
        /// restart succeeds.
        /// </summary>
        public bool StopSingleStream(StreamConnectionPreset preset, StreamController controller, bool restart = true)
        {       
            Utilities.FrameworkDebugOutput("StopStreaming - restart = " + restart.ToString(), "STREAM" + controller.Index);

            IsEncoding = false;

            HashSet<string> newlyRecordedFiles = new HashSet<string>();
            string message = LocalizedString.GetStringResource("StoppingStream") + " \"" + preset.Name + "\"";
            NotificationSystem.Instance.AddMessage(message, PriorityLevel.Low);

            // Indexing the output throws if no output exists yet for this controller index.
            RecordOutput output = _switcherRecord.Outputs[controller.Index];
            // The frame count of the stopped muxer, later compared with the remaining muxers to
            // keep the timecode from going backwards.
            long fileMuxerFrames = 0;

            lock (stopLockObject)
            {
                try
                {
                    using (var block = new Framework.UI.Video.RootViewModel.ChangeBlock(_switcherRecord))
                    {
                        do
                        {
                            {
                                Utilities.FrameworkDebugOutput("StopStream: stream muxer count " + _StreamMuxers.Count, "STREAM" + controller.Index);
                            }

                            {
                                Utilities.FrameworkDebugOutput("StopStream: record muxer count " + _RecordMuxers.Count, "STREAM" + controller.Index);
                            }

                            {
                                Utilities.FrameworkDebugOutput("StopStream: output muxer count " + output.Muxers.Count, "STREAM" + controller.Index);
                            }

                        } while (!_switcherRecord.ChangedAndSync(block));
                    }
                }
                catch (Exception ex)
                {
                    Utilities.FrameworkDebugOutput("StopStream: error getting muxer count. " + ex.Message, "STREAM" + controller.Index);
                }

                // The command line is regenerated for matching, so a preset whose URL would now
                // come out differently is not found among the stream muxers.
                string commandLine = controller.GenerateStreamCommandLine(preset);
                int itemIndex = -1;

                try
                {
                    using (var block = new Framework.UI.Video.RootViewModel.ChangeBlock(_switcherRecord))
                    {
                        do
                        {
                            // Takes the first stream muxer whose Filename matches, detaches its
                            // handler and marks it uninstalled. It reads that muxer's NumFrames
                            // after changing the state.
                            foreach (Tuple<Muxer, StreamConnectionPreset> item in _StreamMuxers)
                            {
                                if (item != null && item.Item1.Filename == commandLine)
                                {
                                    item.Item1.Filename = String.Empty;
                                    item.Item1.Status.PropertyChanged -= H264_Status_PropertyChanged;

                                    item.Item1.Status.State = FrameWork.Data.HardwareCodecs.switcher.Types.record.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.eCS_Uninstalled;

                                    fileMuxerFrames = item.Item1.Status.NumFrames;

                                    itemIndex = _StreamMuxers.IndexOf(item);

                                    break;
                                }
                            }

                            // Removing the tuple from _PendingMuxers lets a later error on the
                            // same tuple be handled again.
                            if (itemIndex >= 0 && _PendingMuxers.Count > 0)
                            {
                                _PendingMuxers.Remove(_StreamMuxers[itemIndex]);
                            }

                        } while (!_switcherRecord.ChangedAndSync(block));
                    }
                }
                catch (Exception ex)
                {
                    Utilities.FrameworkDebugOutput("StopStream: error finding stream preset. " + ex.Message, "STREAM" + controller.Index);
                }

                Utilities.FrameworkDebugOutput("StopStream: itemIndex (stream) " + itemIndex, "STREAM" + controller.Index);

                try
                {
                    if (itemIndex >= 0)
                    {
                        using (var block = new Framework.UI.Video.RootViewModel.ChangeBlock(_switcherRecord))
                        {
                            do
                            {
                                // Removes the first output muxer in the Uninstalled or Terminated
                                // state. This is found by state, not by filename, so it can be a
                                // different muxer from the one just matched.
                                int index = 0;
                                //Index search
                                //Race condition occur sometimes, be carefull
                                for (index = 0; index < output.Muxers.Count; index++)
                                {
                                    if (output.Muxers[index].Status.State == FrameWork.Data.HardwareCodecs.switcher.Types.record.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.eCS_Uninstalled
                                        || output.Muxers[index].Status.State == FrameWork.Data.HardwareCodecs.switcher.Types.record.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.eCS_Terminated)
                                    {
                                        output.RemoveFromList(index, "Muxers");
                                        break;
                                    }
                                }

                                Utilities.FrameworkDebugOutput("StopStream: delete output muxer " + index, "STREAM" + controller.Index);

                            } while (!_switcherRecord.ChangedAndSync(block));
                        }

                        // The tracked entry is removed by the index found earlier, and only when
                        // that index is still within the list.
                        if (itemIndex <= _StreamMuxers.Count - 1)
                        {
                            Utilities.FrameworkDebugOutput("StopStream: delete stream muxer " + itemIndex, "STREAM" + controller.Index);
                            _StreamMuxers.RemoveAt(itemIndex);
                        }

                        Utilities.FrameworkDebugOutput("StopStream: stream muxer count " + _StreamMuxers.Count, "STREAM" + controller.Index);
                        Utilities.FrameworkDebugOutput("StopStream: record muxer count " + _RecordMuxers.Count, "STREAM" + controller.Index);
                        Utilities.FrameworkDebugOutput("StopStream: output muxer count " + output.Muxers.Count, "STREAM" + controller.Index);
                    }
                }
                catch (Exception ex)
                {
                    Utilities.FrameworkDebugOutput("StopStream: error removing stream muxer. " + ex.Message, "STREAM" + controller.Index);
                }

                // A preset with no matching stream muxer is looked up among record muxers by its
                // resolved path.
                if (itemIndex == -1)
                {
                    try
                    {
                        using (var block = new Framework.UI.Video.RootViewModel.ChangeBlock(_switcherRecord))
                        {
                            do
                            {
                                // itemIndex is reset on each pass of the do/while, so a repeated
                                // pass searches again.
                                commandLine = preset.ResolvedRecordPath;
                                itemIndex = -1;
                                foreach (Tuple<Muxer, StreamConnectionPreset> item in _RecordMuxers)
                                {
                                    if (item != null && item.Item1.Filename == commandLine)
                                    {
                                        string newFile = item.Item1.Filename;
                                        newlyRecordedFiles.Add(newFile);

                                        item.Item1.Filename = String.Empty;
                                        item.Item1.Status.PropertyChanged -= H264_File_Status_PropertyChanged;

                                        item.Item1.Status.State = FrameWork.Data.HardwareCodecs.switcher.Types.record.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.eCS_Uninstalled;

                                        fileMuxerFrames = item.Item1.Status.NumFrames;

                                        itemIndex = _RecordMuxers.IndexOf(item);

                                        break;
                                    }
                                }

                                if (itemIndex >= 0 && _PendingMuxers.Count > 0)
                                {
                                    _PendingMuxers.Remove(_RecordMuxers[itemIndex]);
                                }

                            } while (!_switcherRecord.ChangedAndSync(block));
                        }
                    }
                    catch (Exception ex)
                    {
                        Utilities.FrameworkDebugOutput("StopStream: error finding file preset. " + ex.Message, "STREAM" + controller.Index);
                    }

                    Utilities.FrameworkDebugOutput("StopStream: itemIndex (file) " + itemIndex, "STREAM" + controller.Index);

                    try
                    {
                        if (itemIndex >= 0)
                        {
                            {
                                using (var block = new Framework.UI.Video.RootViewModel.ChangeBlock(_switcherRecord))
                                {
                                    do
                                    {
                                        // The same state-based removal as for stream muxers,
                                        // applied to the output after a record muxer is found.
                                        int index = 0;
                                        //Index search
                                        //Race condition occur sometimes, be carefull
                                        for (index = 0; index < output.Muxers.Count; index++)
                                        {
                                            if (output.Muxers[index].Status.State == FrameWork.Data.HardwareCodecs.switcher.Types.record.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.eCS_Uninstalled
                                                || output.Muxers[index].Status.State == FrameWork.Data.HardwareCodecs.switcher.Types.record.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.eCS_Terminated)
                                            {
                                                output.RemoveFromList(index, "Muxers");
                                                break;
                                            }
                                        }

                                        Utilities.FrameworkDebugOutput("StopStream: delete output muxer " + index, "STREAM" + controller.Index);

                                    } while (!_switcherRecord.ChangedAndSync(block));
                                }

                                if (itemIndex <= _RecordMuxers.Count - 1)
                                {
                                    Utilities.FrameworkDebugOutput("StopStream: delete record muxer " + itemIndex, "STREAM" + controller.Index);
                                    _RecordMuxers.RemoveAt(itemIndex);
                                }

                                Utilities.FrameworkDebugOutput("StopStream: stream muxer count " + _StreamMuxers.Count, "STREAM" + controller.Index);
                                Utilities.FrameworkDebugOutput("StopStream: record muxer count " + _RecordMuxers.Count, "STREAM" + controller.Index);
                                Utilities.FrameworkDebugOutput("StopStream: output muxer count " + output.Muxers.Count, "STREAM" + controller.Index);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Utilities.FrameworkDebugOutput("StopStream: error removing file muxer. " + ex.Message, "STREAM" + controller.Index);
                    }
                }

                // The count is decremented even when no muxer was found. It is clamped at 0, and
                // IsStreaming is cleared when it reaches 0.
                controller.NumStreams--;

                if (controller.NumStreams <= 0)
                {
                    controller.NumStreams = 0;
                    controller.IsStreaming = false;
                }
            } //lock stopLockObject

            // Uses the largest NumFrames among the muxers still on the output. If that is below
            // the stopped muxer's count, the offset is rebased so the timecode does not go back.
            // For example, FrameCount 5000 with the others at 1200 gives offset 3800, and a later
            // report of 1210 gives 5010.
            if (controller.NumStreams > 0) 
            { 
                //more streams are running. create a discontinuity in the timeline because if we don't, the system stutters a few times after the preset is stopped
                //grab the latest file time
                long latestTimeLine = 0;
                foreach (Muxer muxerItem in output.Muxers)
                {
                    if (muxerItem.Status.NumFrames > latestTimeLine)
                    {
                        latestTimeLine = muxerItem.Status.NumFrames;
                    }
                }

                if (latestTimeLine < fileMuxerFrames) //stopping this stream would rewind the frame count. Can't have this!
                {
                    // Sleeps 250 ms before FrameCount is read for the offset.
                    System.Threading.Thread.Sleep(250); //enough time to let the timecode update
                    _controller.Timecode.FrameCountOffset = (_controller.Timecode.FrameCount - latestTimeLine);
                    _controller.Timecode.FrameCount = 0;
                }
            }

            //get this before we change the system
            Utilities.FrameworkDebugOutput("StopStream - restart check time: " + controller.Timecode.CurrentTime, "STREAM" + controller.Index);

            // Running time is read before any restart resets the timecode, and it decides whether
            // a restart is allowed.
            double streaming_seconds = controller.Timecode.CurrentTime;

            if (preset.Plugin != null && !(preset.Plugin is RecordFile))
            {
                Utilities.FrameworkDebugOutput("Call PostStopAPIExec for " + preset.Name, "STREAM" + controller.Index);
                preset.PostStopAPIExec(!String.IsNullOrEmpty(Error));
            }

            foreach (string newFile in newlyRecordedFiles)
            {
                if (!String.IsNullOrEmpty(newFile))
                {
                    output = _switcherRecord.Outputs[controller.Index];
                }
            }

            bool bResult = false;

            int min_time_for_restart = MIN_STREAM_TIME_FOR_RESTART;

            String commandLine2 = _controller.GenerateStreamCommandLine(preset);
            if (commandLine2.ToLower().Contains("srt://") || preset.Plugin is SRTPlugin)
            {
                min_time_for_restart = MIN_SRT_STREAM_TIME_FOR_RESTART;
            }

            // A restart needs the restart flag set, no abort, and a run longer than the minimum.
            // Otherwise the controller's streaming state is worked out again from the remaining
            // muxers.
            if (!AbortRestart & restart && (streaming_seconds > min_time_for_restart))
            {
                InRestart = true;
                // IsStreaming is set before the restart, so StartSingleStream skips encoder setup
                // and keeps the current output settings and framerate.
                controller.IsStreaming = true;

                // The wait is 30 s by default and 5 s for record files. SRT uses 2 s and is
                // checked last, so it wins over the other two.
                int wait_time = RESTART_WAIT_TIME;
                if (preset.Plugin != null && preset.Plugin is RecordFile)
                {
                    wait_time = FILE_RESTART_WAIT_TIME;
                }
                if (commandLine2.ToLower().Contains("srt://") || preset.Plugin is SRTPlugin)
                {
                    wait_time = SRT_RESTART_WAIT_TIME;
                }

                // This blocks the calling thread. The error handlers call the method on their own
                // background thread, and setting AbortRestart ends the wait within one 500 ms
                // step.
                while (!AbortRestart && wait_time > 0)
                {
                    Thread.Sleep(500);
                    wait_time = wait_time - 500;
                }

                if (!AbortRestart)
                {
                    // A restart that fails returns false and leaves IsStreaming false, and
                    // StartSingleStream has put its reason in Error.
                    controller.IsStreaming = bResult = StartSingleStream(preset, controller, true);
                }

                InRestart = false;
            }
            else
            {
                // Without a restart, the controller stays streaming only if some tracked stream or
                // record muxer still reports the streaming state.
                bool isAnyStreaming = false;
                foreach (Tuple<Muxer, StreamConnectionPreset> Item in _StreamMuxers)
                {
                    if (Item.Item1.Status.State == FrameWork.Data.HardwareCodecs.switcher.Types.record.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.eCS_Streaming)
                    {
                        isAnyStreaming = true;
                        break;
                    }
                }

                foreach (Tuple<Muxer, StreamConnectionPreset> Item in _RecordMuxers)
                {
                    if (Item.Item1.Status.State == FrameWork.Data.HardwareCodecs.switcher.Types.record.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.eCS_Streaming)
                    {
                        isAnyStreaming = true;
                        break;
                    }
                }
                controller.IsStreaming = isAnyStreaming;

                bResult = false;

                // Error here may come from the preceding start or from a preset message. It is
                // shown as critical without a restart.
                if (!string.IsNullOrEmpty(Error))
                {
                    NotificationSystem.Instance.AddMessage(Error, PriorityLevel.Critical);
                }
            }

            return bResult;
        }

        #region Event Handling
        /// <summary>
        /// Handles status changes of stream muxers. NumFrames moves the shared timecode forward,
        /// State is logged, CodecMessage becomes a low-priority notification, and CodecError finds
        /// the failed preset and stops it on a background thread, with a retry when the preset is
        /// still selected.
        /// </summary>
        private void H264_Status_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Muxer.StatusType muxer1 = sender as Muxer.StatusType;

            if (muxer1 != null)
            {
                // Reports of zero frames are ignored, and the count only goes forward. It becomes
                // offset plus the muxer's frames only when that sum is larger, so with several
                // muxers the furthest one sets the timecode.
                if (e.PropertyName == "NumFrames")
                {
                    if (muxer1.NumFrames != 0)
                    {
                        if (_controller.Timecode.FrameCountOffset + muxer1.NumFrames > _controller.Timecode.FrameCount)
                        {
                            _controller.Timecode.FrameCount = _controller.Timecode.FrameCountOffset + muxer1.NumFrames;
                            using (var message = new FrameWork.Communication3.CLR.Xml(new XElement("stream",
                                new XAttribute("id", _controller.Index),
                                new XAttribute("no_frames", _controller.Timecode.FrameCount),
                                new XAttribute("frame_rate_n", framerateNumerator),
                                new XAttribute("frame_rate_d", framerateDenominator)).ToString()))
                            {
                                message.Send("UI|streaming:response");
                            }
                        }
                    }
                }
                else if (e.PropertyName == "State")
                {
                    Utilities.FrameworkDebugOutput(String.Format("state: {0}", muxer1.State), "STREAM" + _controller.Index);
                }
                else if (e.PropertyName == "CodecError")
                {
                    Utilities.FrameworkDebugOutput(String.Format("stream error: {0}",muxer1.CodecError), "STREAM" + _controller.Index);

                    StreamConnectionPreset preset = null;

                    // Each terminated stream muxer not yet pending is marked pending. The loop
                    // stops at the first one whose Filename matches its preset's regenerated
                    // command line. The sending muxer is not compared, so a terminated muxer that
                    // does not match stays pending without a preset.
                    foreach (Tuple<Muxer, StreamConnectionPreset> item in _StreamMuxers)
                    {
                        if (item.Item1.Status.State == FrameWork.Data.HardwareCodecs.switcher.Types.record.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.eCS_Terminated)
                        {
                            if (!_PendingMuxers.Contains(item))
                            {
                                _PendingMuxers.Add(item);

                                string commandLine = _controller.GenerateStreamCommandLine(item.Item2);

                                if (item.Item1.Filename == commandLine)
                                {
                                    preset = item.Item2;
                                    Utilities.FrameworkDebugOutput(String.Format("found stream preset {0}", preset.Name), "STREAM" + _controller.Index);
                                    break;
                                }
                            }
                        }
                    }

                    if (preset != null)
                    {
                        string message = String.Empty;
                        string sErrorNameResource = LocalizedString.GetStringResource("StreamingChannel");
                        string sErrorString = muxer1.CodecError;

                        // A non-empty error that does not start with "[" is used as a resource
                        // key. Otherwise the raw text is shown after "Codec error -".
                        if (!String.IsNullOrEmpty(sErrorString) && !sErrorString.StartsWith("["))
                        {
                            sErrorString = LocalizedString.GetStringResource(muxer1.CodecError);
                            message = string.Format("{0} {1}: {2}", sErrorNameResource, _controller.Index + 1, sErrorString);

                        }
                        else
                        {
                            message = string.Format("{0} {1}: Codec error - {2}", sErrorNameResource, _controller.Index + 1, sErrorString);
                        }

                        // A retry is asked for only when the preset is still selected for this
                        // controller's slot. Indexes outside 0..2 keep it true.
                        bool bRetry = true;
                        if (_controller.Index == 0)
                        {
                            bRetry &= preset.IsSelectedForMain;
                        }
                        else if (_controller.Index == 1)
                        {
                            bRetry &= preset.IsSelectedForAux;
                        }
                        else if (_controller.Index == 2)
                        {
                            bRetry &= preset.IsSelectedForAux2;
                        }

                        NotificationSystem.Instance.AddMessage(message, PriorityLevel.Critical);

                        // Stopping runs on a background STA thread because StopSingleStream can
                        // sleep for the whole restart wait, and this handler can run on whatever
                        // thread raises the status change.
                        Thread stopThread = new System.Threading.Thread(() =>
                        {
                            bool restarted = StopSingleStream(preset, _controller, bRetry);

                            // The preset's selection is changed on the UI dispatcher after the
                            // stop returns.
                            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                            {
                                int numStreams = 0;
                                foreach (StreamController item in StreamingConfiguration.StreamControllerCollection)
                                {
                                    numStreams += item.NumStreams;
                                }

                                // The preset is deselected only when the restart did not happen
                                // and some controller still reports streams.
                                // DisableSelectionChangedEvent is set around the change so the
                                // deselection raises no selection-changed handling.
                                if (!restarted && numStreams > 0)
                                {
                                    preset.DisableSelectionChangedEvent = true;
                                    if (_controller.Index == 0)
                                    {
                                        preset.IsSelectedForMain = false;
                                    }
                                    if (_controller.Index == 1)
                                    {
                                        preset.IsSelectedForAux = false;
                                    }
                                    if (_controller.Index == 2)
                                    {
                                        preset.IsSelectedForAux2 = false;
                                    }
                                    preset.DisableSelectionChangedEvent = false;
                                }
                            }));
                        })
                        {IsBackground = true, Name = "GPUStreamer:StopStreaming"};

                        stopThread.SetApartmentState(System.Threading.ApartmentState.STA);
                        stopThread.Start();
                    }
                    else
                    {
                        Utilities.FrameworkDebugOutput("preset not found. can't stop it.", "STREAM" + _controller.Index);
                    }
                }
                else if (e.PropertyName == "CodecMessage")
                {
                    // The codec message is passed to the localization lookup as a resource key.
                    string message = LocalizedString.GetStringResource(muxer1.CodecMessage);
                    NotificationSystem.Instance.AddMessage(message, PriorityLevel.Low);
                }
            }
        }

        /// <summary>
        /// Handles status changes of record muxers the same way as the stream handler for frame
        /// counts and state. Its CodecError path matches muxers by resolved record path and retries
        /// only on an insufficient-bandwidth error while the preset is still selected.
        /// </summary>
        private void H264_File_Status_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            Muxer.StatusType muxer1 = sender as Muxer.StatusType;

            if (muxer1 != null)
            {
                if (e.PropertyName == "NumFrames")
                {
                    if (muxer1.NumFrames != 0)
                    {
                        if (_controller.Timecode.FrameCountOffset + muxer1.NumFrames > _controller.Timecode.FrameCount)
                        {
                            _controller.Timecode.FrameCount = _controller.Timecode.FrameCountOffset + muxer1.NumFrames;
                            using (var message = new FrameWork.Communication3.CLR.Xml(new XElement("stream",
                                new XAttribute("id", _controller.Index),
                                new XAttribute("no_frames", _controller.Timecode.FrameCount),
                                new XAttribute("frame_rate_n", framerateNumerator),
                                new XAttribute("frame_rate_d", framerateDenominator)).ToString()))
                            {
                                message.Send("UI|streaming:response");
                            }
                        }
                    }
                }
                else if (e.PropertyName == "State")
                {
                    Utilities.FrameworkDebugOutput(String.Format("state: {0}", muxer1.State), "STREAM" + _controller.Index);
                }
                else if (e.PropertyName == "CodecError")
                {
                    Utilities.FrameworkDebugOutput(String.Format("record error: {0}", muxer1.CodecError), "STREAM" + _controller.Index);

                    StreamConnectionPreset preset = null;

                    // Terminated record muxers not yet pending are marked pending. The first one
                    // whose Filename equals its preset's ResolvedRecordPath is taken as the failed
                    // preset.
                    foreach (Tuple<Muxer, StreamConnectionPreset> item in _RecordMuxers)
                    {
                        if (item.Item1.Status.State == FrameWork.Data.HardwareCodecs.switcher.Types.record.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.eCS_Terminated)
                        {
                            if (!_PendingMuxers.Contains(item))
                            {
                                _PendingMuxers.Add(item);

                                string commandLine = item.Item2.ResolvedRecordPath;

                                if (item.Item1.Filename == commandLine)
                                {
                                    preset = item.Item2;
                                    Utilities.FrameworkDebugOutput(String.Format("found record preset {0}", preset.Name), "STREAM" + _controller.Index);
                                    break;
                                }
                            }
                        }
                    }

                    if (preset != null)
                    {
                        // For record muxers, only a bandwidth error leads to a retry. All other
                        // errors stop the recording without restarting it.
                        bool bRetry = muxer1.CodecError.Contains("Insufficient bandwidth for stream");

                        string sErrorNameResource = LocalizedString.GetStringResource("StreamingChannel");
                        string message = String.Empty;
                        string sErrorString = muxer1.CodecError;

                        // When the raw text is shown and the error is the bandwidth one, the
                        // message is replaced by "Drive may be slow".
                        if (!String.IsNullOrEmpty(muxer1.CodecError) && !muxer1.CodecError.StartsWith("["))
                        {
                            sErrorString = LocalizedString.GetStringResource(muxer1.CodecError);
                            message = string.Format("{0} {1}: {2}", sErrorNameResource, _controller.Index + 1, sErrorString);
                        }
                        else
                        {
                            message = string.Format("{0} {1}: Codec error - {2}", sErrorNameResource, _controller.Index + 1, muxer1.CodecError);
                            if (bRetry)
                            {
                                message = string.Format("{0} {1}: Codec error - {2}", sErrorNameResource, _controller.Index + 1, "Drive may be slow");
                            }
                        }

                        NotificationSystem.Instance.AddMessage(message, PriorityLevel.Critical);

                        {
                            // The retry flag is further limited to presets still selected for this
                            // controller's slot.
                            if (_controller.Index == 0)
                            {
                                bRetry &= preset.IsSelectedForMain;
                            }
                            else if (_controller.Index == 1)
                            {
                                bRetry &= preset.IsSelectedForAux;
                            }
                            else if (_controller.Index == 2)
                            {
                                bRetry &= preset.IsSelectedForAux2;
                            }

                            // The same background STA stop as for streams. StopSingleStream
                            // handles the restart wait, which is 5 s for file presets.
                            Thread stopThread = new System.Threading.Thread(() =>
                            {
                                bool restarted = StopSingleStream(preset, _controller, bRetry);

                                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                                {
                                    int numStreams = 0;
                                    foreach (StreamController item in StreamingConfiguration.StreamControllerCollection)
                                    {
                                        numStreams += item.NumStreams;
                                    }

                                    // If the recording was not restarted while other streams are
                                    // running, the preset is deselected for this slot without
                                    // raising selection events.
                                    if (!restarted && numStreams > 0)
                                    {
                                        preset.DisableSelectionChangedEvent = true;
                                        if (_controller.Index == 0)
                                        {
                                            preset.IsSelectedForMain = false;
                                        }
                                        if (_controller.Index == 1)
                                        {
                                            preset.IsSelectedForAux = false;
                                        }
                                        if (_controller.Index == 2)
                                        {
                                            preset.IsSelectedForAux2 = false;
                                        }
                                        preset.DisableSelectionChangedEvent = false;
                                    }
                                }));
                            })
                            {IsBackground = true, Name = "GPUStreamer:StopStreaming"};
                            stopThread.SetApartmentState(System.Threading.ApartmentState.STA);
                            stopThread.Start();
                        }
                    }
                    else
                    {
                        Utilities.FrameworkDebugOutput("preset not found. can't stop it.", "STREAM" + _controller.Index);
                    }
                }
            }
        }
        #endregion

        #endregion
    }
}
