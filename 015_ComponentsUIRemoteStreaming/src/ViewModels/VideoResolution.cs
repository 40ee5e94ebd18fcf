/*
 * A width and height stored through the DynamicBindableObject property store. Every change
 * notification also re-announces DisplayName and raises ResolutionChanged. Equality uses only
 * width and height, ignoring the enabled and PAL/NTSC flags.
 */
using System;

using Components.UI.Controls;

namespace Components.UI.RemoteStreaming.ViewModels
{
  /// <summary>
  /// Represents a display resolution.
  /// </summary>
  public sealed class VideoResolution : DynamicBindableObject, IEquatable<VideoResolution>
  {
    public event EventHandler ResolutionChanged;

    /// <summary>
    /// Gets or sets the resolution width component.
    /// </summary>
    public int Width
    {
      get { return this.GetPropertyValue<int>("Width"); }
      set { this.SetPropertyValue("Width", value); }
    }

    /// <summary>
    /// Gets or sets the resolution height component.
    /// </summary>
    public int Height
    {
      get { return this.GetPropertyValue<int>("Height"); }
      set { this.SetPropertyValue("Height", value); }
    }

    public bool IsEnabled { get; set; }

    public bool SupportsPAL { get; set; }

    public bool SupportsNTSC { get; set; }

    public string DisplayName
    {
      get
      {
        // For example, 1280 by 720 gives "1280x720".
        return string.Format("{0}x{1}", this.Width, this.Height);
      }
    }

    /// <summary>
    /// Without arguments this gives an enabled 720x576 resolution that supports both PAL and NTSC.
    /// </summary>
    public VideoResolution(int width = 720, int height = 576, bool isEnabled = true, bool supportsPAL = true, bool supportsNTSC = true)
    {
      this.Width = width;
      this.Height = height;
      this.IsEnabled = isEnabled;
      this.SupportsPAL = supportsPAL;
      this.SupportsNTSC = supportsNTSC;
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      bool value = false;

      if (obj.GetType() == typeof(VideoResolution))
        value = this.Equals(obj as VideoResolution);
      else
        value = base.Equals(obj);

      return value;
    }

    public bool Equals(VideoResolution resolution)
    {
      if (resolution == null)
        return false;

      return (resolution.Width == this.Width
          && resolution.Height == this.Height);
    }

    public override int GetHashCode()
    {
      // For 1280x720: 1280*397 = 508160, and 508160 ^ 720 = 508880 because no bits overlap.
      // Unchecked lets large products wrap around instead of throwing.
      unchecked { return (this.Width * 397) ^ this.Height; }
    }

    protected override void NotifyPropertyChanged(string propertyName)
    {
      // Any property change, including Width or Height, also notifies DisplayName because that
      // text is built from both.
      base.NotifyPropertyChanged(propertyName);

      // construct another notification to reflect changes in the display name
      base.NotifyPropertyChanged("DisplayName");

      var handler = this.ResolutionChanged;

      // The event is raised with null arguments, not EventArgs.Empty.
      if (handler != null)
        handler(this, null);
    }
  }
}
