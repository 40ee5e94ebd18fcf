using System;
using Components.UI.IsoMonitors;
using Xunit;

namespace Tests
{
    public class IsoMonitorDataTests
    {
        [Fact]
        public void TileValuesAreKeptUnderItsIdUntilCleared()
        {
            string id = "iso_test_" + Guid.NewGuid().ToString("N");
            var data = new IsoMonitorData(id);
            Assert.Equal(IsoMode.Switcher, data.IsoMode);
            Assert.True(data.HasTallyBorders);
            data.IsoSource = IsoSource.Output;
            data.IsoSourceIndex = 2;
            data.ImagePath = "/tmp/a.png";
            data.HasTallyBorders = false;

            // A tile made later with the same id shows the same again.
            var again = new IsoMonitorData(id);
            Assert.Equal(IsoSource.Output, again.IsoSource);
            Assert.Equal(2, again.IsoSourceIndex);
            Assert.Equal("/tmp/a.png", again.ImagePath);

            // Resetting the source keeps the overlays; clearing forgets everything.
            again.ResetSource();
            Assert.Equal(IsoSource.None, data.IsoSource);
            Assert.Null(data.ImagePath);
            Assert.False(data.HasTallyBorders);
            again.ClearData();
            Assert.True(data.HasTallyBorders);
            Assert.Equal(-1, data.SwitcherIoIndex);
        }
    }
}
