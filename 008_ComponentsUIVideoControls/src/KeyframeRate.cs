/*
 * Holds one integer; Equals and GetHashCode compare only Keyframes, so equal counts match.
 */
namespace Components.UI.VideoControls
{
    public sealed class KeyframeRate
    {
        public int Keyframes { get; set; }

        public override bool Equals(object obj) { return obj is KeyframeRate other && other.Keyframes == Keyframes; }

        public override int GetHashCode() { return Keyframes; }
    }
}
