/*
 * Maps the "Webstream" type to WebstreamCameraModel. Only name, memo and ip are read from a saved
 * entry, since the address alone forms the URL.
 */
namespace PrisaDex.NdiSourceManager
{
    public class WebstreamCameraBrand : CameraBrand
    {
        /// <summary>
        /// Display text shown wherever this brand is converted to a string.
        /// </summary>
        public override string ToString()
        {
            return "Webstream or File";
        }

        public override string CameraType
        {
            get { return "Webstream"; }
        }

        public override IpCameraModel CreateCameraModel()
        {
            return new WebstreamCameraModel();
        }

        public override IpCameraModel CreateCameraModel(System.Collections.Generic.Dictionary<string, string> cameraConfig)
        {
            return new WebstreamCameraModel(
                cameraConfig["name"],
                cameraConfig["memo"],
                cameraConfig["ip"]);
        }
    }
}
