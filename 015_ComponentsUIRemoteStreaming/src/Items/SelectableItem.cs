namespace Components.UI.RemoteStreaming.Items
{
  /// <summary>
  /// An option a plug-in offers for its presets.
  /// </summary>
  public class SelectableItem
  {
    public string Name { get; set; }
  }
}
