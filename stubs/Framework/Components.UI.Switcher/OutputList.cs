// Stand-in for the switcher library's list of outputs (outside code): plain state of this process.
using System.Collections.ObjectModel;

namespace Components.UI.Switcher
{
    public class OutputList : ObservableCollection<OutputList.Output>
    {
        public static OutputList Instance { get; } = new OutputList();

        public class Output
        {
            public string DisplayName { get; set; }
        }
    
        /// <summary>Adds empty outputs until the index exists.</summary>
        public void GrowToIndex(int index)
        {
            while (Count <= index)
                Add(new Output());
        }
}
}
