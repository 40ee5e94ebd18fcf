/*
 * Maps the "SRT Input Stream" source type to SrtSourceModel, both for a new source and for one
 * rebuilt from the registry settings dictionary.
 */
namespace PrisaDex.NdiSourceManager
{
    public class SrtSourceBrand : CameraBrand
    {
        /// <summary>
        /// Used as the display text wherever the brand is shown as a string.
        /// </summary>
        public override string ToString()
        {
            return "SRT Source";
        }

        public override string CameraType
        {
            get { return "SRT Input Stream"; }
        }

        public override IpCameraModel CreateCameraModel()
        {
            return new SrtSourceModel();
        }

        public override IpCameraModel CreateCameraModel(System.Collections.Generic.Dictionary<string, string> cameraConfig)
        {
            // An absent "port" leaves -1, and an absent "listenMode" leaves false; only the exact
            // string "True" turns listen mode on. The name, memo and ip keys are read directly and
            // must be present.
            int port = -1;

            if (cameraConfig.ContainsKey("port"))
            {
                port = System.Convert.ToInt32(cameraConfig["port"]);
            }

            bool listenMode = false;

            if (cameraConfig.ContainsKey("listenMode"))
            {
                listenMode = cameraConfig["listenMode"] == "True";
            }

            return new SrtSourceModel(
                cameraConfig["name"],
                cameraConfig["memo"],
                cameraConfig["ip"],
                port,
                listenMode);
        }
    }
}
