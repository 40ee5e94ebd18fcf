using System;
using System.IO;
using Components.UI.RemoteStreaming.Plugins;
using Components.UI.RemoteStreaming.ViewModels;
using Framework.UI.Video.DataLink;
using Xunit;

namespace Tests
{
    public class RecordFileTests
    {
        [Fact]
        public void FileNameTakesDataLinkValuesIsNumberedWhenTakenAndBadPathsAreReported()
        {
            string dir = Path.Combine(Path.GetTempPath(), "rs015_" + Guid.NewGuid().ToString("N"));
            string key = "show" + Guid.NewGuid().ToString("N");
            DataLinkStateData.GetDataLinkStateData().SetValue(key, "Demo");
            try
            {
                var preset = new StreamConnectionPreset { Plugin = new RecordFile(), RecordPath = dir, FileName = "%" + key + "% take" };
                string first = preset.GenerateBroadcastUrl();
                Assert.Equal("file://" + Path.Combine(dir, "Demo take.mp4"), first);

                // File.Create works only if the directory exists, so the first call has already
                // created RecordPath.
                File.Create(first.Substring("file://".Length)).Close();
                Assert.Equal("file://" + Path.Combine(dir, "Demo take (1).mp4"), preset.GenerateBroadcastUrl());

                preset.FileName = "a/b";
                Assert.Equal("#ERROR#", preset.GenerateBroadcastUrl());

                preset.FileName = "take";
                // The record path now lies under an existing file, so no directory can be made
                // there.
                preset.RecordPath = Path.Combine(first.Substring("file://".Length), "sub");
                Assert.Equal("#ERROR#", preset.GenerateBroadcastUrl());
            }
            finally
            {
                DataLinkStateData.GetDataLinkStateData().RemoveKey(key);
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
        }
    }
}
