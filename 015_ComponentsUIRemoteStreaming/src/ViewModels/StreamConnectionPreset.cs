using System;

using Components.UI.RemoteStreaming.Items;
using Components.UI.RemoteStreaming.Plugins;

namespace Components.UI.RemoteStreaming.ViewModels
{
  /// <summary>
  /// A destination the user set up: a streaming service with its address and stream key, or a
  /// recording file, and the outputs (main, aux, aux 2) it is selected for.
  /// </summary>
  public class StreamConnectionPreset
  {
    private Plugin _Plugin;
    private SelectableItem _SelectableItem;
    private readonly bool[] _IsSelectedFor = new bool[3];

    public event EventHandler<SelectableItemChangedEventArgs> IsSelectableItemChanged;

    public string Name { get; set; }

    public string BroadcastUrl { get; set; }

    public string StreamID { get; set; }

    public string FileName { get; set; }

    public string RecordPath { get; set; }

    /// <summary>
    /// The plug-in's option (<see cref="Plugin.OptionName"/>); for a recorder, record to the default folder.
    /// </summary>
    public bool Option { get; set; }

    public string ResolvedRecordPath { get; set; }

    public string ErrorMessage { get; set; }

    public bool DisableSelectionChangedEvent { get; set; }

    public Plugin Plugin
    {
      get { return _Plugin; }
      set
      {
        _Plugin = value;
        _Plugin?.InitializeConnection(this);
      }
    }

    public SelectableItem SelectableItem
    {
      get { return _SelectableItem; }
      set
      {
        var old = _SelectableItem;
        _SelectableItem = value;
        if (old != value)
          IsSelectableItemChanged?.Invoke(this, new SelectableItemChangedEventArgs(old, value));
      }
    }

    public int KeyframeRate => _Plugin != null ? _Plugin.KeyframeRate : 0;

    public bool IsSelectedForMain
    {
      get { return _IsSelectedFor[0]; }
      set { _IsSelectedFor[0] = value; }
    }

    public bool IsSelectedForAux
    {
      get { return _IsSelectedFor[1]; }
      set { _IsSelectedFor[1] = value; }
    }

    public bool IsSelectedForAux2
    {
      get { return _IsSelectedFor[2]; }
      set { _IsSelectedFor[2] = value; }
    }

    public bool IsSelectedFor(int index)
    {
      return index >= 0 && index < _IsSelectedFor.Length && _IsSelectedFor[index];
    }

    public string GenerateBroadcastUrl()
    {
      return _Plugin != null ? _Plugin.GenerateBroadcastUrl(this) : string.Empty;
    }

    public bool PostStopAPIExec(bool stopResult)
    {
      return _Plugin == null || _Plugin.PostStopAPIExec(this, stopResult);
    }
  }
}
