using System.Collections.Generic;
using System.Collections.ObjectModel;

using Components.UI.VideoControls;
using FrameWork.Versions.Base.CLR;

namespace Components.UI.RemoteStreaming.ViewModels
{
  /// <summary>
  /// Represents an immutable collection of video resolutions.
  /// </summary>
  public sealed class VideoResolutionCollection : ReadOnlyCollection<VideoResolution>
  {
    /// <summary>
    /// Gets the SD video resolution.
    /// </summary>
    public static readonly VideoResolution SD = new VideoResolution(854, 480, true, false, true);
    /// <summary>
    /// Gets the PAL SD video resolution.
    /// </summary>
    public static readonly VideoResolution SDPAL = new VideoResolution(768, 576, true, true, false);

    /// <summary>
    /// Gets the HD video resolution.
    /// </summary>
    public static readonly VideoResolution HD = new VideoResolution(1280, 720, true, true, true);

    /// <summary>
    /// Gets the FHD video resolution.
    /// </summary>
    public static readonly VideoResolution FHD = new VideoResolution(1920, 1080, true, true, true);

    /// <summary>
    /// Gets the QHD video resolution.
    /// </summary>
    public static readonly VideoResolution QHD = new VideoResolution(2560, 1440, false, true, true);
    /// <summary>
    /// Gets the UQHD video resolution.
    /// </summary>
    public static readonly VideoResolution UQHD = new VideoResolution(3840, 2160, false, true, true);

    public VideoResolutionCollection(IList<VideoResolution> list)
      : base(list)
    {
    }
  }
}
