// Stand-in for the engine's settings of one physical switcher input (outside code).
namespace Framework.UI.Video
{
    public interface IInput
    {
        CombInputSettings.ImageTransform Transform { get; }
        bool PremultipliedAlpha { get; set; }
        CombInputSettings.ObjectTrackingSettings ObjectTracking { get; }
        CombInputSettings.SettingsGroup Crop { get; }
        CombInputSettings.UiSettingsGroup Procamp { get; }
        CombInputSettings.UiSettingsGroup Matte { get; }
    }
}
