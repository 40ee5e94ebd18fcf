/*
 * Holds one SRT input: a host, a port and a listener flag, from which Url builds an srt address
 * that is saved to a registry key along with the name and memo. The model listens to its own
 * PropertyChanged and sets ShowWarning once any of four connection fields changes. IDataErrorInfo
 * checks the Ip text and sets IsValid on each check. Both constructors subscribe only after
 * setting the initial values, so loading or cloning does not raise the warning.
 */
namespace PrisaDex.NdiSourceManager
{
    using System.ComponentModel;
    using System.Text.RegularExpressions;
    using Framework.UI.Localization;
    using Microsoft.Win32;

    public class SrtSourceModel : IpCameraModel, IDataErrorInfo
    {
        private int _Port;

        private bool _ListenMode;

        /// <summary>
        /// Set once a connection field changes after construction; nothing in this class clears it.
        /// </summary>
        private bool _ShowWarning;

        public SrtSourceModel()
        {
            // 9000 is the default port for a new source.
            this.Port = 9000;
            this.ShowWarning = false;
            this.PropertyChanged += this.OnSrtSourceModelPropertyChanged;
        }

        public SrtSourceModel(string cameraName, string memo, string ip, int port, bool listenMode)
        {
            this.CameraName = cameraName;
            this.Memo = memo;
            this.Ip = ip;
            this.Port = port;
            this.ListenMode = listenMode;
            this.ShowWarning = false;

            this.PropertyChanged += this.OnSrtSourceModelPropertyChanged;
        }

        public int Port
        {
            get
            {
                return this._Port;
            }

            set
            {
                // Equal values return early, so no change event fires and ShowWarning is not
                // raised without a real change.
                if (this._Port == value)
                {
                    return;
                }

                this._Port = value;
                this.NotifyPropertyChanged("Port");
            }
        }

        public bool ListenMode
        {
            get
            {
                return this._ListenMode;
            }

            set
            {
                if (this._ListenMode == value)
                {
                    return;
                }

                this._ListenMode = value;
                this.NotifyPropertyChanged("ListenMode");
            }
        }

        public bool ShowWarning
        {
            get
            {
                return this._ShowWarning;
            }

            set
            {
                if (value == this._ShowWarning)
                {
                    return;
                }

                this._ShowWarning = value;
                this.NotifyPropertyChanged("ShowWarning");
            }
        }

        public override int ClockType
        {
            get { return 2; }
        }

        public override string CameraType
        {
            get { return "SRT Input Stream"; }
        }

        public override string Url
        {
            get
            {
                string url = this.Ip;
                if (!url.ToLower().Contains("srt://"))
                {
                    url = "srt://" + url;
                }

                url = url + ":";
                url = url + (string.IsNullOrEmpty(this.Port.ToString()) ? "9000" : this.Port.ToString());
                if (this.ListenMode)
                {
                    url = url + "?mode=listener";
                }

                return url;
            }
        }

        public string InfoText
        {
            get
            {
                return LocalizedString.GetStringResource("SRT_ServerURLDescription");
            }
        }

        public string InfoText1
        {
            get
            {
                return LocalizedString.GetStringResource("SRTPortInfo");
            }
        }

        public string InfoText2
        {
            get
            {
                return LocalizedString.GetStringResource("SRTListenerMode");
            }
        }

        private void OnSrtSourceModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts to these four names only; CameraName and Ip notifications come from the base
            // class and count only when raised under these exact names.
            if (e.PropertyName == "ListenMode" || e.PropertyName == "CameraName" || e.PropertyName == "Ip" || e.PropertyName == "Port")
            {
                this.ShowWarning = true;
            }
        }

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

            key.SetValue("Port", this.Port, RegistryValueKind.DWord);
            // Stored as DWORD 1 or 0; the loader reads it back and treats a missing value as 1.
            key.SetValue("ListenMode", this.ListenMode ? 1 : 0, RegistryValueKind.DWord);
            key.Close();
        }

        public override object Clone()
        {
            return new SrtSourceModel(this.CameraName, this.Memo, this.Ip, this.Port, this.ListenMode);
        }

        string IDataErrorInfo.Error
        {
            get
            {
                return null;
            }
        }

        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                // Only Ip is validated. The result is also written to IsValid, so IsValid reflects
                // the latest Ip check.
                if (columnName == "Ip")
                {
                    string address = this.Ip == null ? "" : this.Ip.ToLower().Replace("srt://", "");
                    if (!this.IsValidIP(address))
                    {
                        this.IsValid = false;
                        return "IP or Domains only. Ex: 192.0.2.0 or example.com";
                    }

                    this.IsValid = true;
                }

                return null;
            }
        }

        private bool IsValidIP(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }

            if (address == "localhost")
            {
                return true;
            }

            Regex regex = new Regex("^[a-z0-9-.]+[.][a-z0-9-.]+$");
            return regex.IsMatch(address);
        }
    }
}
