using System;
using System.Collections.ObjectModel;

using Components.UI.RemoteStreaming.Items;

namespace Components.UI.RemoteStreaming.Plugins
{
  /// <summary>
  /// Streams to an SRT listener or caller address (srt://host:port).
  /// </summary>
  public sealed class SRTPlugin : Plugin
  {
    public override string Name => "SRT";

    public override Guid Identifier => new Guid("5B0F7C1E-3D2A-4E8B-9C61-2F4A8D7E0B13");

    public override ObservableCollection<SelectableItem> SelectableItemCollection { get; protected set; } = new ObservableCollection<SelectableItem>();
  }
}
