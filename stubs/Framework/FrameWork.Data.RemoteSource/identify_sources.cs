// Stand-in for the engine's generated remote source identification message (outside code).
namespace FrameWork.Data.RemoteSource
{
    public sealed class identify_sources
    {
        public static class Types
        {
            public sealed class source_type
            {
                public static class Types
                {
                    public enum source_category
                    {
                        SENDER = 1
                    }
                }
            }
        }
    }
}
