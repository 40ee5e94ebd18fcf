using System;
using System.Diagnostics;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// A running process of an app together with the window that was found for it.
    /// </summary>
    public class RunningProcess
    {
        public RunningProcess(Process process, IntPtr targetWindow)
        {
            Process = process;
            TargetWindow = targetWindow;
        }

        public Process Process { get; }

        public IntPtr TargetWindow { get; }
    }
}
