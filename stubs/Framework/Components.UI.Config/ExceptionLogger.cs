// Stand-in for the configuration library's exception logger (outside code): runs an action and logs what it throws.
using System;
using System.Diagnostics;

namespace Components.UI.Config
{
    public static class ExceptionLogger
    {
        public static void PerformActionAndLogExceptions(Action action)
        {
            try { action(); }
            catch (Exception ex) { Trace.WriteLine(ex.ToString(), "Exception"); }
        }

        public static void PerformActionAndLogExceptions<T>(Action<T> action, T argument)
        {
            try { action(argument); }
            catch (Exception ex) { Trace.WriteLine(ex.ToString(), "Exception"); }
        }
    }
}
