using System;

namespace Components.UI.Ext
{
    /// <summary>
    /// A source that was remembered by name (from a saved session) has been found on the network.
    /// </summary>
    public class NDISourceAppearedArgs : EventArgs
    {
        public NDISourceAppearedArgs(string deserializedSource, NDISourceModel source)
        {
            DeserializedSource = deserializedSource;
            Source = source;
        }

        public string DeserializedSource { get; }
        public NDISourceModel Source { get; }
    }
}
