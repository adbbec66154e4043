/// <summary>
/// Quadratic easing a·t² + b·t that reaches 1 at t = 1. It starts at the given velocity b and ends
/// at 2 − b, so b = 0 gives t² ending at velocity 2.
/// </summary>
public class MotionQuadratic  : Motion
{
	private float _a;
	private float _b;
	
	public MotionQuadratic(float initialNormalizedVelocity)
	{
		_b = initialNormalizedVelocity;
		_a = 1 - _b;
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

        return _a * t * t + _b * t;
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

        return 2 * _a * t + _b;
    }
}
