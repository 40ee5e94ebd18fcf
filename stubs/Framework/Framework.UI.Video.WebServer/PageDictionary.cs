// Stand-in for the built-in web server's page table (outside code): pages are kept in memory and can be read back.
using System;
using System.Collections.Generic;

namespace Framework.UI.Video.WebServer
{
    public class PageDictionary : IDisposable
    {
        private static readonly Dictionary<string, string> s_Pages = new Dictionary<string, string>();

        /// <summary>Publishes the page under the name (replacing what was there).</summary>
        public void UpdatePage(string name, string content)
        {
            lock (s_Pages)
                s_Pages[name] = content;
        }

        /// <summary>The page published under the name; null when there is none.</summary>
        public static string GetPage(string name)
        {
            lock (s_Pages)
            {
                string content;
                return s_Pages.TryGetValue(name, out content) ? content : null;
            }
        }

        public void Dispose()
        {
        }
    }
}
