using System.Collections.Generic;
using Framework.UI.Video.Network.Output;
using Framework.UI.Video.Switcher.DisplaySettings;

namespace Modules.UI
{
    /// <summary>
    /// The live window's model: the engine's display settings and the network outputs that the
    /// engine's start-up configuration sorts by type (hardware inputs, media players, buffers, output clones).
    /// </summary>
    public class TcModel
    {
        public DisplaySettings DisplaySettings { get; } = new DisplaySettings("Switcher.display_settings", "Switcher.display_settings.UI");

        public List<Output> NetoutHwInputs { get; } = new List<Output>();
        public List<Output> NetoutDdrInputs { get; } = new List<Output>();
        public List<Output> NetoutBfrInputs { get; } = new List<Output>();
        public List<Output> NetOutOutputClones { get; } = new List<Output>();

        public bool IsSkypeTXOverlayEnabled { get; set; }
    }
}
