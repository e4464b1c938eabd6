// Stand-in for UnityEngine.Random (engine not available here): one System.Random that a test can reseed through Random.seed.
namespace UnityEngine
{
    public static class Random
    {
        static int _seed = 0;
        static System.Random _rng = new System.Random(0);

        // Setting the seed starts the sequence again, so runs repeat exactly.
        public static int seed
        {
            get { return _seed; }
            set { _seed = value; _rng = new System.Random(value); }
        }

        // A float in [0, 1], both ends included.
        public static float value
        {
            get { return (float)(_rng.Next() / (double)(int.MaxValue - 1)); }
        }

        // min and max both included.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // max excluded; returns min when max <= min.
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            return _rng.Next(min, max);
        }
    }
}
