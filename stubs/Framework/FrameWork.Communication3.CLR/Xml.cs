// Stand-in for the video engine's XML message (outside code).
using System;

namespace FrameWork.Communication3.CLR
{
    /// <summary>One XML message; Send hands it to the server registered under the name in this process.</summary>
    public class Xml : IDisposable
    {
        private readonly string data;

        public Xml(string data) { this.data = data; }

        public string GetDataString() { return data; }

        /// <summary>True when a server of that name received the message.</summary>
        public bool Send(string serverName) { return Server.Deliver(serverName, this); }

        public void Dispose() { }
    }
}
