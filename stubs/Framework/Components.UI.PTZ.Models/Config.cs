// Stand-in for the PTZ library's settings (outside code): the cameras, by switcher input number.
using System.Collections.Generic;

namespace Components.UI.PTZ.Models
{
    public class Config
    {
        public static Config Singleton { get; } = new Config();

        public List<Camera> Cameras { get; } = new List<Camera>();
    }
}
