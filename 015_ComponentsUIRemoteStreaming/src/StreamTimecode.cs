namespace Components.UI.RemoteStreaming
{
  /// <summary>
  /// The running time of an output's streams, counted in frames. The muxers report frames from their
  /// own start, so a restarted muxer is placed on the timeline by FrameCountOffset.
  /// </summary>
  public class StreamTimecode
  {
    public long FrameCount { get; set; }

    public long FrameCountOffset { get; set; }

    public int FramerateN { get; set; }

    public int FramerateD { get; set; }

    /// <summary>
    /// Seconds on the timeline, from the furthest of the frame count and the offset.
    /// </summary>
    public double CurrentTime
    {
      get
      {
        if (FramerateN <= 0 || FramerateD <= 0)
          return 0;
        return (double)System.Math.Max(FrameCount, FrameCountOffset) * FramerateD / FramerateN;
      }
    }
  }
}
