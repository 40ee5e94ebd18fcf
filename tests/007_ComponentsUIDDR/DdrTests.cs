using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using Components.UI.Config;
using Components.UI.DDR;
using FrameWork.Communication3.CLR;
using FrameWork.Versions.CLR;
using Ionic.Zip;
using Xunit;

namespace Tests
{
    public class DdrTests
    {
        const string Playlists =
            "<playlists><playlist name=\"news\">" +
            "<clip name=\"open\" path=\"c:/open.mov\" start_time=\"1.5\" in_time=\"2\" out_time=\"10.25\" speed=\"1\"/>" +
            "<clip name=\"close\" path=\"c:/close.mov\"><keyframe pan=\"0.5\" tilt=\"-0.25\" zoom=\"2\" timecode=\"40\" time=\"00:00:01:15\"/></clip>" +
            "</playlist></playlists>";

        [Fact]
        public void AdvertisedHostServesItsPlaylistsAsClips()
        {
            var listener = new TcpListener(IPAddress.Loopback, 5951);
            listener.Start();
            string registered = null;
            var host = new Thread(() =>
            {
                using (var client = listener.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    var line = new StringBuilder();
                    // The loop reads one byte at a time until a newline or the end of the stream;
                    // the newline is not kept, and each byte becomes one char, so the compare
                    // below expects single-byte text.
                    int b;
                    while ((b = stream.ReadByte()) != -1 && b != '\n') line.Append((char)b);
                    registered = line.ToString();
                    var reply = Encoding.UTF8.GetBytes(Playlists + "\0");
                    stream.Write(reply, 0, reply.Length);
                    // Holds the connection three seconds after the reply before the using block
                    // closes it.
                    Thread.Sleep(3000);
                }
            }) { IsBackground = true };
            host.Start();

            string settings = Path.GetTempFileName();
            string oldSettings = Access.SettingsFile;
            try
            {
                File.WriteAllText(settings, "<settings><features><enable_shared_playlists>true</enable_shared_playlists></features></settings>");
                Access.SettingsFile = settings;
                // The receiver is built while the temporary settings, which turn on shared
                // playlists, are in force; they are put back at once, and again in finally if
                // anything throws first.
                new SharedPlaylistFinderReceiver();
                Access.SettingsFile = oldSettings;
                using (var msg = new Xml("<advertisers><server name=\"hostA\" ip=\"127.0.0.1\"/></advertisers>"))
                    Assert.True(msg.Send("UI|sharedplaylist:receiver"));

                var clips = SharedPlaylistAccess.GetPlaylistContents("hostA news");
                // Retries up to 50 times, sleeping 100 ms after each miss, about five seconds in
                // all, because the host answers on another thread.
                for (int i = 0; clips == null && i < 50; i++, Thread.Sleep(100))
                    clips = SharedPlaylistAccess.GetPlaylistContents("hostA", "news");

                Assert.Equal("<register name=\"3P_playlists\"/>", registered);
                Assert.Equal(new[] { "open", "close" }, clips.Select(c => c.Name));
                Assert.Equal(10.25, clips[0].OutTime);
                // The close clip has no in_time attribute, so -1 is what a missing time gives.
                Assert.Equal(-1, clips[1].InTime);
                var kf = Assert.Single(clips[1].Keyframes);
                Assert.Equal(-0.25, kf.Tilt);
                Assert.Equal("00:00:01:15", kf.RealTimecode);
                Assert.Null(SharedPlaylistAccess.GetPlaylistContents("hostA", "sports"));
            }
            finally
            {
                Access.SettingsFile = oldSettings;
                // The host list is static, so hostA is removed for later tests.
                SharedPlaylistAccess.RemovePlaylistHost("hostA");
                listener.Stop();
                File.Delete(settings);
            }

            // Numbers are read the same whatever the machine's culture.
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // German culture uses a comma as the decimal separator, so a culture-bound parse
                // of "1.5" would not give 1.5.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                var doc = new XmlDocument();
                doc.LoadXml(Playlists);
                Assert.Equal(1.5, new SharedPlaylistClip(doc.SelectSingleNode("//clip")).StartTime);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void RunLogIsZippedIntoTheMonthArchiveAtExit()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ddrlog_" + Guid.NewGuid().ToString("N"));
            try
            {
                var log = new DdrRunLog(dir);
                log.WriteLineToLog("clip started");
                // Expects exactly one folder below the root and one below that; the inner one is
                // the month folder.
                string month = Directory.GetDirectories(Directory.GetDirectories(dir).Single()).Single();
                // A log for a past day must be archived along with today's.
                File.WriteAllText(Path.Combine(month, "2000-01-01.log"), "left from a crash");

                SessionHandler.GetSessionHandler().TriggerSaveForExit();

                Assert.Empty(Directory.GetFiles(month, "*.log"));
                string zipPath = Directory.GetFiles(month, "*.zip").Single();
                Assert.Equal(Path.GetFileName(month) + ".zip", Path.GetFileName(zipPath));
                using (var zip = ZipFile.Read(zipPath))
                {
                    Assert.Equal(new[] { "2000-01-01.log", DateTime.Now.ToString("yyyy-MM-dd") + ".log" }, zip.Select(e => e.FileName).OrderBy(n => n));
                    var text = new MemoryStream();
                    zip[DateTime.Now.ToString("yyyy-MM-dd") + ".log"].Extract(text);
                    // Trim drops any whitespace around the logged line.
                    Assert.Equal("clip started", Encoding.UTF8.GetString(text.ToArray()).Trim());
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
