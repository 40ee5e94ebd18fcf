// Stand-in for the engine's switcher input priority settings (outside code).
namespace Framework.UI.Video.Switcher.InputPriority
{
    public class InputPriority : RootViewModel
    {
    }
}
