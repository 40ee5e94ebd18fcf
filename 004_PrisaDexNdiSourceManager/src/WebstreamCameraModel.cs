/*
 * Describes a source whose URL is exactly the text in Ip, and writes that URL with the name and
 * memo to a registry key.
 */
namespace PrisaDex.NdiSourceManager
{
    using Microsoft.Win32;

    public class WebstreamCameraModel : IpCameraModel
    {
        public WebstreamCameraModel()
        {
        }

        public WebstreamCameraModel(string cameraName, string memo, string ip)
        {
            this.CameraName = cameraName;
            this.Memo = memo;
            this.Ip = ip;
        }

        public override int ClockType
        {
            get { return 2; }
        }

        public override string CameraType
        {
            get { return "Webstream"; }
        }

        public override string Url
        {
            // Returned as typed, with no scheme added; null becomes an empty string, so SetValue
            // below always gets a value.
            get { return this.Ip == null ? "" : this.Ip; }
        }

        /// <summary>
        /// Writes no port or stream index; on load, the reader fills those with defaults that this
        /// model ignores.
        /// </summary>
        public override void SaveToRegistry(RegistryKey key)
        {
            key.SetValue("Enabled", this.Enabled ? 1 : 0, RegistryValueKind.DWord);
            key.SetValue("ClockType", this.ClockType, RegistryValueKind.DWord);
            key.SetValue("CameraType", this.CameraType);
            key.SetValue("URL", this.Url);
            if (this.CameraName != null)
            {
                key.SetValue("Name", this.CameraName);
            }

            if (this.Memo != null)
            {
                key.SetValue("Memo", this.Memo);
            }

            if (this.Ip != null)
            {
                key.SetValue("IP", this.Ip);
            }

            // Closes the key, so the caller must not use it afterwards.
            key.Close();
        }

        public override object Clone()
        {
            // The copy is built from the three fields that the constructor takes.
            return new WebstreamCameraModel(this.CameraName, this.Memo, this.Ip);
        }
    }
}
