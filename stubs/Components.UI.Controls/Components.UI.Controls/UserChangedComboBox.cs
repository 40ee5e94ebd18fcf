// Stand-in for the outside controls library's combo box that tells user changes apart (outside code).
using System;
using System.Windows.Controls;

namespace Components.UI.Controls
{
    public class UserChangedComboBox : ComboBox
    {
        /// <summary>Raised when the selection changes while the user has the drop-down open.</summary>
        public event EventHandler SelectionChangedByUser;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (IsDropDownOpen)
                SelectionChangedByUser?.Invoke(this, EventArgs.Empty);
        }
    }
}
