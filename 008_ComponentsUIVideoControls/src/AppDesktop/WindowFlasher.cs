/*
 * Draws a short flashing frame on screen. One borderless topmost window is moved over the target
 * rectangle and colored by group, a hole is cut to leave only a border, and a background task then
 * shows and hides the window several times.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Framework.UI;

namespace Components.UI.VideoControls.AppDesktop
{
    public class WindowRegion
    {
        public int Top;
        public int Left;
        public int Bottom;
        public int Right;
    }

    public static class WindowFlasher
    {
        /// <summary>
        /// Frame thickness in pixels, the number of show/hide steps after the first, and the step
        /// length in milliseconds.
        /// </summary>
        const int BORDER = 5;
        const int FLASH_COUNT = 5;
        const int FLASH_TIME = 128;

        /// <summary>
        /// Region handle from the last flash, deleted before the next one is made.
        /// </summary>
        static IntPtr _rectRgn = IntPtr.Zero;
        private static readonly Window _window;

        static WindowFlasher()
        {
            // The window is shown and hidden once at startup so it has a native handle when Flash
            // first asks WindowInteropHelper for one.
            _window = new Window() { WindowStyle = WindowStyle.None, ResizeMode = ResizeMode.NoResize, ShowInTaskbar = false, Topmost = true, Width = 0, Height = 0, Top = 0, Left = 0 };
            _window.Show();
            _window.Hide();
        }

        /// <summary>
        /// Missing theme brushes, or a resource of another type, fall back to white.
        /// </summary>
        public static void Flash(int top, int left, int width, int height, ColorGroup color)
        {
            SolidColorBrush backgroundColor = Brushes.White;
            switch (color)
            {
                case ColorGroup.RED:
                    backgroundColor = Application.Current.TryFindResource("UIGroupRedHIBrush") as SolidColorBrush;
                    break;
                case ColorGroup.GOLD:
                    backgroundColor = Application.Current.TryFindResource("UIGroupGoldHIBrush") as SolidColorBrush;
                    break;
                case ColorGroup.BLUE:
                    backgroundColor = Application.Current.TryFindResource("UIGroupBlueHIBrush") as SolidColorBrush;
                    break;
                case ColorGroup.GREEN:
                    backgroundColor = Application.Current.TryFindResource("UIGroupGreenHIBrush") as SolidColorBrush;
                    break;
                default:
                    backgroundColor = Application.Current.TryFindResource("UILevel5HIBrush") as SolidColorBrush;
                    break;
            }

            if (backgroundColor == null)
            {
                backgroundColor = Brushes.White;
            }
            
            _window.Top = top;
            _window.Left = left;
            _window.Width = width; 
            _window.Height = height;
            _window.Background = backgroundColor;

            var hwnd = new WindowInteropHelper(_window).Handle;
            WindowManager.Restore(hwnd);
            if (_rectRgn != IntPtr.Zero)
            {
                NATIVE_UTIL.DeleteObject(_rectRgn); //new flashes will delete old flash
            }
            // The cut keeps a 5-pixel frame: for a 100x50 target the hole spans 5..95 by 5..45.
            _rectRgn = WindowManager.Cut(hwnd, new WindowRegion { Left = BORDER, Top = BORDER, Bottom = height - BORDER, Right = width - BORDER }, IntPtr.Zero); //hole

            Task.Run(() =>
            {
                // Runs 6 steps (0 to 5): even steps show and odd steps hide, so the window ends
                // hidden after about 768 ms; the UI calls are marshalled through
                // BeginInvokeIfNecessary.
                for (uint i = 0; i <= FLASH_COUNT; i++)
                {
                    // A copy is taken so each queued call sees its own step, not the loop variable
                    // at run time.
                    uint step = i;
                    NetUtilities.BeginInvokeIfNecessary(() =>
                    {
                        if (step % 2 == 0)
                        {
                            _window.Show();
                        }
                        else
                        {
                            _window.Hide();
                        }
                    });
                    Thread.Sleep(FLASH_TIME);
                }
            });
        }
    }
}
