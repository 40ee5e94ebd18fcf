/*
 * Models RTSP camera sources of one family. The abstract base holds credentials, port and stream
 * path, composes the URL and writes every field under the source's registry subkey. Each of the
 * four subclasses only adds a default stream path, its CameraType and a Clone. Blank models come
 * from the parameterless constructors; saved and copied ones go through the seven-argument one.
 */
namespace PrisaDex.NdiSourceManager
{
    using Microsoft.Win32;

    /// <summary>
    /// A Vaddio camera's RTSP stream: rtsp://[user[:password]@]ip:port/cameraPath. New cameras
    /// start at port 554 and the model's own stream path.
    /// </summary>
    public abstract class VaddioCameraModel : IpCameraModel
    {
        /// <summary>
        /// A blank source starts on the standard RTSP port 554 with no address, so IsValid stays
        /// false until Ip is set.
        /// </summary>
        protected VaddioCameraModel(string defaultCameraPath)
        {
            this.Port = 554;
            this.CameraPath = defaultCameraPath;
        }

        /// <summary>
        /// Ip is set through its property, so IsValid follows it and a blank or whitespace address
        /// gives an invalid model. Enabled is not an argument and stays true from the base
        /// constructor.
        /// </summary>
        protected VaddioCameraModel(string cameraName, string memo, string ip, string username, string password, int port, string cameraPath)
        {
            this.CameraName = cameraName;
            this.Memo = memo;
            this.Ip = ip;
            this.Username = username;
            this.Password = password;
            this.Port = port;
            this.CameraPath = cameraPath;
        }

        public string Username { get; set; }

        public string Password { get; set; }

        public int Port { get; set; }

        public string CameraPath { get; set; }

        /// <summary>
        /// One value for all four subclasses, so they share a naming count although their
        /// CameraType strings differ.
        /// </summary>
        public override string Manufacturer
        {
            get { return "Vaddio"; }
        }

        public override string Url
        {
            get
            {
                return "rtsp://" + IpCameraModel.formatUsernameAndPassword(this.Username, this.Password) + this.Ip + ":" + this.Port + "/" + this.CameraPath;
            }
        }

        /// <summary>
        /// Fields that may be null are written as empty strings, because RegistryKey.SetValue
        /// rejects a null value.
        /// </summary>
        public override void SaveToRegistry(RegistryKey key)
        {
            // Enabled is stored as a DWord 1 or 0; ClockType is 1 unless a subclass overrides it.
            key.SetValue("Enabled", this.Enabled ? 1 : 0, RegistryValueKind.DWord);
            key.SetValue("ClockType", this.ClockType, RegistryValueKind.DWord);
            key.SetValue("Manufacturer", this.Manufacturer);
            key.SetValue("CameraType", this.CameraType);
            key.SetValue("URL", this.Url);
            key.SetValue("Name", this.CameraName ?? "");
            key.SetValue("Memo", this.Memo ?? "");
            key.SetValue("IP", this.Ip ?? "");
            key.SetValue("Username", this.Username ?? "");
            key.SetValue("Password", this.Password ?? "");
            key.SetValue("Port", this.Port, RegistryValueKind.DWord);
            key.SetValue("CameraPath", this.CameraPath ?? "");
            // The method closes the key it was given, so the caller must not use it afterwards.
            key.Close();
        }
    }

    /// <summary>
    /// Each subclass passes its own default stream path to the base and names its CameraType, which
    /// must match its brand's CameraType for saved sources to be rebuilt.
    /// </summary>
    public class VaddioRoboShotHdCameraModel : VaddioCameraModel
    {
        public VaddioRoboShotHdCameraModel() : base("vaddio-roboshot-hd-sdi-stream")
        {
        }

        public VaddioRoboShotHdCameraModel(string cameraName, string memo, string ip, string username, string password, int port, string cameraPath)
            : base(cameraName, memo, ip, username, password, port, cameraPath)
        {
        }

        public override string CameraType
        {
            get { return "Vaddio RoboSHOT HD-SDI"; }
        }

        public override object Clone()
        {
            return new VaddioRoboShotHdCameraModel(this.CameraName, this.Memo, this.Ip, this.Username, this.Password, this.Port, this.CameraPath);
        }
    }

    public class VaddioRoboShotUsbCameraModel : VaddioCameraModel
    {
        public VaddioRoboShotUsbCameraModel() : base("vaddio-roboshot-usb-stream")
        {
        }

        public VaddioRoboShotUsbCameraModel(string cameraName, string memo, string ip, string username, string password, int port, string cameraPath)
            : base(cameraName, memo, ip, username, password, port, cameraPath)
        {
        }

        public override string CameraType
        {
            get { return "Vaddio RoboSHOT USB"; }
        }

        public override object Clone()
        {
            return new VaddioRoboShotUsbCameraModel(this.CameraName, this.Memo, this.Ip, this.Username, this.Password, this.Port, this.CameraPath);
        }
    }

    public class VaddioRoboShotUhdCameraModel : VaddioCameraModel
    {
        public VaddioRoboShotUhdCameraModel() : base("vaddio-roboshot-uhd-stream")
        {
        }

        public VaddioRoboShotUhdCameraModel(string cameraName, string memo, string ip, string username, string password, int port, string cameraPath)
            : base(cameraName, memo, ip, username, password, port, cameraPath)
        {
        }

        public override string CameraType
        {
            get { return "Vaddio RoboSHOT UHD"; }
        }

        public override object Clone()
        {
            return new VaddioRoboShotUhdCameraModel(this.CameraName, this.Memo, this.Ip, this.Username, this.Password, this.Port, this.CameraPath);
        }
    }

    public class VaddioClearShotUsbCameraModel : VaddioCameraModel
    {
        public VaddioClearShotUsbCameraModel() : base("vaddio-clearshot-usb-stream")
        {
        }

        public VaddioClearShotUsbCameraModel(string cameraName, string memo, string ip, string username, string password, int port, string cameraPath)
            : base(cameraName, memo, ip, username, password, port, cameraPath)
        {
        }

        public override string CameraType
        {
            get { return "Vaddio ClearSHOT USB"; }
        }

        /// <summary>
        /// As in every subclass, the copy goes through the full constructor, so it holds every
        /// field but starts Enabled and has no PropertyChanged handlers.
        /// </summary>
        public override object Clone()
        {
            return new VaddioClearShotUsbCameraModel(this.CameraName, this.Memo, this.Ip, this.Username, this.Password, this.Port, this.CameraPath);
        }
    }
}
