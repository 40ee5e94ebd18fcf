// Stand-in for the framework's math helpers (outside code).
using System;

namespace Framework.UI
{
    public static class MathUtilities
    {
        /// <summary>The fraction in lowest terms (16/9 stays, 1920/1080 gives 16/9); a zero denominator is left as it is.</summary>
        public static Tuple<int, int> Simplify(Tuple<int, int> fraction)
        {
            int a = Math.Abs(fraction.Item1), b = Math.Abs(fraction.Item2);
            while (b != 0)
            {
                int t = a % b;
                a = b;
                b = t;
            }
            return a == 0 ? fraction : Tuple.Create(fraction.Item1 / a, fraction.Item2 / a);
        }
    }
}
