// Stand-in for Unity's UnityEngine.Random (seedable pseudo-random numbers).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // A reset engine draws the same numbers each time, so a run can be repeated.
        internal static void ResetState() { rng = new System.Random(20261213); }

        /// <summary>A float in [0,1] inclusive.</summary>
        public static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }

        /// <summary>A float in [min,max] inclusive.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>An int in [min,max) (max exclusive; returns min when max &lt;= min).</summary>
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            return (int)(min + (long)(rng.NextDouble() * ((long)max - min)));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = rng.NextDouble() * System.Math.PI * 2.0;
                double radius = System.Math.Sqrt(rng.NextDouble());
                return new Vector2((float)(System.Math.Cos(angle) * radius), (float)(System.Math.Sin(angle) * radius));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = rng.NextDouble() * 2.0 - 1.0;
                double angle = rng.NextDouble() * System.Math.PI * 2.0;
                double r = System.Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(r * System.Math.Cos(angle)), (float)(r * System.Math.Sin(angle)), (float)z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * (float)System.Math.Pow(rng.NextDouble(), 1.0 / 3.0); }
        }

    }
}
