using System;
using System.Collections.Concurrent;

namespace Components.UI.VideoControls
{
    public class DataLinkDataProvider
    {
        /// <summary>The data-link values by key (without the % signs), as the program sets them.</summary>
        public static ConcurrentDictionary<string, string> Values { get; } = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Replaces every %key% that has a value; other text, and keys without a value, stay as they are.</summary>
        public string GetFinalString(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            foreach (var pair in Values)
                text = text.Replace("%" + pair.Key + "%", pair.Value);
            return text;
        }
    }
}
