/*
 * Points the settings path at a temporary file and rewrites it under one AppSettings instance, so
 * each property must read the file afresh: four inputs and the full-frame feature turn the
 * four-input, secondary-monitor and preview flags on, two inputs without features turn them off,
 * and a non-numeric count or a missing file gives one input.
 */
using System.IO;
using FrameWork.Versions.CLR;
using NDIViewer;
using Xunit;

namespace Tests
{
    public class NDIViewerAppSettingsTests
    {
        [Fact]
        public void FourInputsBringTheSecondaryDisplay()
        {
            string previous = Access.SettingsFile;
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "<settings><product><num_inputs>4</num_inputs></product><features><full_frame_preview>true</full_frame_preview></features></settings>");
                Access.SettingsFile = file;
                var settings = new AppSettings();
                Assert.Equal(4, settings.NumInputs);
                Assert.True(settings.HasFourInputs);
                Assert.True(settings.SupportSecondaryMonitor);
                Assert.True(settings.SupportsFullFramePreview);

                File.WriteAllText(file, "<settings><product><num_inputs>2</num_inputs></product></settings>");
                Assert.Equal(2, settings.NumInputs);
                Assert.False(settings.HasFourInputs);
                Assert.False(settings.SupportSecondaryMonitor);
                Assert.False(settings.SupportsFullFramePreview);

                // A missing or unusable count still gives the one input the window lays out.
                File.WriteAllText(file, "<settings><product><num_inputs>none</num_inputs></product></settings>");
                Assert.Equal(1, settings.NumInputs);
                // The file is deleted mid-test; deleting it again in finally does not throw, since
                // File.Delete ignores a missing file.
                File.Delete(file);
                Assert.Equal(1, settings.NumInputs);
            }
            finally
            {
                Access.SettingsFile = previous;
                File.Delete(file);
            }
        }
    }
}
