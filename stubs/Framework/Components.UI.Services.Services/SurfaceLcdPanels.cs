// Stand-in for the services library's LCD panels of a control surface (outside code): the text per strip is plain state.
using System.Collections.Generic;

namespace Components.UI.Services.Services
{
    public class SurfaceLcdPanels
    {
        public Dictionary<int, List<string>> TextByStrip { get; } = new Dictionary<int, List<string>>();
        public List<int> StripsSent { get; } = new List<int>();

        public void FillByStripFromList(int strip, List<string> names)
        {
            TextByStrip[strip] = names;
        }

        public void SendLCDStateForStrip(int strip)
        {
            StripsSent.Add(strip);
        }
    }
}
