using System;
using Modules.UI.Importing.ViewModels;

namespace Modules.UI.Importing.Controls
{
    /// <summary>
    /// The import queue's list: the queue asks it to scroll to an item it just added; the list's
    /// view scrolls when it hears ScrollRequested.
    /// </summary>
    public static class ImportBinWindow
    {
        public static event Action<ImportItem> ScrollRequested;

        public static void TriggerScrollViewerChange(ImportItem item)
        {
            ScrollRequested?.Invoke(item);
        }
    }
}
