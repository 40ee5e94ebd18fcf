// Stand-in for the services library's audio source of one output (outside code).
namespace Components.UI.Services.Interfaces.Entities
{
    public class OutputAudioConfig2
    {
        public OutputAudioConfig2(string outputName, string audioSource, bool enabled)
        {
            OutputName = outputName;
            AudioSource = audioSource;
            Enabled = enabled;
        }

        public string OutputName { get; }
        public string AudioSource { get; }
        /// <summary>Whether the output is on (for mix-minus: whether mix-minus is on).</summary>
        public bool Enabled { get; }
    }
}
