using System;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;

using Framework;
using Framework.UI.Commands;
using Framework.UI.Localization;
using Components.UI.RemoteStreaming.Items;
using Components.UI.RemoteStreaming.ViewModels;
using Components.UI.RemoteStreaming;
using FrameWork.Versions.CLR;

namespace Components.UI.RemoteStreaming.Plugins
{
  /// <summary>
  /// Represents the "Custom" streaming service plug-in implementation.
  /// </summary>
  public sealed class CustomPlugin : Plugin
  {
    /// <summary>
    /// This starts at 2 to match the item marked "(default)" in the constructor.
    /// </summary>
    private int _keyframeRate = 2;

    /// <summary>
    /// Gets the display name of the plug-in.
    /// </summary>
    public override string Name
    {
      get
      {
        return "Custom";
      }
    }

    public override bool AllowMultiChannelSelections
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Gets the unique identifier for the plug-in.
    /// </summary>
    public override Guid Identifier
    {
      get
      {
        return new Guid("2E8DCDD2-8CEF-4440-BF7A-7D317F9DE4D2");
      }
    }

    /// <summary>
    /// Provides the collection of <see cref="SelectableItem" /> objects associated with the plug-in.
    /// </summary>
    public override ObservableCollection<SelectableItem> SelectableItemCollection { get; protected set; }

    public override int KeyframeRate
    {
      get
      {
        return _keyframeRate;
      }

      set
      {
        _keyframeRate = value;
      }
    }

    /// <summary>
    /// Initializes the connection and selects the default keyframe item.
    /// </summary>
    /// <param name="preset">The <see cref="StreamConnectionPreset" /> instance to be configured.</param>
    public override void InitializeConnection(StreamConnectionPreset preset)
    {
      // The handler is attached every time a connection is initialized, so initializing the same
      // preset twice runs it twice on each change.
      preset.IsSelectableItemChanged += this.OnSelectableItemChanged;

      // The default is found by looking for "default" in the item name, ignoring case. Renaming
      // the "2 Seconds (default)" item would leave the preset with no selection.
      preset.SelectableItem = this.SelectableItemCollection.Where(item => item.Name.ToLower().Contains("default")).FirstOrDefault();
      if (preset.SelectableItem != null)
      {
        // This cast, and the one in the change handler, assumes every item in the collection is a
        // CustomKeyframeSelectableItem.
        _keyframeRate = ((CustomKeyframeSelectableItem)preset.SelectableItem).Value;
      }
    }

    private void OnSelectableItemChanged(object sender, SelectableItemChangedEventArgs e)
    {
      // When the selection is cleared, the last keyframe rate is kept.
      if (e.NewValue == null)
        return;

      var preset = (StreamConnectionPreset)sender;
      this.KeyframeRate = ((CustomKeyframeSelectableItem)e.NewValue).Value;
    }

    /// <summary>
    /// Gets extended info text that is specific to this plugin.
    /// </summary>
    public override string InfoText2
    {
      get { return LocalizedString.GetStringResource("SP_Msg_KeyframeSetting"); }
    }
    public CustomPlugin()
    {
      try
      {
        this.SelectableItemCollection = new ObservableCollection<SelectableItem>()
        {
          new CustomKeyframeSelectableItem()
              { Name = "1 Second", Value = 1 },
          new CustomKeyframeSelectableItem()
              { Name = "2 Seconds (default)", Value = 2 },
          new CustomKeyframeSelectableItem()
              { Name = "3 Seconds", Value = 3 }
        };
      }
      catch { }
    }
  }
}
