// Stand-in for the engine's settings of one network output (outside code): plain state.
namespace Framework.UI.Video.Network.Output
{
    public class Output
    {
        /// <summary>The output's name on the network.</summary>
        public string Id { get; set; }
        public string Label { get; set; }
        public bool HasBnc { get; set; }
        public bool HasHdmi { get; set; }
    }
}
