/*
 * View model for one streaming output format, adding video bitrate, H.264/HEVC profile, keyframe
 * rate and audio selections to the base VideoFormat. The setters shown raise PropertyChanged only
 * when the value really changes. The overridden NotifyPropertyChanged then turns "IsSelected" into
 * IsSelectedChanged and every other name into FormatPropertyChanged, unless
 * IgnoreNotificationChanges is set. The settings round-trip through a "settings" XML child:
 * SerializeDataObject writes five integer attributes, and TryLoadDataObject reads them back,
 * matching each audio and keyframe value to an entry of its collection. Equals compares only the
 * encoding fields, not the selection flags.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;
using Framework;
using Framework.UI.Commands;
using Framework.UI.Localization;
using Components.UI.VideoControls;
using Components.UI.Services;
using FrameWork.Versions.CLR;
using Bitrate = Components.UI.VideoControls.Bitrate;
using AudioBitrates = Components.UI.VideoControls.AudioBitrates;

namespace Components.UI.RemoteStreaming.ViewModels
{
  /// <summary>
  /// Represents a set of properties that define a video stream.
  /// </summary>
  public sealed class StreamingVideoFormat : VideoFormat, IEquatable<StreamingVideoFormat>
  {
    private bool _IsSelected;
    private bool _IsDefault;
    private bool _IsHidden;
    private int _VideoBitrate;
    private Bitrate _SelectedAudioBitrate;
    private AudioChannelFormat _SelectedAudioChannelFormat;
    private AudioSampleRate _SelectedAudioSampleRate;

    /// <summary>
    /// Raised after the base notification, only when the IsSelected value changes.
    /// </summary>
    public event EventHandler IsSelectedChanged;

    /// <summary>
    /// Raised for any property name other than "IsSelected" that passes through the
    /// NotifyPropertyChanged override, unless IgnoreNotificationChanges is true.
    /// </summary>
    public event EventHandler FormatPropertyChanged;

    /// <summary>
    /// Gets or sets a value indicating whether property changes are ignored when raising the FormatPropertyChanged event.
    /// </summary>
    public bool IgnoreNotificationChanges { get; set; }

    /// <summary>
    /// Gets or sets a value that represents whether the <see cref="StreamingVideoFormat"/> is current selected.
    /// </summary>
    public bool IsSelected
    {
      get { return _IsSelected; }
      set
      {
        // The equality guard keeps repeated assignments, such as running SelectCommand on an
        // already selected format, from raising events again.
        if (this.IsSelected != value)
        {
          _IsSelected = value;
          NotifyPropertyChanged("IsSelected");
        }
      }
    }

    /// <summary>
    /// Gets or sets a value that represents whether this <see cref="StreamingVideoFormat"/> is the catch-all.
    /// </summary>
    public bool IsDefault
    {
      get { return _IsDefault; }
      set
      {
        if (this.IsDefault != value)
        {
          _IsDefault = value;
          NotifyPropertyChanged("IsDefault");
        }
      }
    }

    /// <summary>
    /// Gets or sets a value that represents whether this <see cref="StreamingVideoFormat"/> is hidden or available for manual selection.
    /// </summary>
    public bool IsHidden
    {
      get { return _IsHidden; }
      set
      {
        if (this.IsHidden != value)
        {
          _IsHidden = value;
          NotifyPropertyChanged("IsHidden");
        }
      }
    }

    /// <summary>
    /// Gets or sets the video bitrate.
    /// </summary>
    public int VideoBitrate
    {
      get { return _VideoBitrate; }
      set
      {
        if (this.VideoBitrate != value)
        {
          _VideoBitrate = value;
          NotifyPropertyChanged("VideoBitrate");
        }
      }
    }

    private KeyframeRate _SelectedKeyframeRate;
    public KeyframeRate SelectedKeyframeRate
    {
      get { return _SelectedKeyframeRate; }
      set
      {
        if (this.SelectedKeyframeRate != value)
        {
          _SelectedKeyframeRate = value;
          NotifyPropertyChanged("SelectedKeyframeRate");
        }
      }
    }

    /// <summary>
    /// Gets or sets the audio channel-format.
    /// </summary>
    public AudioChannelFormat SelectedAudioChannelFormat
    {
      get { return _SelectedAudioChannelFormat; }
      set
      {
        if (this.SelectedAudioChannelFormat != value)
        {
          _SelectedAudioChannelFormat = value;
          NotifyPropertyChanged("SelectedAudioChannelFormat");
        }
      }
    }

    /// <summary>
    /// Gets or sets the audio sample rate.
    /// </summary>
    public AudioSampleRate SelectedAudioSampleRate
    {
      get { return _SelectedAudioSampleRate; }
      set
      {
        if (this.SelectedAudioSampleRate != value)
        {
          _SelectedAudioSampleRate = value;
          NotifyPropertyChanged("SelectedAudioSampleRate");
        }
      }
    }

    /// <summary>
    /// Gets or sets the audio bitrate.
    /// </summary>
    public Bitrate SelectedAudioBitrate
    {
      get { return _SelectedAudioBitrate; }
      set
      {
        if (this.SelectedAudioBitrate != value)
        {
          _SelectedAudioBitrate = value;
          NotifyPropertyChanged("SelectedAudioBitrate");
        }
      }
    }

    /// <summary>
    /// This field is public; writing it directly skips the HEVC license check and the change
    /// notification.
    /// </summary>
    public H264Profile _SelectedProfile;

    public H264Profile SelectedProfile
    {
      get
      {
        return _SelectedProfile;
      }
      set
      { // check for allowed HEVC codecs.
        if (_SelectedProfile != value)
        { // HEVC Main is only permitted when the HEVC license feature is enabled.
          // Unless the setting reads exactly "true", HevcMain is stored as Main. The notification
          // still fires even when Main was already stored, because the guard compares against the
          // requested value, not the stored one.
          if (!(Access.Setting("/features/hevc_license").Equals("true")) && value == H264Profile.HevcMain)
          {
            _SelectedProfile = H264Profile.Main;
          }
          else
          {
            _SelectedProfile = value;
          }
          NotifyPropertyChanged("SelectedProfile");
        }
      }
    }

    /// <summary>
    /// Gets the collection of audio bitrates.
    /// </summary>
    public AudioBitrates AudioBitrateCollection { get; private set; }

    /// <summary>
    /// Gets the collection of audio-channel formats.
    /// </summary>
    public AudioChannelFormatCollection AudioChannelFormatCollection { get; private set; }

    /// <summary>
    /// Gets the collection of audio-sample rates.
    /// </summary>
    public AudioSampleRateCollection AudioSampleRateCollection { get; private set; }

    /// <summary>
    /// Gets the collection of keyframe rates.
    /// </summary>
    public KeyframeRateCollection KeyframeRateCollection { get; private set; }

    /// <summary>
    /// Each read returns a new command. Executing it can only set IsSelected to true, never back to
    /// false.
    /// </summary>
    public ICommand SelectCommand
    {
      get
      {
        return new DelegateCommand(() =>
        {
          this.IsSelected = true;
        });
      }
    }

    /// <summary>
    /// Public field; assigning it directly raises no notification.
    /// </summary>
    public double _StreamingQuality;
    public double StreamingQuality
    {
      get
      {
        return _StreamingQuality;
      }
      set
      {
        if (_StreamingQuality != value)
        {
          _StreamingQuality = value;
          NotifyPropertyChanged(nameof(StreamingQuality));
        }
      }
    }

    /// <summary>
    /// Gives the base a delegate that computes streaming width and height from a video source, plus
    /// the NTSC framerate value and the 1280x720 HD resolution.
    /// </summary>
    public StreamingVideoFormat()
      : base((videosource) => Components.UI.Services.VideoSourceRuntime.CalculateStreamingWxH(videosource), VideoFramerateCollection.NTSC, VideoResolutionCollection.HD)
    {
      // The fields already default to false, so the equality guards make these assignments raise
      // nothing.
      this.IsDefault = false;
      this.IsHidden = false;
      this.IsSelected = false;

      // The collections must exist before the Selected* lines below, which take each collection's
      // first entry, or null if it is empty.
      this.AudioBitrateCollection = new AudioBitrates();
      this.AudioChannelFormatCollection = new AudioChannelFormatCollection();
      this.AudioSampleRateCollection = new AudioSampleRateCollection();
      this.KeyframeRateCollection = new KeyframeRateCollection();

      this.BroadcastFormat = BroadcastFormatType.YV12;
      // These assignments run NotifyPropertyChanged, but no handler can be attached to the events
      // before the constructor returns.
      this.SelectedAudioBitrate = this.AudioBitrateCollection.FirstOrDefault();
      this.SelectedAudioChannelFormat = this.AudioChannelFormatCollection.FirstOrDefault();
      this.SelectedAudioSampleRate = this.AudioSampleRateCollection.FirstOrDefault();
      this.SelectedKeyframeRate = this.KeyframeRateCollection.FirstOrDefault();
      // Matches the 1280x720 HD resolution passed to the base.
      this.XRes = 1280;
      this.YRes = 720;
    }

    /// <summary>
    /// The base notification always goes first; then exactly one of the two events is considered,
    /// depending on the property name.
    /// </summary>
    protected override void NotifyPropertyChanged(string propertyName)
    {
      base.NotifyPropertyChanged(propertyName);

      if (string.Compare("IsSelected", propertyName) == 0)
      {
        // Copying the delegate to a local keeps the null check and the call on the same handler
        // list.
        var handler = this.IsSelectedChanged;

        if (handler != null)
          handler(this, EventArgs.Empty);
      }
      else
      {
        if (!this.IgnoreNotificationChanges)
        {
          var handler = this.FormatPropertyChanged;

          if (handler != null)
            handler(this, EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// The current values serve as defaults. Each attribute that parses as an int overrides its
    /// default, and a missing or unparsable one keeps it. For example, bitrate="2500" with
    /// audio_rate="abc" sets VideoBitrate to 2500 and leaves the audio bitrate as it was.
    /// </summary>
    public override bool TryLoadDataObject(XElement element)
    {
      // default values to apply, if none exist
      var videoBitrate = this.VideoBitrate;
      // These reads sit outside the try block and need the current audio and keyframe selections
      // to be non-null.
      var audioRate = this.SelectedAudioBitrate.Value;
      var audioChannels = this.SelectedAudioChannelFormat.NumberOfChannels;
      var audioSampleRate = this.SelectedAudioSampleRate.SampleRate;
      var keyframeRate = this.SelectedKeyframeRate.Keyframes;

      try
      {
        var settings = element.Element("settings");

        if (settings != null && settings.HasAttributes)
        {
          int result;

          if (int.TryParse(settings.Attribute("bitrate")?.Value, out result))
            videoBitrate = result;

          if (int.TryParse(settings.Attribute("audio_rate")?.Value, out result))
            audioRate = result;

          if (int.TryParse(settings.Attribute("audio_channels")?.Value, out result))
            audioChannels = result;

          if (int.TryParse(settings.Attribute("samplerate")?.Value, out result))
            audioSampleRate = result;

          if (int.TryParse(settings.Attribute("keyframes")?.Value, out result))
            keyframeRate = result;
        }

        // applying these settings will not cause PropertyChanged events to be raised unless the new values are different

        this.VideoBitrate = videoBitrate;

        // A value with no matching entry falls back to the collection's first entry. An empty
        // collection makes [0] throw; the catch swallows that, and the assignments after it are
        // skipped.
        this.SelectedAudioBitrate = this.AudioBitrateCollection.FirstOrDefault((item) => item.Value == audioRate) ?? this.AudioBitrateCollection[0];
        this.SelectedAudioChannelFormat = this.AudioChannelFormatCollection.FirstOrDefault((item) => item.NumberOfChannels == audioChannels) ?? this.AudioChannelFormatCollection[0];
        this.SelectedAudioSampleRate = this.AudioSampleRateCollection.FirstOrDefault((item) => item.SampleRate == audioSampleRate) ?? this.AudioSampleRateCollection[0];
        this.SelectedKeyframeRate = this.KeyframeRateCollection.FirstOrDefault((Items) => Items.Keyframes == keyframeRate) ?? this.KeyframeRateCollection[0];
      }
      catch { }

      // The base load runs whatever happened above, and its result alone is returned.
      return base.TryLoadDataObject(element);
    }

    /// <summary>
    /// Returns null for an empty element name. The settings child is added only when the base
    /// returns an element and all four selections are non-null; otherwise the base element is
    /// returned without it.
    /// </summary>
    public override XElement SerializeDataObject(string elementName = "video_format")
    {
      if (string.IsNullOrEmpty(elementName))
        return null;

      var element = base.SerializeDataObject(elementName);

      if (element != null && this.SelectedAudioBitrate != null && this.SelectedAudioChannelFormat != null && this.SelectedAudioSampleRate != null && this.SelectedKeyframeRate != null)
      {
        element.Add
        (
          new XElement
          (
            "settings",
            new XAttribute("bitrate", this.VideoBitrate),
            new XAttribute("audio_rate", this.SelectedAudioBitrate.Value),
            new XAttribute("audio_channels", this.SelectedAudioChannelFormat.NumberOfChannels),
            new XAttribute("samplerate", this.SelectedAudioSampleRate.SampleRate),
            new XAttribute("keyframes", this.SelectedKeyframeRate.Keyframes)
          )
        );
      }

      return element;
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      bool value = false;

      // Only an object whose exact type is StreamingVideoFormat goes to the typed comparison here;
      // any other object goes to base.Equals.
      if (obj.GetType() == typeof(StreamingVideoFormat))
        value = this.Equals((StreamingVideoFormat)obj);
      else
        value = base.Equals(obj);

      return value;
    }

    /// <summary>
    /// IsSelected, IsDefault, IsHidden and StreamingQuality are not compared, so two formats that
    /// differ only in those are equal. The call on this instance's selections needs them to be
    /// non-null.
    /// </summary>
    public bool Equals(StreamingVideoFormat videoformat)
    {
      if (videoformat == null)
        return false;

      var value = this.BroadcastFormat == videoformat.BroadcastFormat
          && this.Framerate.Equals(videoformat.Framerate)
          && this.IsInterlaced == videoformat.IsInterlaced
          && this.SelectedAudioBitrate.Equals(videoformat.SelectedAudioBitrate)
          && this.SelectedAudioChannelFormat.Equals(videoformat.SelectedAudioChannelFormat)
          && this.SelectedAudioSampleRate.Equals(videoformat.SelectedAudioSampleRate)
          && this.SelectedProfile == videoformat.SelectedProfile
          && this.XRes == videoformat.XRes
          && this.YRes == videoformat.YRes
          && this.VideoBitrate == videoformat.VideoBitrate
          && this.SelectedKeyframeRate.Equals(videoformat.SelectedKeyframeRate);

      return value;
    }

    /// <summary>
    /// Uses the base hash, not the fields compared in Equals.
    /// </summary>
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
  }
}
