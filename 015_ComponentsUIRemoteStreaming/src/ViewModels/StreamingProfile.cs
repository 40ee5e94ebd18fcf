using Components.UI.VideoControls;

namespace Components.UI.RemoteStreaming.ViewModels
{
  /// <summary>
  /// The encoder settings an output streams and records with, read from its <see cref="StreamingVideoFormat"/>
  /// (so the format's HEVC licence check applies here too).
  /// </summary>
  public class StreamingProfile
  {
    public sealed class FrameSize
    {
      public int FrameWidth { get; set; }

      public int FrameHeight { get; set; }
    }

    public StreamingVideoFormat Format { get; } = new StreamingVideoFormat();

    public string DisplayName { get; set; }

    /// <summary>
    /// Whether the profile is one the user configures (one per encoder session).
    /// </summary>
    public bool IsCustom { get; set; }

    public H264Profile Profile => Format.SelectedProfile;

    public FrameSize Framesize => new FrameSize { FrameWidth = Format.XRes, FrameHeight = Format.YRes };

    public VideoFramerate Framerate => Format.Framerate;

    /// <summary>Video bitrate in kbit/s.</summary>
    public int VideoBitrate => Format.VideoBitrate;

    /// <summary>Key-frame interval in seconds.</summary>
    public int KeyInterval => Format.SelectedKeyframeRate.Keyframes;

    /// <summary>Audio bitrate in kbit/s.</summary>
    public int AudioBitrate => Format.SelectedAudioBitrate.Value;

    public int AudioChannels => Format.SelectedAudioChannelFormat.NumberOfChannels;

    public int SampleRate => Format.SelectedAudioSampleRate.SampleRate;

    public void SetToDefaults()
    {
      IsCustom = true;
      Format.SelectedProfile = H264Profile.High;
      Format.VideoBitrate = 6000;
    }
  }
}
