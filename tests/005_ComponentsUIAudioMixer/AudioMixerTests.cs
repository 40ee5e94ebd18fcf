/*
 * Tests AudioMixer4 and InputStream, using mixers built on two external input controllers. It
 * covers solo clearing, taking a stream's name from its video column along with the greying and
 * change events, and the defaults for pan and routing. A column added to the shared ColumnList is
 * removed in finally.
 */
using System.Collections.Generic;
using System.Linq;
using Components.UI.AudioMixer;
using Components.UI.Ext;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Xunit;

namespace Tests
{
    public class AudioMixerTests
    {
        /// <summary>
        /// Controllers 0 and 1 give two inputs, expected to be named Input1 and Input2.
        /// </summary>
        static AudioMixer4 Mixer() => new AudioMixer4(null, new List<ExternalInputSourceController> { new ExternalInputSourceController(null, 0), new ExternalInputSourceController(null, 1) }, null);

        [Fact]
        public void SoloClearsTheOtherSolosOnly()
        {
            var mixer = Mixer();
            InputStream a = mixer.Inputs[0], b = mixer.Inputs[1];
            a.Solo = a.Mute = b.Mute = true;
            b.Solo = true;
            // Only a's solo is cleared; b keeps its own, and both mutes stay set.
            b.ClearAllSolosButThis(b, new ClearSoloEventArgs { ClearType = ClearSoloEventArgs.ClearSoloType.Audio });
            Assert.Equal(new[] { false, true, true, true }, new[] { a.Solo, b.Solo, a.Mute, b.Mute });
            Assert.Equal(new[] { "Input1", "Input2" }, mixer.Inputs.Select(x => x.Id));
        }

        [Fact]
        public void VideoNameIsTakenFromTheColumnAndGreyed()
        {
            var mixer = Mixer();
            var stream = mixer.Inputs[0];
            var column = new Column("Input1", 0, ColumnType.Input, new SourceCategory("Inputs")) { CustomLongName = "Camera 1" };
            ColumnList.GetColumnList().Columns.Add(column);
            int greyedChanges = 0, namesChanged = 0;
            stream.DisplayNameGreyedChanged += (s, e) => greyedChanges++;
            mixer.DisplayNamesChanged += (s, e) => namesChanged++;
            try
            {
                stream.EnableUseVideoName = true;
                mixer.UpdateDisplayName(stream, null);
                // The second call changes nothing, so DisplayNameGreyedChanged fires once in all.
                mixer.UpdateDisplayName(stream, null);
                Assert.Equal(new object[] { "Camera 1", true, 1 }, new object[] { stream.DisplayName, stream.DisplayNameGreyed, greyedChanges });
                stream.EnableUseVideoName = false;
                mixer.UpdateDisplayName(stream, null);
                // Turning the video name off keeps "Camera 1" but ungreys it; DisplayNamesChanged
                // fired on each of the three calls.
                Assert.Equal(new object[] { "Camera 1", false, 2, 3 }, new object[] { stream.DisplayName, stream.DisplayNameGreyed, greyedChanges, namesChanged });
            }
            finally
            {
                ColumnList.GetColumnList().Columns.Remove(column);
            }
        }

        [Fact]
        public void DefaultsRestorePanAndRouteEachChannelToItself()
        {
            var stream = new InputStream("ddr1", false) { Pan0 = 0.5, Pan1 = -1 };
            // Restores only Pan0, to 0; Pan1 keeps -1.
            stream.RestoreDefault("Pan0", false);
            Assert.Equal(new[] { 0.0, -1 }, new[] { stream.Pan0, stream.Pan1 });
            // The matrix is read as 8 by 8 bits; channel c to itself is bit 8c+c, so bits 0, 9, 18
            // and on up to 63 are set and no others.
            var routed = Enumerable.Range(0, 64).Where(bit => (AudioMixer4.DefaultRoutingMatrix >> bit & 1) == 1);
            Assert.Equal(Enumerable.Range(0, 8).Select(c => 8 * c + c), routed);
        }
    }
}
