/*
 * Supplies the add combo's PTZ camera kind: one method builds a blank model, the other rebuilds a
 * saved one from its config dictionary.
 */
namespace PrisaDex.NdiSourceManager
{
    using System.Collections.Generic;

    /// <summary>
    /// Creates and reloads Lorvolin PTZ sources; CameraType must equal the model's.
    /// </summary>
    public class LorvolinPtzCameraBrand : CameraBrand
    {
        public override string CameraType
        {
            get { return "Lorvolin PTZ"; }
        }

        /// <summary>
        /// Differs from CameraType, so these sources are counted for naming under this shorter
        /// value.
        /// </summary>
        public override string Manufacturer
        {
            get { return "Lorvolin"; }
        }

        public override IpCameraModel CreateCameraModel()
        {
            return new LorvolinPtzCameraModel();
        }

        /// <summary>
        /// Every key must be present or the indexer throws; port and streamIndex go through
        /// Convert.ToInt32, so a null gives 0 and non-numeric text throws.
        /// </summary>
        public override IpCameraModel CreateCameraModel(Dictionary<string, string> cameraConfig)
        {
            return new LorvolinPtzCameraModel(
                cameraConfig["name"],
                cameraConfig["memo"],
                cameraConfig["ip"],
                cameraConfig["username"],
                cameraConfig["password"],
                System.Convert.ToInt32(cameraConfig["port"]),
                System.Convert.ToInt32(cameraConfig["streamIndex"]));
        }
    }
}
