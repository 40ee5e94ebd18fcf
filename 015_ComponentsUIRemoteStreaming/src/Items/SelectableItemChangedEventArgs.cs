/*
 * Carries the option selected before a change and the one selected after it; only the constructor
 * sets them, and either may be null.
 */
using System;

namespace Components.UI.RemoteStreaming.Items
{
  public class SelectableItemChangedEventArgs : EventArgs
  {
    public SelectableItem OldValue { get; private set; }

    public SelectableItem NewValue { get; private set; }

    public SelectableItemChangedEventArgs(SelectableItem oldValue, SelectableItem newValue)
    {
      this.OldValue = oldValue;
      this.NewValue = newValue;
    }
  }
}
