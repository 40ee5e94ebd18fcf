// Stand-in for the framework's kiosk lock of the Windows shell (outside code): off unless set.
namespace Framework.UI
{
    public static class WindowsLock
    {
        public static bool Locked { get; set; }

        public static bool ShouldWindowsBeLocked() { return Locked; }

        /// <summary>Starts a process outside the program's job, so it outlives the program.</summary>
        public static System.Diagnostics.Process StartBreakawayProcess(string fileName, string arguments)
        {
            return System.Diagnostics.Process.Start(fileName, arguments ?? string.Empty);
        }
    
        /// <summary>Whether keys are read through the window (not a keyboard hook): while Windows is locked down.</summary>
        public static bool ShouldKeyboardHookBeDisabled() { return ShouldWindowsBeLocked(); }
}
}
