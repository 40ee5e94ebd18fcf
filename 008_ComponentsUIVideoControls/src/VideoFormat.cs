/*
 * Keeps a video format's broadcast type, frame rate, interlacing and resolution in properties that
 * raise PropertyChanged on every set, even when the value is unchanged. SerializeDataObject writes
 * these as attributes of one element, and TryLoadDataObject reads that shape back, setting only
 * the attributes that parse. A load therefore notifies only for the values it applied. The
 * constructor uses only the frame rate list and takes its first entry, or null when the list is
 * empty.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace Components.UI.VideoControls
{
    public abstract class VideoFormat : INotifyPropertyChanged
    {
        private BroadcastFormatType _BroadcastFormat;
        private VideoFramerate _Framerate;
        private bool _IsInterlaced;
        private int _XRes;
        private int _YRes;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The frame rate starts as the first of the given rates; the size calculator and default resolution are the caller's.</summary>
        protected VideoFormat(Func<object, Size> sizeCalculator, VideoFramerateCollection framerates, object defaultResolution)
        {
            _Framerate = framerates.FirstOrDefault();
        }

        public BroadcastFormatType BroadcastFormat { get { return _BroadcastFormat; } set { _BroadcastFormat = value; NotifyPropertyChanged("BroadcastFormat"); } }
        public VideoFramerate Framerate { get { return _Framerate; } set { _Framerate = value; NotifyPropertyChanged("Framerate"); } }
        public bool IsInterlaced { get { return _IsInterlaced; } set { _IsInterlaced = value; NotifyPropertyChanged("IsInterlaced"); } }
        public int XRes { get { return _XRes; } set { _XRes = value; NotifyPropertyChanged("XRes"); } }
        public int YRes { get { return _YRes; } set { _YRes = value; NotifyPropertyChanged("YRes"); } }

        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Reads back what <see cref="SerializeDataObject"/> wrote; attributes that are missing or do not parse keep their values.</summary>
        public virtual bool TryLoadDataObject(XElement element)
        {
            if (element == null)
                return false;
            int value, n, d;
            BroadcastFormatType format;
            // Enum.TryParse also accepts numeric strings, so a digit string parses even if no
            // named member has that value.
            if (Enum.TryParse((string)element.Attribute("format"), out format))
                BroadcastFormat = format;
            if (int.TryParse((string)element.Attribute("xres"), out value))
                XRes = value;
            if (int.TryParse((string)element.Attribute("yres"), out value))
                YRes = value;
            // Both parts must parse; if either is missing, the current rate is kept.
            if (int.TryParse((string)element.Attribute("framerate_n"), out n) && int.TryParse((string)element.Attribute("framerate_d"), out d))
                Framerate = new VideoFramerate(n, d);
            // Any value other than exactly "true", such as "True" or "1", sets false; a missing
            // attribute keeps the current value.
            if (element.Attribute("interlaced") != null)
                IsInterlaced = (string)element.Attribute("interlaced") == "true";
            // Returns true for any non-null element, even when no attribute parsed.
            return true;
        }

        public virtual XElement SerializeDataObject(string elementName = "video_format")
        {
            // XElement cannot take an empty name, so a null or empty name returns null instead.
            if (string.IsNullOrEmpty(elementName))
                return null;
            // A null Framerate is written as 0/0, which loads back as a VideoFramerate(0, 0)
            // rather than null.
            return new XElement(elementName,
                new XAttribute("format", BroadcastFormat),
                new XAttribute("xres", XRes),
                new XAttribute("yres", YRes),
                new XAttribute("framerate_n", Framerate?.Numerator ?? 0),
                new XAttribute("framerate_d", Framerate?.Denominator ?? 0),
                new XAttribute("interlaced", IsInterlaced ? "true" : "false"));
        }
    }
}
