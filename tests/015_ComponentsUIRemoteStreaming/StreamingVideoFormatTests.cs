/*
 * Checks that a StreamingVideoFormat with its bitrate, resolution and last list selections
 * survives SerializeDataObject and TryLoadDataObject as an equal object. It also checks that
 * HevcMain is kept only when the settings file has hevc_license set to true and otherwise falls
 * back to Main. Access.SettingsFile points to a fresh temp path and is restored in finally.
 */
using System;
using System.IO;
using System.Linq;
using Components.UI.RemoteStreaming;
using Components.UI.RemoteStreaming.ViewModels;
using FrameWork.Versions.CLR;
using Xunit;

namespace Tests
{
    public class StreamingVideoFormatTests
    {
        [Fact]
        public void FormatIsSavedAndLoadedBackAndHevcNeedsTheLicenceSetting()
        {
            var format = new StreamingVideoFormat { VideoBitrate = 4500, XRes = 1920, YRes = 1080 };
            format.SelectedKeyframeRate = format.KeyframeRateCollection.Last();
            format.SelectedAudioBitrate = format.AudioBitrateCollection.Last();
            format.SelectedAudioSampleRate = format.AudioSampleRateCollection.Last();
            format.SelectedAudioChannelFormat = format.AudioChannelFormatCollection.Last();

            var loaded = new StreamingVideoFormat();
            Assert.True(loaded.TryLoadDataObject(format.SerializeDataObject()));
            // The cast calls the Equals(object) overload.
            Assert.True(loaded.Equals((object)format));
            Assert.Equal(format.SelectedKeyframeRate.Keyframes, loaded.SelectedKeyframeRate.Keyframes);

            string oldFile = Access.SettingsFile;
            string file = Path.Combine(Path.GetTempPath(), "rs015_" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                Access.SettingsFile = file;
                loaded.SelectedProfile = H264Profile.HevcMain;
                // The temp file does not exist yet, so the licence reads as absent.
                Assert.Equal(H264Profile.Main, loaded.SelectedProfile);

                File.WriteAllText(file, "<settings><features><hevc_license>true</hevc_license></features></settings>");
                // SettingsFile is unchanged yet the result differs, so the licence is read at each
                // assignment.
                loaded.SelectedProfile = H264Profile.HevcMain;
                Assert.Equal(H264Profile.HevcMain, loaded.SelectedProfile);
            }
            finally
            {
                Access.SettingsFile = oldFile;
                File.Delete(file);
            }
        }
    }
}
