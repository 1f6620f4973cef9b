using System;

namespace Mivotor.Common.Plotting
{
    /// <summary>Comparisons of doubles within the precision of the plots.</summary>
    public static class Accuracy
    {
        public const double Epsilon = 1e-12;

        public static bool IsEpsilonZero(double value)
        {
            return Math.Abs(value) < Epsilon;
        }
    }
}
