// Stand-in for the engine's external output settings (outside code): plain state of this process.
namespace Framework.UI.Video.External
{
    public class OutputSettings : RootViewModel
    {
        public OutputSettings(string path)
        {
            Path = path;
        }

        public string Path { get; }
        public GenlockSettings GenlockType { get; } = new GenlockSettings();

        public class GenlockSettings
        {
            public bool GenlockEnabled { get; set; }
        }
    }
}
