using Components.UI.Services.Interfaces.Entities;
using Framework.UI.Localization;

namespace Components.UI.Ext
{
    public class ExternalSourceModel : ISourceBase
    {
        /// <summary>Source is an ordinary source; Disconnect (the "None" entry) and Silence are kept in every list.</summary>
        public enum TypeEnum
        {
            Source,
            Disconnect,
            Silence
        }

        public ExternalSourceModel(string name, string displayItemLabel)
        {
            Name = name;
            DisplayItemLabel = displayItemLabel;
            DisplayCategory = LocalizedString.GetStringResource("Local");
        }

        public string Name { get; set; }
        public string URL { get; set; }
        public TypeEnum Type { get; set; }
        public InputSourceType InputSourceType { get; protected set; }
        public bool IsFollow { get; set; }
        public bool Online { get; set; } = true;
        public string DisplayCategory { get; set; }
        /// <summary>Null when the entry sits directly in its category.</summary>
        public string SubDisplayCategory { get; set; }
        public string DisplayItemLabel { get; set; }
        public string WebControlUrl { get; set; }
        /// <summary>The audio input that this source feeds (null when none).</summary>
        public object CurrentAudioInput { get; set; }
    }
}
