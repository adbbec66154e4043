/// <summary>
/// Cubic easing a·t³ + b·t² + c·t from 0 to 1. Since a + b + c = 1, the curve ends at 1, and its
/// velocity at both ends equals the given value; 0 gives 3t² − 2t³.
/// </summary>
public class MotionCubic  : Motion
{
    private float _a;
    private float _b;
    private float _c;

    public MotionCubic(float initialNormalizedVelocity)
    {
        // With a value of 1, both a and b are 0, giving the straight line t.
        _a = -2 + 2 * initialNormalizedVelocity;
        _b = 3 - 3 * initialNormalizedVelocity;
        _c = initialNormalizedVelocity;
    }

    public override float Get(float t)
    {
        if (t > 1)
        {
            t = 1;
        }
        else if (t < 0)
        {
            t = 0;
        }

        float squero = t * t;
        float cubic = squero * t;

        return _a * cubic + _b * squero + _c * t;
    }

    public override float GetVelocity(float t)
    {
        if (t > 1)
        {
            t = 1;
        }
        else if (t < 0)
        {
            t = 0;
        }

        // Derivative of Get, so at t=0 this returns the initial velocity _c.
        return 3 * _a * t * t + 2 * _b * t + _c;
    }
}
