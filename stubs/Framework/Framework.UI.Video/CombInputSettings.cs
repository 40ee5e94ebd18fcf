// Stand-in for the engine's switcher input settings (outside code): plain state of this process. A settings
// group's values and defaults live in the engine, which is not here: SettingsGroup.RestoreDefaults does nothing.
using System.Collections.Generic;
using FrameWork.Data.Switcher.input_settings.Types;

namespace Framework.UI.Video
{
    public class CombInputSettings : RootViewModel
    {
        public CombInputSettings(string path, string uiPath)
        {
            Path = path;
            UiPath = uiPath;
        }

        public string Path { get; }
        public string UiPath { get; }

        /// <summary>The settings object whose ChangedAndSync accepts edits of these settings.</summary>
        public RootViewModel Owner => this;

        public SyncSettings SyncSetting { get; } = new SyncSettings();

        /// <summary>The switcher's physical inputs, by input index.</summary>
        public List<PhysicalInput> PhysicalInputs { get; } = new List<PhysicalInput>();

        public class SyncSettings
        {
            public sync_settings_type.Types.clock_type Clock { get; set; }
            public string NdiGenlockSourceName { get; set; } = string.Empty;
        }

        public class PhysicalInput : IInput
        {
            public ImageTransform Transform { get; } = new ImageTransform();
            public bool PremultipliedAlpha { get; set; }
            public ObjectTrackingSettings ObjectTracking { get; } = new ObjectTrackingSettings();
            public SettingsGroup Crop { get; } = new SettingsGroup();
            public UiSettingsGroup Procamp { get; } = new UiSettingsGroup();
            public UiSettingsGroup Matte { get; } = new UiSettingsGroup();

            /// <summary>Index of the input this one backs up; -1 when it is no backup.</summary>
            public int VideoFromSource { get; set; } = -1;
        }

        public class ImageTransform
        {
            public physical_input_type.Types.image_transform_type.Types.rotation_type Rotation { get; set; }
        }

        /// <summary>A group of settings with its own panel in the interface (proc amp, matte).</summary>
        public class UiSettingsGroup : SettingsGroup
        {
            /// <summary>Whether the group's panel is shown.</summary>
            public bool IsUiEnabled { get; set; }
        }

        /// <summary>A group of an input's settings that the engine can put back to its defaults.</summary>
        public class SettingsGroup
        {
            public void RestoreDefaults(bool sync)
            {
            }
        }

        public class ObjectTrackingSettings : SettingsGroup
        {
            public SettingsGroup Limit { get; } = new SettingsGroup();
        }
    }
}
