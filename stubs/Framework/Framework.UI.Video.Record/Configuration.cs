// Stand-in for the engine's record configuration (outside code): its recorders are plain state of this process.
using System;
using System.Collections.Generic;

namespace Framework.UI.Video.Record
{
    public class Configuration : RootViewModel
    {
        public List<Recorder> Recorders { get; } = new List<Recorder>();

        public object AddDefaultItemToList(string listName, object item = null)
        {
            if (listName != "Recorders")
                throw new ArgumentException("No list " + listName, nameof(listName));
            var recorder = item as Recorder ?? new Recorder();
            Recorders.Add(recorder);
            return recorder;
        }

        public class Recorder
        {
            /// <summary>Where it records; empty when not set.</summary>
            public string Path { get; set; } = string.Empty;
            public bool CanRecord { get; set; } = true;
            public bool IsRecording { get; set; }
        }
    }
}
