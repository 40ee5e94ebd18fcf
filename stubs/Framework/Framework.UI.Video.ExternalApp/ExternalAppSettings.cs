// Stand-in for the engine's external apps settings (outside code): the list of apps handed to the capture
// engine is plain state of this process. Sync reads the engine's values; the engine is not here, so it does nothing.
using System;
using System.Collections.ObjectModel;
using FrameWork.Data.ExternalApp.settings.Types;

namespace Framework.UI.Video.ExternalApp
{
    public class ExternalAppSettings : RootViewModel
    {
        /// <summary>One app as the capture engine sees it.</summary>
        public class ExternalApp
        {
            /// <summary>A relearn request: its kind and a counter raised per request.</summary>
            public class RelearnCommandType
            {
                public external_app_type.Types.relearn_type_enum Type { get; set; }
                public int TimeStamp { get; set; }
            }

            public string Name { get; set; }
            public string Path { get; set; }
            public string Category { get; set; }
            public int ProcessId { get; set; }
            public bool TrackingEnabled { get; set; }
            public string LayoutConfig { get; set; }
            public IntPtr WindowHandle { get; set; }
            public bool IsRunning { get; set; }
            public bool CursorCaptureEnabled { get; set; }
            public bool CaptureMonitor { get; set; }
            public RelearnCommandType RelearnCommand { get; } = new RelearnCommandType();
        }

        public ExternalAppSettings(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public ObservableCollection<ExternalApp> ExternalApps { get; } = new ObservableCollection<ExternalApp>();

        /// <summary>Adds an item with default values to the named list.</summary>
        public void AddDefaultItemToList(string listName)
        {
            if (listName == nameof(ExternalApps))
                ExternalApps.Add(new ExternalApp());
        }

        public void Sync()
        {
        }
    }
}
