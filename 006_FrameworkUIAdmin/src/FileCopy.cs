using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Media.Imaging;

namespace Framework.UI.Admin
{
    public static class FileCopy
    {
        public class CopyProgressEventArgs : EventArgs
        {
            public CopyProgressEventArgs(int percentage)
            {
                this.percentage = percentage;
            }

            public int percentage;
        }

        public class FileCopyCompletedEventArgs : EventArgs
        {
            public FileCopyCompletedEventArgs(bool successful)
            {
                Successful = successful;
            }

            public bool Successful { get; }
        }

        public delegate void FileCopyCompletedEventHandler(object sender, FileCopyCompletedEventArgs args);

        /// <summary>Copies a file in blocks, reporting progress; setting pbCancel to non-zero stops it.</summary>
        public class Robocopy
        {
            public int pbCancel;

            public event EventHandler<CopyProgressEventArgs> CopyProgress;
            public event FileCopyCompletedEventHandler FileCopyCompleted;

            public void CopyFile(string source, string destination)
            {
                bool ok = false;
                try
                {
                    using (var input = File.OpenRead(source))
                    using (var output = File.Create(destination))
                    {
                        var buffer = new byte[1 << 20];
                        long total = Math.Max(1, input.Length), done = 0;
                        int read;
                        while (pbCancel == 0 && (read = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, read);
                            done += read;
                            CopyProgress?.Invoke(this, new CopyProgressEventArgs((int)(done * 100 / total)));
                        }
                        ok = pbCancel == 0;
                    }
                }
                catch (IOException)
                {
                    ok = false;
                }
                catch (UnauthorizedAccessException)
                {
                    ok = false;
                }
                FileCopyCompleted?.Invoke(this, new FileCopyCompletedEventArgs(ok));
            }
        }

        /// <summary>Runs the transcoder program (Transcoder.exe beside the program) on a file.</summary>
        public class Transcoder
        {
            private Process m_Process;

            public Transcoder(bool isProRes)
            {
                IsProRes = isProRes;
            }

            public bool IsProRes { get; }

            /// <summary>False when the transcoder could not run or failed.</summary>
            public bool Start(string parameters, Action<double> progress, ProcessPriorityClass priority)
            {
                string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Transcoder.exe");
                if (!File.Exists(exe))
                    return false;
                m_Process = Process.Start(new ProcessStartInfo(exe, parameters) { UseShellExecute = false, CreateNoWindow = true });
                m_Process.PriorityClass = priority;
                m_Process.WaitForExit();
                progress(100);
                return m_Process.ExitCode == 0;
            }

            public void Stop()
            {
                if (m_Process != null && !m_Process.HasExited)
                    m_Process.Kill();
            }
        }

        /// <summary>Reads a media file's frames for a thumbnail (stills: the image itself).</summary>
        public class MediaContentReader
        {
            public MediaContentReader(string fileLocation)
            {
                FileLocation = fileLocation;
            }

            public string FileLocation { get; }
            public int Width { get; private set; }
            public int Height { get; private set; }
            public float CurrentFrame { get; private set; }
            public BitmapSource ThumbnailSource { get; private set; }

            public void UpdateCurrentFrame(float frame)
            {
                CurrentFrame = frame;
            }

            /// <summary>Makes the thumbnail; files it cannot decode leave it null.</summary>
            public void SetThumbnail(double frame)
            {
                try
                {
                    var decoder = BitmapDecoder.Create(new Uri(Path.GetFullPath(FileLocation)), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    ThumbnailSource = decoder.Frames[0];
                    Width = ThumbnailSource.PixelWidth;
                    Height = ThumbnailSource.PixelHeight;
                }
                catch (Exception)
                {
                    ThumbnailSource = null;
                }
            }

            public void ReleaseResources()
            {
                ThumbnailSource = null;
            }
        }
    }
}
