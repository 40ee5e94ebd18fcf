// Stand-in for the engine's remote source view models (outside code): plain state of this process.
using System.Collections.Generic;
using FrameWork.Data.RemoteSource;

namespace Framework.UI.Video
{
    public static class RemoteSource
    {
        /// <summary>The sources identified on the network (filled by whoever identifies them).</summary>
        public class IdentifySources : RootViewModel
        {
            public List<IdentifiedSource> Sources { get; } = new List<IdentifiedSource>();
        }

        public class IdentifiedSource
        {
            public string URL { get; set; }
            public identify_sources.Types.source_type.Types.source_category SourceType { get; set; }
        }
    }
}
