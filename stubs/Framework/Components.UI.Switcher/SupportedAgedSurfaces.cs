// Stand-in for the switcher library's list of older control surfaces still supported (outside code).
using System.Xml.Linq;

namespace Components.UI.Switcher
{
    public static class SupportedAgedSurfaces
    {
        /// <summary>The loaded list; null before one was loaded.</summary>
        public static XElement Surfaces { get; private set; }

        public static void LoadAgedSurfaces(XElement surfaces)
        {
            Surfaces = surfaces;
        }
    }
}
