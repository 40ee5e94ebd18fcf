// Stand-in for the switcher library's list of mappable hardware inputs (outside code): the engine's
// &lt;mappable_hardware_config&gt; children, plain state of this process.
using System.Collections.Generic;
using System.Xml.Linq;

namespace Components.UI.Switcher
{
    public class HwInputList
    {
        public static HwInputList Instance { get; } = new HwInputList();

        private readonly List<XElement> m_Inputs = new List<XElement>();

        public int Count => m_Inputs.Count;

        public void InitializeWithConfig(XElement mappableConfig)
        {
            m_Inputs.AddRange(mappableConfig.Elements());
        }
    }
}
