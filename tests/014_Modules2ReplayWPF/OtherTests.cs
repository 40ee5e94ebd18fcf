/*
 * Three replay utility tests: timecode input configs follow the production clock and a per-source
 * embedded flag saved in the session; the display helper names resolutions and folds modes of one
 * size together; and tags are written as one CSV line with quoting.
 */
using System.IO;
using Components.UI.Config;
using Framework.UI.Graphics;
using FrameWork.Data.Timecode.Input;
using Modules2.Replay.WPF;
using Modules2.Replay.WPF.Utilities;
using Xunit;

namespace Tests
{
    public class ReplayOtherTests
    {
        [Fact]
        public void TimecodeInputConfigMapsTheClockSource()
        {
            var clock = new ProductionClockModel();
            var input2 = new Input();
            var input5 = new Input();
            var config2 = new TimecodeInputConfig(2, input2, clock);
            var config5 = new TimecodeInputConfig(5, input5, clock);
            try
            {
                // "Input 3" gives source number 2; the config with index 2 then reads from the
                // server, while index 5 gets NTP with that same number.
                clock.ClockType = "Input 3 Embedded";
                Assert.Equal(configuration.Types.e_timecode_source.SERVER, input2.Source);
                Assert.Equal(2, input2.SourceNum);
                Assert.Equal(configuration.Types.e_timecode_source.NTP, input5.Source);
                Assert.Equal(2, input5.SourceNum);

                // The system clock sets sources to DEFAULT with no source number.
                clock.ClockType = "System clock";
                Assert.Equal(configuration.Types.e_timecode_source.DEFAULT, input5.Source);
                Assert.Equal(-1, input5.SourceNum);

                // The per-source flag overrides the clock: index 5 reads its own embedded timecode
                // and the choice is stored in the session.
                config5.UseEmbeddedTimecode = true;
                Assert.Equal(configuration.Types.e_timecode_source.SERVER, input5.Source);
                Assert.Equal(5, input5.SourceNum);
                Assert.Equal("True", SessionHandler.GetSessionHandler().GetAttribute("UseEmbeddedTimecodeFromSource_5"));
            }
            finally
            {
                // The session is shared, so both attributes are blanked for later tests.
                SessionHandler.GetSessionHandler().SetAttribute("UseEmbeddedTimecodeFromSource_2", "", false);
                SessionHandler.GetSessionHandler().SetAttribute("UseEmbeddedTimecodeFromSource_5", "", false);
            }
        }

        [Fact]
        public void DisplayHelperNamesAndGroupsModes()
        {
            var helper = new DisplayHelper();
            Assert.Equal("", helper.GetResolutionDisplayName(null));
            // 8:5 is shown as 16:10, while 5:4 gets no ratio suffix.
            Assert.Equal("1920x1200, 16:10", helper.GetResolutionDisplayName(Mode(1920, 1200, 8, 5)));
            Assert.Equal("1280x1024", helper.GetResolutionDisplayName(Mode(1280, 1024, 5, 4)));

            var display = new Display();
            Assert.Empty(helper.GetDisplayModes(null));
            display.SupportedDisplayModes = new System.Collections.Generic.List<DisplayMode> { Mode(800, 600, 4, 3, 60), Mode(800, 600, 4, 3, 75), Mode(1024, 768, 4, 3) };
            var modes = helper.GetDisplayModes(display);
            // The two 800×600 modes fold into one entry, which reports the first listed rate, 60
            // Hz.
            Assert.Equal(2, modes.Length);
            Assert.Equal(60, modes[0].Frequency);
            Assert.Null(helper.GetAttachedDisplay(-1));
        }

        private static DisplayMode Mode(int w, int h, int ax, int ay, int hz = 60)
        {
            return new DisplayMode { Bounds = new System.Drawing.Rectangle(0, 0, w, h), AspectRatioX = ax, AspectRatioY = ay, Frequency = hz };
        }

        [Fact]
        public void TagsAreWrittenAsCsv()
        {
            string path = Path.Combine(Path.GetTempPath(), "replay-tags-" + System.Guid.NewGuid() + ".csv");
            try
            {
                var tags = new Tags("Game, 1");
                tags[0].Name = "Goal";
                tags[1].Name = "Say \"hi\"";
                using (var writer = new CsvFileWriter(path))
                    writer.WriteTags(tags);
                string line = File.ReadAllLines(path)[0];
                // The name holds a comma, so it is quoted; inner quotes are doubled, as CSV
                // requires.
                Assert.StartsWith("\"Game, 1\",Goal,\"Say \"\"hi\"\"\",", line);
                // The name and MaxTags tag fields need MaxTags separators, and the comma inside
                // "Game, 1" adds one more.
                Assert.Equal(Tags.MaxTags + 1, line.Split(',').Length - 1);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
