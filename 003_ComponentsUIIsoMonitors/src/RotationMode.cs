using RotationType = FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.Types.rotation_type;

namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// One choice of the input settings' rotate list: its shown name and the engine's rotation.
    /// </summary>
    public class RotationMode
    {
        public RotationMode(string name, RotationType mode)
        {
            Name = name;
            Mode = mode;
        }

        public string Name { get; }

        public RotationType Mode { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
