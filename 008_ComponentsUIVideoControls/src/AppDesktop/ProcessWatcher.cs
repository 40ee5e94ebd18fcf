/*
 * Polls the system process list every 500 ms and gives each registered application model the
 * processes whose names match its key, split on backslashes. Each model then updates, and a
 * window-focus check follows unless a model of the excluded category is registered. The timer
 * stops itself while a pass runs and is disposed at session exit.
 */
using Components.UI.Config;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;

namespace Components.UI.VideoControls.AppDesktop
{
    public static class ProcessWatcher
    {
        static bool _runAppFocusCheck = true;

        private static readonly Timer _watcher = new Timer(500);
        private static readonly ConcurrentBag<KeyValuePair<string, AppModel>> _appModels = new ConcurrentBag<KeyValuePair<string, AppModel>>();

        static ProcessWatcher()
        {
            SessionHandler.GetSessionHandler().SaveForExit += (s, e) => { _watcher.Dispose(); };
            _watcher.Elapsed += _watcher_Elapsed;
            _watcher.Start();
        }

        private static void _watcher_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The timer runs on thread-pool threads, so stopping it here keeps passes from
                // overlapping; the finally block restarts it.
                _watcher.Stop();

                Process[] procs = Process.GetProcesses(".");
                foreach (var kvp in _appModels)
                {
                    List<Process> tmp = new List<Process>();

                    string[] dependencies = kvp.Key.Split('\\');
                    foreach (string proc in dependencies)
                    {
                        // Each process is added once, even when several names in the key match it.
                        tmp.AddRange(procs.Where(x => x.ProcessName.Equals(proc) && !tmp.Contains(x)));
                    }
                    kvp.Value.SetProcesses(tmp);
                    kvp.Value.Update();
                }

                if (_runAppFocusCheck)
                {
                    WindowManager._CheckCurrentAppFocus();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            finally
            {
                // Once the exit handler has disposed the timer, restarting it throws
                // ObjectDisposedException, which ends polling quietly.
                try { _watcher.Start(); } catch (ObjectDisposedException) { }
            }
        }

        public static void RegisterAppModel(AppModel appModel)
        {
            _appModels.Add(new KeyValuePair<string, AppModel>(appModel.Name, appModel));
            // One registered model of the excluded category turns the focus check off, and it
            // stays off for the rest of the process.
            _runAppFocusCheck = !_appModels.Any(x => x.Value.Category.Equals("verdi"));
        }
    }
}
