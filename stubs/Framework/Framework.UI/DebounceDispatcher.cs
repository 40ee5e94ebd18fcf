// Stand-in for the framework's debouncer of an action on the UI thread (outside code).

namespace Framework.UI
{
    public class DebounceDispatcher
    {
    }
}
