using System;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// A top-level window of a process and its title.
    /// </summary>
    public class ProcWnd
    {
        public ProcWnd(IntPtr hwnd, string title)
        {
            Hwnd = hwnd;
            Title = title;
        }

        public IntPtr Hwnd { get; }

        public string Title { get; }

        public override bool Equals(object obj) => obj is ProcWnd other && other.Hwnd == Hwnd;

        public override int GetHashCode() => Hwnd.GetHashCode();
    }
}
