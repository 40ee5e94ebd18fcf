/*
 * Describes one RTSP camera source with credentials, a port and one of four selectable streams. It
 * builds an rtsp URL from those fields and writes them to a registry key. The stream is held
 * twice: SelectedStream, which the URL uses, and SelectedStreamIndex, which is saved and passed to
 * Clone. Both constructors set the two together, but neither setter updates the other, so Clone
 * rebuilds the stream object from the index.
 */
namespace PrisaDex.NdiSourceManager
{
    using Microsoft.Win32;
    using System.Collections.Generic;

    public class LorvolinPtzCameraModel : IpCameraModel
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// Builds a new list of four streams, indices 0 through 3, on every read, so callers never
        /// share or alter one list.
        /// </summary>
        public static List<LorvolinPtzStream> AvailableStreams
        {
            get
            {
                List<LorvolinPtzStream> streams = new List<LorvolinPtzStream>();

                for (int ii = 0; ii < 4; ++ii)
                {
                    streams.Add(new LorvolinPtzStream(ii));
                }

                return streams;
            }
        }

        public LorvolinPtzStream SelectedStream { get; set; }

        public int SelectedStreamIndex { get; set; }

        public LorvolinPtzCameraModel()
        {
            // Port 554 and stream 0 are the defaults for a new camera; the index and the stream
            // object are set to match.
            this.Port = 554;
            this.SelectedStreamIndex = 0;
            this.SelectedStream = new LorvolinPtzStream(0);
        }

        public LorvolinPtzCameraModel(string cameraName, string memo, string ip, string username, string password, int port, int streamIndex)
        {
            this.CameraName = cameraName;
            this.Memo = memo;
            this.Ip = ip;
            this.Username = username;
            this.Password = password;
            this.Port = port;
            this.SelectedStreamIndex = streamIndex;
            // The stream object is made from the index here, so a saved StreamIndex restores the
            // same stream when the entry is loaded.
            this.SelectedStream = new LorvolinPtzStream(streamIndex);
        }

        public override string Manufacturer
        {
            get { return "Lorvolin"; }
        }

        public override string CameraType
        {
            get { return "Lorvolin PTZ"; }
        }

        public override string Url
        {
            get
            {
                return "rtsp://" + IpCameraModel.formatUsernameAndPassword(this.Username, this.Password) + this.Ip + ":" + this.Port + "/MediaInput/h264/" + this.SelectedStream.GetUrl();
            }
        }

        public override void SaveToRegistry(RegistryKey key)
        {
            // Flags and numbers are stored as DWORD values, and the computed URL is stored next to
            // the fields it was built from.
            key.SetValue("Enabled", this.Enabled ? 1 : 0, RegistryValueKind.DWord);
            key.SetValue("ClockType", this.ClockType, RegistryValueKind.DWord);
            key.SetValue("Manufacturer", this.Manufacturer);
            key.SetValue("CameraType", this.CameraType);
            key.SetValue("URL", this.Url);
            // Null strings are skipped because RegistryKey.SetValue rejects a null value; a
            // skipped field is simply absent and loads back as an empty string.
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

            if (this.Username != null)
            {
                key.SetValue("Username", this.Username);
            }

            if (this.Password != null)
            {
                key.SetValue("Password", this.Password);
            }

            key.SetValue("Port", this.Port, RegistryValueKind.DWord);
            key.SetValue("StreamIndex", this.SelectedStreamIndex, RegistryValueKind.DWord);
            // The key is closed here, so the caller must not use it after this call.
            key.Close();
        }

        public override object Clone()
        {
            return new LorvolinPtzCameraModel(this.CameraName, this.Memo, this.Ip, this.Username, this.Password, this.Port, this.SelectedStreamIndex);
        }
    }  
} 
