// Stand-in for the video controls' key-frame interval option, in seconds (outside work in Components.UI.VideoControls).
namespace Components.UI.VideoControls
{
    public sealed class KeyframeRate
    {
        public int Keyframes { get; set; }

        public override bool Equals(object obj) { return obj is KeyframeRate other && other.Keyframes == Keyframes; }

        public override int GetHashCode() { return Keyframes; }
    }
}
