namespace Components.UI.RemoteStreaming
{
  /// <summary>
  /// The kinds of preset a controller selects: streams to a server, or recordings to a file.
  /// </summary>
  public enum eItemType
  {
    StreamItems,
    RecordItems
  }
}
