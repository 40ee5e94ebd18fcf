// Stand-in for the framework's debouncer (outside code): runs an action once, a time after the last request,
// on the dispatcher of the thread that made it.
using System;
using System.Windows.Threading;

namespace Framework.UI
{
    public class DebounceDispatcher
    {
        private readonly Action m_Action;
        private DispatcherTimer m_Timer;

        public DebounceDispatcher()
        {
        }

        /// <param name="action">What Defer runs.</param>
        public DebounceDispatcher(Action action)
        {
            m_Action = action;
        }

        /// <summary>Runs the action given to the constructor once the delay passes with no newer Defer.</summary>
        public void Defer(TimeSpan delay)
        {
            Start(delay, _ => m_Action?.Invoke(), null, DispatcherPriority.Normal);
        }

        /// <summary>Runs the action (with the parameter) once the interval passes with no newer Debounce.</summary>
        public void Debounce(int intervalMs, Action<object> action, object parameter = null, DispatcherPriority priority = DispatcherPriority.ApplicationIdle)
        {
            Start(TimeSpan.FromMilliseconds(intervalMs), action, parameter, priority);
        }

        private void Start(TimeSpan delay, Action<object> action, object parameter, DispatcherPriority priority)
        {
            m_Timer?.Stop();
            m_Timer = new DispatcherTimer(delay, priority, (s, e) =>
            {
                ((DispatcherTimer)s).Stop();
                action(parameter);
            }, Dispatcher.CurrentDispatcher);
            m_Timer.Start();
        }
    }
}
