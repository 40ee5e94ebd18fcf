// Stand-in for the engine's network output configuration (outside code): plain state of this process.
using System.Collections.Generic;

namespace Framework.UI.Video.Network.Output
{
    public class Configuration : RootViewModel
    {
        public List<OutputSettings> Outputs { get; } = new List<OutputSettings>();

        public class OutputSettings
        {
            public bool IsEnabled { get; set; }
            public int PortNum { get; set; }
        }
    }
}
