using System.Windows.Media;

namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// How a monitor's scope draws its signal: in the source's own colours, or in one colour.
    /// </summary>
    public class ScopesWindow
    {
        /// <summary>
        /// A scope signal colour.
        /// </summary>
        public class ScopeColor
        {
            public ScopeColor(Color color)
            {
                NetColor = color;
            }

            public Color NetColor { get; }
        }

        public bool ShowSourceVideoColors { get; set; }

        public ScopeColor Color { get; set; } = new ScopeColor(Colors.White);
    }
}
