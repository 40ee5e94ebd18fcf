/*
 * Receives host advertisements and registers each advertised playlist host with
 * SharedPlaylistAccess. The Server endpoint is created only when the enable_shared_playlists
 * setting equals "true" exactly; otherwise no Server is created.
 */
using System;
using System.Xml;

using FrameWork.Communication3.CLR;

namespace Components.UI.DDR
{
   public class SharedPlaylistFinderReceiver : CommunicationsServerInterface
   {
      private Server m_fc3Server;

      public SharedPlaylistFinderReceiver()
      {
         // Equals is case-sensitive, so "True" leaves the feature off.
         string shared_playlists_enabled = FrameWork.Versions.CLR.Access.Setting("/features/enable_shared_playlists");
         if (shared_playlists_enabled.Equals("true"))
         {
            m_fc3Server = new Server("UI|sharedplaylist:receiver", this, false);
         }
      }

      /// <summary>
      /// Expects an advertisers root with server children carrying name and ip attributes, and
      /// ignores malformed XML or any other root. Each valid entry goes to AddPlaylistHost, which
      /// keeps a host that is already connected at the same address, so repeated advertisements of
      /// that host change nothing.
      /// </summary>
      public override void ProcessXml(Xml p_msg)
      {
         XmlDocument xmlMsgDoc = new XmlDocument();
         try
         {
            xmlMsgDoc.LoadXml(p_msg.GetDataString());
         }
         catch (Exception)
         {
            xmlMsgDoc = null;
         }
         if (xmlMsgDoc != null && xmlMsgDoc.InnerXml != null)
         {
            XmlNode root = xmlMsgDoc.SelectSingleNode("advertisers");

            if (root == null)
            {
               return;
            }

            XmlNodeList advertisers_list = root.SelectNodes("server");
            if (advertisers_list == null)
            {
               return;
            }
            
            foreach (XmlNode advertiser in advertisers_list)
            {
               if (advertiser != null)
               {
                  string machine_name = advertiser.Attributes.GetNamedItem("name").Value;
                  string machine_addr = advertiser.Attributes.GetNamedItem("ip").Value;

                  if (machine_name != null && machine_addr != null && machine_name.Length > 0 && machine_addr.Length > 6)
                  {
                     SharedPlaylistAccess.AddPlaylistHost(machine_name, machine_addr);
                  }
               }
            }
         }
      }
   }
}
