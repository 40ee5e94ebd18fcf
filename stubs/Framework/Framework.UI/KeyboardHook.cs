// Stand-in for the framework's low-level keyboard hook (outside code): the window's key presses reach its
// handlers through Raise (no system-wide hook is installed).
using System;
using System.Windows.Input;

namespace Framework.UI
{
    public class KeyboardHook : IDisposable
    {
        private Func<Key, bool> m_KeyDown;
        private Func<Key, bool> m_KeyUp;

        /// <param name="keyDown">Returns true when it handled the key.</param>
        public KeyboardHook(Func<Key, bool> keyDown, Func<Key, bool> keyUp)
        {
            m_KeyDown = keyDown;
            m_KeyUp = keyUp;
        }

        public bool Raise(Key key, bool down)
        {
            var handler = down ? m_KeyDown : m_KeyUp;
            return handler != null && handler(key);
        }

        public void Dispose()
        {
            m_KeyDown = null;
            m_KeyUp = null;
        }
    }
}
