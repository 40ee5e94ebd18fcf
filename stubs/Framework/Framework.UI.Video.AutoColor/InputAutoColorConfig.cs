// Stand-in for the engine's auto colour settings of one input (outside code): plain state.
namespace Framework.UI.Video.AutoColor
{
    public class InputAutoColorConfig
    {
        public bool IsEnabled { get; set; }
        public bool Multicam { get; set; }
        public bool IsListenOnly { get; set; }
    }
}
