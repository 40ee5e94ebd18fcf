// Stand-in for the framework's low-level keyboard hook (outside code).

namespace Framework.UI
{
    public class KeyboardHook
    {
    }
}
