// Stand-in for the video engine's messaging server (outside code): an in-process bus. A message sent to a
// name reaches the receiver of the server registered under that name in this process; the engine and its
// playback hear of each server that registers.
using System;
using System.Collections.Generic;

namespace FrameWork.Communication3.CLR
{
    public class Server : IDisposable
    {
        private static readonly Dictionary<string, CommunicationsServerInterface> servers = new Dictionary<string, CommunicationsServerInterface>();
        private readonly string name;

        public Server(string name, CommunicationsServerInterface receiver, bool local = false)
        {
            this.name = name;
            lock (servers) servers[name] = receiver;
            Engine.OnRegistered(name);
            PlaybackEngine.OnRegistered(name);
        }

        internal static bool IsRegistered(string name)
        {
            lock (servers) return servers.ContainsKey(name);
        }

        internal static bool Deliver(string name, Xml message)
        {
            CommunicationsServerInterface receiver;
            lock (servers)
                if (!servers.TryGetValue(name, out receiver))
                    return false;
            receiver.ProcessXml(message);
            return true;
        }

        public void Dispose()
        {
            lock (servers)
                if (servers.TryGetValue(name, out var receiver) && receiver != null)
                    servers.Remove(name);
        }
    }
}
