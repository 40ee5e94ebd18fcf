// Stand-in for the framework's clicked-item event arguments (outside code).
using System;

namespace Framework.UI
{
    public class ItemEventArgs : EventArgs
    {
        public ItemEventArgs(string itemName, int itemIndex)
        {
            ItemName = itemName;
            ItemIndex = itemIndex;
        }

        public string ItemName { get; }
        public int ItemIndex { get; }
    }
}
