// Stand-in for the engine's network output configuration (outside code): plain state of this process.
using System.Collections.Generic;

namespace Framework.UI.Video.Network.Output
{
    public class Configuration : RootViewModel
    {
        public List<OutputSettings> Outputs { get; } = new List<OutputSettings>();

        /// <summary>Adds a default item to the named list ("Outputs") and returns it.</summary>
        public object AddDefaultItemToList(string listName, object item = null)
        {
            if (listName != "Outputs")
                throw new System.ArgumentException("No list " + listName, nameof(listName));
            var output = item as OutputSettings ?? new OutputSettings();
            Outputs.Add(output);
            return output;
        }

        public class OutputSettings : Output
        {
            public bool IsEnabled { get; set; }
            public int PortNum { get; set; }
        }
    }
}
