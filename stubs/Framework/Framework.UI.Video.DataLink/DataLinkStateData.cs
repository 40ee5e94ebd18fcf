// Stand-in for the engine's DataLink key/value state (outside code): plain state of this process.
using System.Collections.Generic;

namespace Framework.UI.Video.DataLink
{
    public class DataLinkStateData
    {
        private static readonly DataLinkStateData s_Instance = new DataLinkStateData();
        private readonly Dictionary<string, string> m_Values = new Dictionary<string, string>();

        public static DataLinkStateData GetDataLinkStateData()
        {
            return s_Instance;
        }

        public void SetValue(string key, string value)
        {
            lock (m_Values)
                m_Values[key] = value;
        }

        public void RemoveKey(string key)
        {
            lock (m_Values)
                m_Values.Remove(key);
        }

        /// <summary>A copy of the keys and values set so far.</summary>
        public Dictionary<string, string> GetValues()
        {
            lock (m_Values)
                return new Dictionary<string, string>(m_Values);
        }
    }
}
