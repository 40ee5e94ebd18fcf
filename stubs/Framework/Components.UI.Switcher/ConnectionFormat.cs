// Stand-in for the switcher library's output signal format (outside code).
namespace Components.UI.Switcher
{
    public struct ConnectionFormat
    {
        public string m_signal_type;
        public string m_aspectratio;
        public string m_connection_type;
        public string m_sample_rate;
        public string m_Friendly_Name;
        public bool m_isInterlaced;
        public bool m_isSD;

        /// <summary>The name a connection type is shown with ("sdi" gives "SDI").</summary>
        public static string GetConnectionTypeFirendlyName(string connectionType)
        {
            return (connectionType ?? string.Empty).ToUpperInvariant();
        }
    }
}
