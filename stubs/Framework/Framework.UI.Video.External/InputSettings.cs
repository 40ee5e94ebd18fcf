// Stand-in for the engine's external input settings (outside code): the inputs it lists are plain state.
using System.Collections.Generic;

namespace Framework.UI.Video.External
{
    public class InputSettings : RootViewModel
    {
        public InputSettings(string path)
        {
            Path = path;
        }

        public string Path { get; }
        public List<VideoInput> VideoInputs { get; } = new List<VideoInput>();
        public List<AudioInput> AudioInputs { get; } = new List<AudioInput>();
    }
}
