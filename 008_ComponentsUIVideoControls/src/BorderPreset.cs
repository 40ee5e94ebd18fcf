using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Framework.UI;
using Framework.UI.AlternateStreams;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// A border preset shown as a thumbnail.
    /// </summary>
    public class BorderPreset : IThumbnail, INotifyPropertyChanged
    {
        private string _filename;
        private bool _isSelected;
        private bool _isLoading;
        private string _title;
        private bool _hasError;
        private int _number;
        private ImageSource _iconImageSource;
        private Timer _isLoadingTimer;

        /// <summary>
        /// Occurs when [set].
        /// </summary>
        public event EventHandler<SetEventArgs> Set;

        /// <summary>
        /// Initializes a new instance of the <see cref="BorderPreset"/> class.
        /// </summary>
        public BorderPreset()
        {
        }

        /// <summary>
        /// Gets or sets the filename.
        /// </summary>
        /// <value>The filename.</value>
        public string Filename
        {
            get
            {
                return this._filename;
            }

            set
            {
                if (this._filename == value)
                {
                    return;
                }

                // Any poll still running for the previous file is stopped before the new file is
                // checked.
                if (this._isLoadingTimer != null)
                {
                    this._isLoadingTimer.Dispose();
                    this._isLoadingTimer = null;
                }

                this.IsLoading = false;
                this.HasError = false;
                this._filename = value;
                // Raises "Path", not "Filename", so bindings to Filename are not notified by this
                // setter.
                this.OnPropertyChanged("Path");

                try
                {
                    // GetFileNameWithoutExtension can throw on invalid path characters in this
                    // framework, and the title then falls back to empty.
                    this.Title = string.IsNullOrEmpty(value) ? "" : Path.GetFileNameWithoutExtension(value);
                }
                catch
                {
                    this.Title = "";
                }

                ThumbnailGenerator.Add(this);

                this.CheckStream();
            }
        }

        /// <summary>
        /// The path to the thumbnail.
        /// </summary>
        public string ThumbnailFile
        {
            get { return this._filename; }
            set { this.Filename = value; }
        }

        /// <summary>
        /// The image source to this thumbnail.
        /// </summary>
        public ImageSource IconImageSource
        {
            get { return this._iconImageSource; }
            set
            {
                if (value == this._iconImageSource)
                {
                    return;
                }
                this._iconImageSource = value;
                this.OnPropertyChanged("IconImageSource");
            }
        }

        /// <summary>
        /// Indicates whether thumbnails of this item are cached.
        /// </summary>
        public bool CacheThumbnails => true;

        /// <summary>
        /// Indicates whether this item has a custom thumbnail render.
        /// </summary>
        public bool HasCustomRender => false;

        /// <summary>
        /// Custom render the thumbnail.
        /// </summary>
        public bool CustomRender(int xres, int yres)
        {
            return false; // We don't have to do custom rendering.
        }

        /// <summary>
        /// Used to check custom borders for alt stream.
        /// </summary>
        public static string DefaultBorderFilename
        {
            get; set;
        }

        private bool FindStream(string path)
        {
            try
            {
                var found = FileStreamSearcher.GetStreams(path);
                if (found != null)
                {
                    // With DefaultBorderFilename null, StartsWith throws. The catch then makes the
                    // result false.
                    return found.Any(x => x.StartsWith(DefaultBorderFilename)) ? true : false;
                }
            }
            catch
            { }

            return false;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is loading.
        /// </summary>
        public bool IsLoading
        {
            get { return this._isLoading; }
            set
            {
                if (this._isLoading == value)
                {
                    return;
                }
                this._isLoading = value;
                this.OnPropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has error.
        /// </summary>
        public bool HasError
        {
            get { return this._hasError; }
            set
            {
                if (this._hasError == value)
                {
                    return;
                }
                this._hasError = value;
                this.OnPropertyChanged("HasError");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                if (this._isSelected == value)
                {
                    return;
                }
                this._isSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        public string Title
        {
            get { return this._title; }
            set
            {
                if (this._title == value)
                {
                    return;
                }
                this._title = value;
                this.OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// The integer label to draw on this preset. Used only for integers.
        /// </summary>
        public int Number
        {
            get { return this._number; }
            set { if (this._number != value) { this._number = value; this.OnPropertyChanged("Number"); } }

        }

        /// <summary>
        /// Checks the stream.
        /// </summary>
        public void CheckStream()
        {
            if (this._isLoadingTimer != null)
            {
                this._isLoadingTimer.Dispose();
                this._isLoadingTimer = null;
            }

            this.IsLoading = false;
            this.HasError = false;

            var value = this.Filename;
            // Polling only starts for an existing file that does not yet have the stream. A
            // missing file leaves both flags cleared.
            if (!string.IsNullOrEmpty(value) && File.Exists(value) && !this.FindStream(value))
            {
                this.IsLoading = true;
                var loadTry = 0;

                // The callback runs on a thread-pool thread, so flag changes are marshalled
                // through InvokeIfNecessary.
                Timer timer = null;
                System.Threading.TimerCallback timerCallback = delegate (object data)
                {
                    if (this.FindStream(value))
                    {
                        if (Interlocked.CompareExchange(ref this._isLoadingTimer, null, timer) != timer)
                        {
                            return;
                        }
                        timer.Dispose();
                        NetUtilities.InvokeIfNecessary(() => this.IsLoading = false);
                        return;
                    }

                    // After 16 unsuccessful one-second polls (about 17 seconds from the start),
                    // the preset is marked as an error.
                    if (++loadTry > 15)
                    {
                        if (Interlocked.CompareExchange(ref this._isLoadingTimer, null, timer) != timer)
                        {
                            return;
                        }
                        timer.Dispose();
                        NetUtilities.InvokeIfNecessary(() =>
                        {
                            this.IsLoading = false;
                            this.HasError = true;
                        });
                        return;
                    }

                    // poll again until the stream is found or the tries run out.
                    try
                    {
                        timer.Change(1000, Timeout.Infinite);
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                };

                // A one-shot timer is re-armed by each callback, so polls never overlap.
                timer = new Timer(timerCallback, null, Timeout.Infinite, Timeout.Infinite);
                this._isLoadingTimer = timer;
                timer.Change(1000, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="name">The name.</param>
        protected void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Call this if try to set your border from the UI.
        /// </summary>
        /// <param name="popup">The popup.</param>
        public void OnSet(Popup popup)
        {
            if (this.Set != null)
            {
                this.Set(this, new SetEventArgs { Popup = popup });
            }
        }

        /// <summary>
        /// Event args for <see cref="BorderPreset.Set"/>.
        /// </summary>
        public class SetEventArgs : System.EventArgs
        {
            /// <summary>
            /// Gets or sets the popup.
            /// </summary>
            /// <value>The popup.</value>
            public Popup Popup { get; set; }
        }
    }
}
