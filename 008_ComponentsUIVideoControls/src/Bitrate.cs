/*
 * Holds one integer; Equals and GetHashCode compare only Value.
 */
namespace Components.UI.VideoControls
{
    public sealed class Bitrate
    {
        public int Value { get; set; }

        public override bool Equals(object obj) { return obj is Bitrate other && other.Value == Value; }

        public override int GetHashCode() { return Value; }
    }
}
