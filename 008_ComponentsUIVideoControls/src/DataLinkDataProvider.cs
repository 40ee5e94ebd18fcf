using Framework.UI.Video.DataLink;

namespace Components.UI.VideoControls
{
    public class DataLinkDataProvider
    {
        /// <summary>Replaces every %key% that has a data-link value; other text, and keys without a value, stay as they are.</summary>
        public string GetFinalString(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            foreach (var pair in DataLinkStateData.GetDataLinkStateData().GetValues())
                text = text.Replace("%" + pair.Key + "%", pair.Value);
            return text;
        }
    }
}
