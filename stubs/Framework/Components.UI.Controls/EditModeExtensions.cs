// Stand-in for the controls library's edit mode of the interface (outside code): plain state.
namespace Components.UI.Controls
{
    public static class EditModeExtensions
    {
        public static bool IsInitialized { get; private set; }

        public static void Initialize()
        {
            IsInitialized = true;
        }
    }
}
