/*
 * Holds one TCP connection to a playlist host, registers for playlist updates and caches the
 * playlist names and clips the host sends back. The constructor calls RefreshData once, then
 * starts a background task that retries it until a message with a playlists root has been parsed.
 * RefreshData connects, sends the register message and starts a read loop; each read continuation
 * splits incoming bytes at zero bytes into messages, parses each as XML and replaces the cache.
 * When the host closes the stream, the client tears down its connection and removes itself from
 * SharedPlaylistAccess.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace Components.UI.DDR
{
   internal class SharedPlaylistClient : IDisposable
   {
      /// <summary>
      /// Bytes of the message being assembled; they persist across reads because one message can
      /// span several 1024-byte reads.
      /// </summary>
      private List<byte> m_completeMsg = new List<byte>();
      private byte[] m_buffer = new byte[1024];

      private TcpClient m_tcpClient;
      private const int m_serverPort = 5951;
      private NetworkStream m_networkStream;
      /// <summary>
      /// Set once a playlists reply has been parsed; it ends the retry task started in the
      /// constructor.
      /// </summary>
      private bool m_hasRegistered;
      private ConcurrentDictionary<string, List<SharedPlaylistClip>> m_playlistClips;
      private List<string> m_playlistNames;

      public SharedPlaylistClient(string name, IPAddress ip_addr)
      {
         MachineName = name;
         MachineAddress = ip_addr;
         m_playlistClips = new ConcurrentDictionary<string, List<SharedPlaylistClip>>();
         m_playlistNames = new List<string>();
         RefreshData();
         // First retry after one second, then every five; each attempt does nothing while a stream
         // is open, so it only reconnects after a failed or torn-down connection.
         Task.Run(() =>
         {
            Thread.Sleep(1000);
            while (!m_hasRegistered)
            {
               RefreshData();
               Thread.Sleep(5000);
            }
         });
      }

      public string MachineName { get; }
      public IPAddress MachineAddress { get; }

      /// <summary>
      /// Returns the live list, which ProcessPayload clears and refills on the read thread.
      /// </summary>
      public List<string> PlaylistNames
      {
         get { return m_playlistNames; }
      }

      public List<SharedPlaylistClip> PlaylistClips(string playlist_name)
      {
         List<SharedPlaylistClip> clips;
         if (m_playlistClips.TryGetValue(playlist_name, out clips))
         {
            return clips;
         }
         return null;
      }

      public bool Connected
      {
         get
         {
            if (m_tcpClient == null)
            {
               return false;
            }
            return m_tcpClient.Connected;
         }
      }

      /// <summary>
      /// Does nothing while a stream exists. The stream must be stored before RegisterPlaylist,
      /// because AddSendMsg sends nothing while it is null, and the read loop starts last on that
      /// same stream.
      /// </summary>
      public void RefreshData()
      {
         if (m_networkStream != null)
         {
            return;
         }

         if(CreateTcpClientConnection() == false)
         {
            return;
         }

         m_networkStream = m_tcpClient.GetStream();
         if (m_networkStream == null || m_networkStream.CanRead == false || m_networkStream.CanWrite == false)
         {
            DestroyTcpClientConnection();
            return;
         }

         RegisterPlaylist();
         DoReadAsync(m_buffer);
      }

      /// <summary>
      /// Creates the TcpClient on first use and reuses it on later attempts; each connect waits at
      /// most 500 ms, and the result is whatever Connected reports afterwards, so a connect still
      /// pending after the wait counts as a failure.
      /// </summary>
      private bool CreateTcpClientConnection()
      {
         if (m_tcpClient == null)
         {
            try
            {
               m_tcpClient = new TcpClient();
               m_tcpClient.ConnectAsync(MachineAddress, m_serverPort).Wait(500);
            }
            catch
            {
               return false;
            }
         }
         else if (m_tcpClient.Connected == false)
         {
            try
            {
               m_tcpClient.ConnectAsync(MachineAddress, m_serverPort).Wait(500);
            }
            catch
            {
               return false;
            }
         }
         return m_tcpClient.Connected;
      }

      /// <summary>
      /// Nulling both fields lets a later RefreshData reconnect from scratch and stops
      /// OnReadCompleted from issuing another read.
      /// </summary>
      public void DestroyTcpClientConnection()
      {
         if (m_tcpClient != null)
         {
            m_tcpClient.Close();
         }

         if (m_networkStream != null)
         {
            m_networkStream.Close();
         }

         m_tcpClient = null;
         m_networkStream = null;
      }

      private void RegisterPlaylist()
      {
         string registration_message = "<register name=\"3P_playlists\"/>\n";
         AddSendMsg(registration_message);
      }

      private void UnregisterPlaylist()
      {
         string unregistration_message = "<unregister name=\"3P_playlists\"/>\n";
         AddSendMsg(unregistration_message);
      }

      /// <summary>
      /// Drops the message without error when there is no open stream.
      /// </summary>
      public void AddSendMsg(string message)
      {
         if (m_networkStream != null)
         {
            SendMsg(m_networkStream, message);
         }
      }

      /// <summary>
      /// Encoding.ASCII turns characters outside its range into '?'; the write is asynchronous and
      /// any exception from starting it is swallowed.
      /// </summary>
      protected void SendMsg(NetworkStream stream, string msg)
      {
         try
         {
            var buffer = Encoding.ASCII.GetBytes(msg.ToCharArray(), 0, msg.Length);
            stream.BeginWrite(buffer, 0, buffer.Length, OnWriteCompleted, buffer);
         }
         catch (Exception)
         {
         }
      }

      private void OnWriteCompleted(IAsyncResult ar)
      {
         try
         {
            if (m_networkStream != null)
            {
               m_networkStream.EndWrite(ar);
            }
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// The continuation runs only when the read completes normally, so a faulted or cancelled
      /// read ends the loop; the same buffer is reused for every read.
      /// </summary>
      private void DoReadAsync(byte[] byteBuffer)
      {
         try
         {
            m_networkStream.ReadAsync(byteBuffer, 0, byteBuffer.Length).ContinueWith(
               (task, bytes) =>
               {
                  OnReadCompleted((byte[])bytes, task.Result);
               }, byteBuffer, TaskContinuationOptions.OnlyOnRanToCompletion);
         }
         catch(Exception)
         {
         }
      }

      /// <summary>
      /// A zero-length read means the host closed the connection.
      /// </summary>
      private void OnReadCompleted(byte[] byteBuffer, int length)
      {
         if (length == 0)
         {
            DestroyTcpClientConnection();
            SharedPlaylistAccess.RemovePlaylistHost(MachineName);
            return;
         }

         // Each zero byte ends one message. Example: reading "<a/>\0<b" processes "<a/>" and keeps
         // "<b" in m_completeMsg for the next read.
         for (int index = 0; (index != length); index++)
         {
            if (byteBuffer[index] == (byte)0)
            {
               string cmd = Encoding.UTF8.GetString(m_completeMsg.ToArray());
               ProcessPayload(cmd);
               m_completeMsg.Clear();
            }
            else
            {
               m_completeMsg.Add(byteBuffer[index]);
            }
         }

         // Issues the next read only while the connection has not been torn down.
         if (m_networkStream != null)
         {
            DoReadAsync(byteBuffer);
         }
      }

      /// <summary>
      /// Ignores text that is not XML or whose root is not playlists; a valid reply replaces the
      /// whole cache and keeps only playlists with a non-empty name.
      /// </summary>
      private void ProcessPayload(string command)
      {
         XmlDocument xmlMsgDoc = new XmlDocument();
         try
         {
            xmlMsgDoc.LoadXml(command);
         }
         catch (Exception)
         {
            xmlMsgDoc = null;
         }
         if (xmlMsgDoc != null && xmlMsgDoc.InnerXml != null)
         {
            XmlNode root = xmlMsgDoc.SelectSingleNode("playlists");

            if (root == null)
            {
               return;
            }

            // Set before the contents are read, so even a reply with no playlists stops the retry
            // task.
            m_hasRegistered = true;

            XmlNodeList playlist_list = root.SelectNodes("playlist");
            if (playlist_list == null)
            {
               return;
            }

            // Clearing both collections means a playlist the host no longer lists disappears from
            // the cache.
            m_playlistClips.Clear();
            m_playlistNames.Clear();

            foreach (XmlNode playlist in playlist_list)
            {
               if (playlist != null)
               {
                  string playlist_name = playlist.Attributes.GetNamedItem("name").Value;
                  XmlNodeList clip_list = playlist.SelectNodes("clip");

                  if (clip_list != null && playlist_name.Length != 0)
                  {
                     List<SharedPlaylistClip> playlist_clips = new List<SharedPlaylistClip>();
                     foreach (XmlNode clip in clip_list)
                     {
                        playlist_clips.Add(new SharedPlaylistClip(clip));
                     }
                     // A repeated playlist name overwrites its clips but is added to
                     // m_playlistNames a second time.
                     m_playlistClips[playlist_name] = playlist_clips;
                     m_playlistNames.Add(playlist_name);
                  }
               }
            }
         }
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Closes only the TcpClient; once _Disposed is set, later calls do nothing.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
         if (_Disposed == false)
         {
            if (disposing == true)
            {
               if (m_tcpClient != null)
               {
                  m_tcpClient.Close();
                  m_tcpClient = null;
               }
            }
            _Disposed = true;
         }
      }

      private bool _Disposed = false;
   }
}
