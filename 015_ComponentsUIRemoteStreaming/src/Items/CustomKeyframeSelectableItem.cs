namespace Components.UI.RemoteStreaming.Items
{
  /// <summary>
  /// A key-frame interval option, in seconds.
  /// </summary>
  public class CustomKeyframeSelectableItem : SelectableItem
  {
    public int Value { get; set; }
  }
}
