using System;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// Normally distributed random numbers (Box-Muller transform) from a System.Random source.
    /// </summary>
    public static class GaussianDistributesRandom
    {
        public static double NextGaussian(Random random, double mean, double standardDeviation)
        {
            // 1 - NextDouble() lies in (0, 1], so the logarithm is always defined.
            double u1 = 1.0 - random.NextDouble();
            double u2 = random.NextDouble();
            double standardNormal = Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Sin(2.0 * Math.PI * u2);
            return mean + standardDeviation * standardNormal;
        }
    }
}
