/*
 * Checks that starting a stream with two presets selected for the main output gives one muxer per
 * preset on the first record output, and that stopping the failed SRT preset with restart leaves
 * two streaming muxers. Receiver collects the XML responses sent to the "UI|streaming:response"
 * server, so the test can read attributes of the latest one. Switcher resolution and the preset
 * collection are process-wide, so the finally block stops streaming and removes both presets.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.RemoteStreaming;
using Components.UI.RemoteStreaming.Plugins;
using Components.UI.RemoteStreaming.ViewModels;
using Framework.UI.Video.HardwareCodecs.Switcher;
using FrameWork.Communication3.CLR;
using Xunit;
using Status = FrameWork.Data.HardwareCodecs.switcher.Types.record.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status;

namespace Tests
{
    public class GPUStreamerTests
    {
        private class Receiver : CommunicationsServerInterface
        {
            public readonly List<XElement> Messages = new List<XElement>();
            /// <summary>
            /// Each message is parsed and appended under a lock on the list, and the test reads the
            /// newest one with Last().
            /// </summary>
            public override void ProcessXml(Xml p_msg) { lock (Messages) Messages.Add(XElement.Parse(p_msg.GetDataString())); }
        }

        [Fact]
        public void StartsBothPresetsOfAnOutputAndRestartsOneAfterAMuxerError()
        {
            SwitcherProperties.XRes = 1920;
            SwitcherProperties.YRes = 1080;
            var receiver = new Receiver();
            var rtmp = new StreamConnectionPreset { Name = "rtmp", Plugin = new CustomPlugin(), BroadcastUrl = "rtmp://127.0.0.1/live", StreamID = "key1", IsSelectedForMain = true };
            var srt = new StreamConnectionPreset { Name = "srt", Plugin = new SRTPlugin(), BroadcastUrl = "srt://127.0.0.1:9000", IsSelectedForMain = true };
            StreamingConfiguration.StreamConnectionPresetCollection.Add(rtmp);
            StreamingConfiguration.StreamConnectionPresetCollection.Add(srt);
            StreamingConfiguration.Initialize(1);
            StreamController controller = StreamingConfiguration.GetControllerFromIndex(0);
            // The server has to exist while streaming so that status responses reach the receiver.
            using (new Server("UI|streaming:response", receiver))
            {
                try
                {
                    Assert.True(controller.Streamer.StartStreaming(controller), controller.Streamer.Error);
                    Assert.True(controller.IsStreaming);

                    List<RecordOutput.Muxer> muxers = new Framework.UI.Video.HardwareCodecs.Switcher.Record().Outputs[0].Muxers;
                    // The muxers are in the order the presets were added to the collection.
                    Assert.Equal(new[] { "rtmp://127.0.0.1/live/key1", "srt://127.0.0.1:9000" }, muxers.Select(m => m.Filename));
                    Assert.All(muxers, m => Assert.Equal(Status.eCS_Streaming, m.Status.State));
                    // The latest response carries id "0", matching the controller index used.
                    Assert.Equal("0", (string)receiver.Messages.Last().Attribute("id"));

                    // The engine reports 10 s of SRT stream, then the SRT muxer fails; the status handler's
                    // stop thread (it ends on the WPF dispatcher, absent under Mono) stops it with restart.
                    RecordOutput.Muxer failed = muxers[1];
                    failed.Status.NumFrames = 300;
                    // The NumFrames change produces a response right away, since the assert reads
                    // it on the next line.
                    Assert.Equal("300", (string)receiver.Messages.Last().Attribute("no_frames"));
                    failed.Status.State = Status.eCS_Terminated;

                    // With restart true the failed muxer leaves the live list and one for the same
                    // preset is added, so two muxers stream and NumStreams stays 2.
                    Assert.True(controller.Streamer.StopSingleStream(srt, controller, true));
                    Assert.DoesNotContain(failed, muxers);
                    Assert.Equal(2, muxers.Count(m => m.Status.State == Status.eCS_Streaming));
                    Assert.Equal(2, controller.NumStreams);
                }
                finally
                {
                    // Runs even after a failed assert, so the shared collection never keeps these
                    // presets.
                    controller.Streamer.StopStreaming(controller);
                    StreamingConfiguration.StreamConnectionPresetCollection.Remove(rtmp);
                    StreamingConfiguration.StreamConnectionPresetCollection.Remove(srt);
                }
            }
            Assert.False(controller.IsStreaming);
        }
    }
}
