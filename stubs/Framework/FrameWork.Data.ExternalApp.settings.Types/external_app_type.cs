// Stand-in for the engine's external app settings record types (outside code).
namespace FrameWork.Data.ExternalApp.settings.Types
{
    public class external_app_type
    {
        public static class Types
        {
            public enum relearn_type_enum
            {
                None,
                DoRelearn
            }
        }
    }
}
