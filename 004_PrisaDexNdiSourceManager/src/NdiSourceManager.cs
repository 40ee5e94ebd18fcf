namespace PrisaDex.NdiSourceManager
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// The main window's data: the brands offered by the add combo, in its order, and the listed
    /// sources.
    /// </summary>
    public class NdiSourceManager
    {
        public List<CameraBrand> CameraBrands { get; } = new List<CameraBrand>
        {
            new SrtSourceBrand(),
            new WebstreamCameraBrand(),
            new VaddioRoboShotHdCameraBrand(),
            new VaddioRoboShotUsbCameraBrand(),
            new VaddioRoboShotUhdCameraBrand(),
            new VaddioClearShotUsbCameraBrand(),
            new LorvolinPtzCameraBrand(),
        };

        public ObservableCollection<IpCameraModel> CameraList { get; } = new ObservableCollection<IpCameraModel>();
    }
}
