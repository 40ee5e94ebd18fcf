using System.Collections.Generic;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Interface for objects that want to be the data provider for the AutoCompleteComboBox
    /// </summary>
    public interface IAutoCompleteDataProvider
    {
        /// <summary>
        /// Returns candidate strings for the pattern at the given cursor position.
        /// </summary>
        IEnumerable<string> GetItems(string textPattern, int cursorPos);
    }
}
