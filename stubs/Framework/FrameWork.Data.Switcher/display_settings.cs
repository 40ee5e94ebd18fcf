// Stand-in for the engine's generated display settings data types (outside code).
namespace FrameWork.Data.Switcher
{
    public class display_settings
    {
        public static class Types
        {
            public class scopes_visual_type
            {
                public static class Types
                {
                    public enum scopes_source_enum
                    {
                    }
                }
            }

            public class video_source_type
            {
                public static class Types
                {
                    public enum audio_source_enum
                    {
                        SOURCE_PLAYER = 2,
                        SOURCE_DDR_VIDEOPLAYER_EVICTABLE_WITH_AUDIO,
                        SOURCE_DDR_VIDEOPLAYER_UNEVICTABLE_WITH_AUDIO,
                        SOURCE_MEDIA_PLAYER,
                        SOURCE_LIVEBLANK,
                        SOURCE_DDR,
                        SOURCE_EXTERNAL_INPUT,
                        SOURCE_EXTERNAL_INPUT_2,
                        SOURCE_RECORDER,
                        SOURCE_SPORTS2_KEYER,
                        SOURCE_SPORTS2_KEYER_2
                    }
                }
            }
        }
    }
}
