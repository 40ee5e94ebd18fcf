namespace Components.UI.Ext
{
    public class ExternalInputModel : ExternalSourceModel
    {
        public ExternalInputModel(string name, string displayName, bool online, object extInput) : base(name, displayName)
        {
            Online = online;
            ExtInput = extInput;
            InputSourceType = InputSourceType.ExtSource;
        }

        /// <summary>The engine's input entry behind this source.</summary>
        public object ExtInput { get; }
        public bool IsVideoSource { get; set; }
        /// <summary>The switcher input it is configured on.</summary>
        public int InputNum { get; set; }
        /// <summary>The engine's video input it currently feeds (a Framework.UI.Video.External.Input), null when none.</summary>
        public object CurrentVideoInput { get; set; }
    }
}
