// Stand-in for the framework's low-level keyboard hook (outside code): no system-wide hook is installed here,
// so no key reaches the handlers.
using System;
using System.Windows.Input;

namespace Framework.UI
{
    public class KeyboardHook : IDisposable
    {
        /// <param name="keyDown">Returns true when it handled the key.</param>
        public KeyboardHook(Func<Key, bool> keyDown, Func<Key, bool> keyUp)
        {
        }

        public void Dispose()
        {
        }
    }
}
