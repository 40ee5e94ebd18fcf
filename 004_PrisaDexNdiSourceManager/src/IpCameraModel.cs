namespace PrisaDex.NdiSourceManager
{
    using System;
    using System.ComponentModel;
    using Framework.UI;
    using Microsoft.Win32;

    /// <summary>
    /// The dialog model every source derives from: the fields shared by all sources, the URL the
    /// source composes and how it is written under its registry subkey.
    /// </summary>
    public abstract class IpCameraModel : DialogModel, INotifyPropertyChanged, ICloneable
    {
        private string _CameraName;

        private string _Memo;

        private string _Ip;

        private bool _IsValid;

        public event PropertyChangedEventHandler PropertyChanged;

        protected IpCameraModel()
        {
            // Loaded sources are not read back with their Enabled value, so every source starts on.
            this.Enabled = true;
        }

        public string CameraName
        {
            get { return this._CameraName; }
            set { this._CameraName = value; this.NotifyPropertyChanged("CameraName"); }
        }

        public string Memo
        {
            get { return this._Memo; }
            set { this._Memo = value; this.NotifyPropertyChanged("Memo"); }
        }

        /// <summary>
        /// The address; an empty one makes the source invalid.
        /// </summary>
        public string Ip
        {
            get
            {
                return this._Ip;
            }

            set
            {
                this._Ip = value;
                this.NotifyPropertyChanged("Ip");
                this.IsValid = !string.IsNullOrWhiteSpace(value);
            }
        }

        public bool Enabled { get; set; }

        /// <summary>
        /// Enables the dialog's OK button.
        /// </summary>
        public bool IsValid
        {
            get { return this._IsValid; }
            set { this._IsValid = value; this.NotifyPropertyChanged("IsValid"); }
        }

        public virtual int ClockType
        {
            get { return 1; }
        }

        public abstract string CameraType { get; }

        /// <summary>
        /// Sources of one manufacturer share the naming count; without one the type names it.
        /// </summary>
        public virtual string Manufacturer
        {
            get { return this.CameraType; }
        }

        public abstract string Url { get; }

        public abstract void SaveToRegistry(RegistryKey key);

        public abstract override object Clone();

        public void NotifyPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The credentials part of a URL: "user:password@", "user@", or empty without a user.
        /// </summary>
        public static string formatUsernameAndPassword(string username, string password)
        {
            if (string.IsNullOrEmpty(username))
            {
                return "";
            }

            return string.IsNullOrEmpty(password) ? username + "@" : username + ":" + password + "@";
        }
    }
}
