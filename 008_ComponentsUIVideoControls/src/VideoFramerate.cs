/*
 * Holds an immutable rational frame rate. Equality needs both parts equal, so 60/2 and 30/1
 * differ. The hash is Numerator * 31 + Denominator; for example, 30000/1001 gives 931001.
 */
namespace Components.UI.VideoControls
{
    public sealed class VideoFramerate
    {
        public int Numerator { get; }
        public int Denominator { get; }

        public VideoFramerate(int numerator, int denominator)
        {
            Numerator = numerator;
            Denominator = denominator;
        }

        public override bool Equals(object obj)
        {
            var other = obj as VideoFramerate;
            return other != null && other.Numerator == Numerator && other.Denominator == Denominator;
        }

        public override int GetHashCode()
        {
            return Numerator * 31 + Denominator;
        }
    }
}
