/// <summary>
/// Identity easing curve: Get clamps t to 0..1 and returns it, and velocity is always 1. Subclasses
/// replace both.
/// </summary>
public class Motion
{
    protected Motion()
    {
    }

    public virtual float Get(float t)
    {
        if (t > 1)
        {
            t = 1;
        }
        else if (t < 0)
        {
            t = 0;
        }

        return t;
    }

    public virtual float GetVelocity(float t)
    {
        return 1;
    }
} 
