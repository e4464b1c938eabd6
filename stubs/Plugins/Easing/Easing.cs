// Replaces the Easing helper library (Robert Penner's easing equations, global class Easing): only the quartic
// curves the callers use. k runs from 0 to 1.
public static class Easing
{
    public static class Quartic
    {
        public static float easeIn(float k)
        {
            return k * k * k * k;
        }

        public static float easeInOut(float k)
        {
            k *= 2f;
            if (k < 1f) return 0.5f * k * k * k * k;
            k -= 2f;
            return -0.5f * (k * k * k * k - 2f);
        }
    }
}
