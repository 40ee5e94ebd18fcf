// Stand-in for the engine's generated switcher physical input settings message (outside code).
namespace FrameWork.Data.Switcher.input_settings.Types
{
    public sealed class physical_input_type
    {
        public static class Types
        {
            public sealed class image_transform_type
            {
                public static class Types
                {
                    public enum rotation_type
                    {
                        video_rotation_type_degree_0,
                        video_rotation_type_degree_90,
                        video_rotation_type_degree_180,
                        video_rotation_type_degree_270,
                        video_rotation_type_flip_horizontal,
                        video_rotation_type_flip_vertical
                    }
                }
            }
        }
    }
}
