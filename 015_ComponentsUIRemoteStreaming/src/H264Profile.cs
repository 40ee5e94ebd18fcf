namespace Components.UI.RemoteStreaming
{
  /// <summary>
  /// The encoder profile of a stream; HevcMain selects the HEVC encoder.
  /// </summary>
  public enum H264Profile
  {
    Baseline,
    Main,
    High,
    HevcMain
  }
}
