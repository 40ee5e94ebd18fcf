/*
 * Keeps one process-wide registry of playlist host connections keyed by machine name, and lets the
 * UI build a menu of their playlists and look up a playlist's clips. Hosts enter through
 * AddPlaylistHost, called by the discovery receiver, and leave through RemovePlaylistHost, called
 * by a client whose host closes the connection. PopulateMenu tags each playlist item with the
 * machine name and playlist name joined by a space, and the single-argument GetPlaylistContents
 * splits that tag at the first space, so the round trip works only for machine names without
 * spaces. Entries are removed from read continuations on other threads while the UI may be
 * enumerating, which the concurrent dictionary allows.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.DDR
{
   public sealed class SharedPlaylistAccess
   {
      /// <summary>
      /// Created eagerly; the private constructor makes this the only instance, and every static
      /// method works through it.
      /// </summary>
      private static readonly SharedPlaylistAccess ms_instance = new SharedPlaylistAccess();

      ConcurrentDictionary<string, SharedPlaylistClient> m_playlistClients;

      private SharedPlaylistAccess()
      {
         m_playlistClients = new ConcurrentDictionary<string, SharedPlaylistClient>();
      }

      public static SharedPlaylistAccess Instance
      {
         get { return ms_instance; }
      }

      /// <summary>
      /// Rebuilds rootMenu from scratch with one submenu per connected host, holding one clickable
      /// item per playlist, or a single placeholder item when the host has reported none;
      /// disconnected hosts are skipped. The placeholder also gets clickHandler but has no Tag, so
      /// the handler sees a null Tag for it.
      /// </summary>
      public static void PopulateMenu(MenuItem rootMenu, RoutedEventHandler clickHandler)
      {
         rootMenu.Items.Clear();
         foreach(var playlistClient in ms_instance.m_playlistClients)
         {
            if(playlistClient.Value.Connected)
            {
               List<string> playlist_names = playlistClient.Value.PlaylistNames;

               if (playlist_names == null || playlist_names.Count == 0)
               {
                  MenuItem machineMenu = new MenuItem();
                  machineMenu.Header = playlistClient.Key;
                  MenuItem noPlaylistsMenu = new MenuItem();
                  noPlaylistsMenu.Click += clickHandler;
                  noPlaylistsMenu.Header = "No Playlists Available";
                  machineMenu.Items.Add(noPlaylistsMenu);
                  rootMenu.Items.Add(machineMenu);
               }
               else
               {
                  MenuItem machineMenu = new MenuItem();
                  machineMenu.Header = playlistClient.Key;
                  foreach (var playlist in playlist_names)
                  {
                     MenuItem playlistMenu = new MenuItem();
                     playlistMenu.Click += clickHandler;
                     playlistMenu.Header = playlist;
                     // Example: host "studio1" with playlist "Main Show" gets the Tag "studio1
                     // Main Show", which GetPlaylistContents(string) splits back into "studio1"
                     // and "Main Show".
                     playlistMenu.Tag = playlistClient.Key + " " + playlist;
                     machineMenu.Items.Add(playlistMenu);
                  }
                  rootMenu.Items.Add(machineMenu);
               }
            }
         }

         // Reached when no host is connected; this placeholder has no click handler.
         if (rootMenu.Items.Count == 0)
         {
            MenuItem noMachineMenu = new MenuItem();
            noMachineMenu.Header = "No Playlist Hosts Found";
            rootMenu.Items.Add(noMachineMenu);
         }
      }

      /// <summary>
      /// Returns null for a null or empty argument or an unknown machine; otherwise returns what
      /// the client holds for that playlist, which is also null for an unknown playlist name.
      /// </summary>
      public static List<SharedPlaylistClip> GetPlaylistContents(string machine, string playlist)
      {
         if (machine == null || machine.Length == 0 || playlist == null || playlist.Length == 0)
         {
            return null;
         }
         SharedPlaylistClient playlist_client;
         if (ms_instance.m_playlistClients.TryGetValue(machine, out playlist_client))
         {
            return playlist_client.PlaylistClips(playlist);
         }
         return null;
      }

      public static List<SharedPlaylistClip> GetPlaylistContents(string playlist_ident)
      {
         // An index below 2 rejects a tag with no space (-1) and a machine part of zero or one
         // characters.
         int idx = playlist_ident.IndexOf(" ");
         if (idx < 2)
         {
            return null;
         }
         SharedPlaylistClient playlist_client;
         if (ms_instance.m_playlistClients.TryGetValue(playlist_ident.Substring(0, idx), out playlist_client))
         {
            return playlist_client.PlaylistClips(playlist_ident.Substring(idx+1));
         }
         return null;
      }

      /// <summary>
      /// An existing entry is replaced unless it is connected and already at the same address.
      /// Constructing the client tries to connect at once, so this call can block briefly, and
      /// IPAddress.Parse throws to the caller on a malformed address.
      /// </summary>
      public static void AddPlaylistHost(string machine_name, string machine_ip)
      {
         if (machine_name.Length > 0 && machine_ip.Length > 6)
         {
            SharedPlaylistClient playlistClient;
            if (ms_instance.m_playlistClients.TryGetValue(machine_name, out playlistClient))
            {
               if (playlistClient.Connected && playlistClient.MachineAddress.Equals(IPAddress.Parse(machine_ip)))
               {
                  return;
               }
            }
            ms_instance.m_playlistClients[machine_name] = new SharedPlaylistClient(machine_name, IPAddress.Parse(machine_ip));
         }
      }

      public static void RemovePlaylistHost(string machine_name)
      {
         SharedPlaylistClient playlistClient;
         if (!ms_instance.m_playlistClients.TryGetValue(machine_name, out playlistClient))
         {
            return;
         }
         // Nulling the client's stream first means its read loop issues no further reads.
         playlistClient.DestroyTcpClientConnection();
         ms_instance.m_playlistClients.TryRemove(machine_name, out playlistClient);
      }
   }
}
