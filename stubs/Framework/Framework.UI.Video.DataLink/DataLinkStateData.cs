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

        /// <summary>The key's value; null when it is not set.</summary>
        public string GetValue(string key)
        {
            lock (m_Values)
            {
                string value;
                return m_Values.TryGetValue(key, out value) ? value : null;
            }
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
    }
}
