// Stand-in for the services library's transcoding service (outside code).
namespace Components.UI.Services.Services
{
    public static class TranscoderService
    {
        public static bool IsInitialized { get; private set; }

        public static void Initialize()
        {
            IsInitialized = true;
        }
    }
}
