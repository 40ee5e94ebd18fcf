/*
 * Four brand classes, each tying one CameraType string to its own RTSP camera model, both for new
 * sources and for entries read back from the registry. They differ only in that string and in the
 * model class they build. All four report the same Manufacturer, so the main window counts them
 * together when it names a new source. Loading picks a brand by comparing the saved CameraType
 * with these strings, so each must equal what its model saves.
 */
namespace PrisaDex.NdiSourceManager
{
    public class VaddioRoboShotHdCameraBrand : CameraBrand
    {
        public override string CameraType
        {
            get { return "Vaddio RoboSHOT HD-SDI"; }
        }

        public override string Manufacturer
        {
            get { return "Vaddio"; }
        }

        public override IpCameraModel CreateCameraModel()
        {
            return new VaddioRoboShotHdCameraModel();
        }

        public override IpCameraModel CreateCameraModel(System.Collections.Generic.Dictionary<string, string> cameraConfig)
        {
            // The port arrives as a string, "554" when the registry entry had none; a non-numeric
            // value throws FormatException. The other keys are read directly and must all be
            // present, which the loader ensures by always filling them.
            int rtspPort = System.Convert.ToInt32(cameraConfig["port"]);
            return new VaddioRoboShotHdCameraModel(
                cameraConfig["name"],
                cameraConfig["memo"],
                cameraConfig["ip"],
                cameraConfig["username"],
                cameraConfig["password"],
                rtspPort,
                cameraConfig["cameraPath"]);
        }
    }

    public class VaddioRoboShotUsbCameraBrand : CameraBrand
    {
        public override string CameraType
        {
            get { return "Vaddio RoboSHOT USB"; }
        }

        public override string Manufacturer
        {
            get { return "Vaddio"; }
        }

        public override IpCameraModel CreateCameraModel()
        {
            return new VaddioRoboShotUsbCameraModel();
        }

        public override IpCameraModel CreateCameraModel(System.Collections.Generic.Dictionary<string, string> cameraConfig)
        {
            // Parses the port the same way, so a saved port is restored; the camera path is passed
            // through as stored, empty when the entry had none.
            int rtspPort = System.Convert.ToInt32(cameraConfig["port"]);
            return new VaddioRoboShotUsbCameraModel(
                cameraConfig["name"],
                cameraConfig["memo"],
                cameraConfig["ip"],
                cameraConfig["username"],
                cameraConfig["password"],
                rtspPort,
                cameraConfig["cameraPath"]);
        }
    }

    public class VaddioRoboShotUhdCameraBrand : CameraBrand
    {
        public override string CameraType
        {
            get { return "Vaddio RoboSHOT UHD"; }
        }

        public override string Manufacturer
        {
            get { return "Vaddio"; }
        }

        public override IpCameraModel CreateCameraModel()
        {
            return new VaddioRoboShotUhdCameraModel();
        }

        public override IpCameraModel CreateCameraModel(System.Collections.Generic.Dictionary<string, string> cameraConfig)
        {
            // Same mapping from saved fields to constructor arguments; only the model class
            // differs, so a change to the dictionary keys must be made in all four classes.
            int rtspPort = System.Convert.ToInt32(cameraConfig["port"]);
            return new VaddioRoboShotUhdCameraModel(
                cameraConfig["name"],
                cameraConfig["memo"],
                cameraConfig["ip"],
                cameraConfig["username"],
                cameraConfig["password"],
                rtspPort,
                cameraConfig["cameraPath"]);
        }
    }

    public class VaddioClearShotUsbCameraBrand : CameraBrand
    {
        public override string CameraType
        {
            get { return "Vaddio ClearSHOT USB"; }
        }

        public override string Manufacturer
        {
            get { return "Vaddio"; }
        }

        public override IpCameraModel CreateCameraModel()
        {
            return new VaddioClearShotUsbCameraModel();
        }

        public override IpCameraModel CreateCameraModel(System.Collections.Generic.Dictionary<string, string> cameraConfig)
        {
            // The settings dictionary must hold name, memo, ip, username, password, port and
            // cameraPath, or the indexer throws KeyNotFoundException.
            int rtspPort = System.Convert.ToInt32(cameraConfig["port"]);
            return new VaddioClearShotUsbCameraModel(
                cameraConfig["name"],
                cameraConfig["memo"],
                cameraConfig["ip"],
                cameraConfig["username"],
                cameraConfig["password"],
                rtspPort,
                cameraConfig["cameraPath"]);
        }
    }
}
