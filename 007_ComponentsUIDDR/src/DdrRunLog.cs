using Ionic.Zip;
using System;
using System.IO;
using System.Linq;

namespace Components.UI.DDR
{
    /// <summary>
    /// Appends to one log file per day under year and month folders, and on exit folds the folder's
    /// .log files into that month's zip.
    /// </summary>
    public class DdrRunLog
    {
        private String currentLogFilePath;
        private String currentDirectory;
        private String topDirectory;
        private String startYear;
        private String startMonth;
        private String startDay;
        private String monthLabel;

        private Object currentLogLock = new Object();
        /// <summary>
        /// The date is taken once at construction, so a session running past midnight keeps writing
        /// to its start day's file.
        /// </summary>
        private DateTime now = DateTime.Now;

        public DdrRunLog(String LogDirectory)
        {
            Config.SessionHandler.GetSessionHandler().SaveForExit += new EventHandler(OnSaveForExit);

            topDirectory = LogDirectory;
            startYear = now.ToString("yyyy");
            startMonth = now.ToString("MM");
            startDay = now.ToString("dd");
            // The label is the month number followed by the month name in parentheses, both from
            // the current culture.
            monthLabel = startMonth + " (" + now.ToString("MMMM)");
            currentDirectory = Path.Combine(LogDirectory, startYear, monthLabel) + Path.DirectorySeparatorChar;

            if (!Directory.Exists(currentDirectory))
            {
                Directory.CreateDirectory(currentDirectory);
            }
        
            // Create a new file to add lines to
            currentLogFilePath = currentDirectory + String.Format("{0}-{1}-{2}.log", startYear, startMonth, startDay);
        }

        private void OnSaveForExit(Object sender, EventArgs e)
        {
            try
            {
                // Find or create a zip file which represents the current month
                string zipPath = currentDirectory + monthLabel + ".zip";
                ZipFile zip;
                if (File.Exists(zipPath)) {
                    zip = ZipFile.Read(zipPath);
                } else {
                    zip = new ZipFile(zipPath);
                }
                // Find current log files that aren't in the zip
                var toBeZipped = Directory.GetFiles(currentDirectory, "*.log");
                foreach (string f in toBeZipped)
                {
                    string zippedFilePath = f;
                    UInt32 fileNum = 0;
                    // Find out if the file already exists in the zip folder
                    while (zip.Any(entry => string.Equals(entry.FileName, Path.GetFileName(zippedFilePath), StringComparison.OrdinalIgnoreCase)))
                    {
                        // Use an indexing rename scheme
                        zippedFilePath = String.Format("{0} ({1:00}).log", currentDirectory + Path.GetFileNameWithoutExtension(f), (++fileNum) + 1);
                    }

                    // We justed added an index, update our log file so we don't conflict when we add the file 
                    if (fileNum > 0)
                    {
                        File.Move(f, zippedFilePath);
                    }

                    // Add our new log to the zip
                    if (File.Exists(zippedFilePath))
                    {
                        zip.AddFile(zippedFilePath, "");
                    }
                }

                // Save the zip
                zip.Save();

                // Delete the old logs
                var leftoverLogs = Directory.EnumerateFiles(currentDirectory, "*.log");
                foreach (string f in leftoverLogs)
                {
                    File.Delete(f);
                }
            }
            catch {
                // Nothing to do
            }
        }

        public void WriteLineToLog(String LogString)
        {
            // The lock serialises appends from different threads. Opening the file per line lets
            // the exit zip step move or delete it.
            lock(currentLogLock) {
                try
                {
                    using (StreamWriter sw = File.AppendText(currentLogFilePath))
                    {
                        sw.WriteLine(LogString);
                    }
                }
                catch
                {
                    // nothing to do here
                }
            }
        }
    }
}
