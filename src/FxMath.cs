/*
 * Fixed-point maths on plain ints with 12 fractional bits, so One is 4096 and 1.5 is 6144. Values
 * enter and leave through ToFixed and ToFloat. Mul and Div widen to long so the 12-bit scale can
 * be removed or added without losing the high bits. Sqrt runs Newton steps built on Div, and Sin
 * reads a per-degree table with linear steps in tenths of a degree. Cos, Tan, Asin, Atan and Atan2
 * are built from Sin, Sqrt and each other. The classes after FxMath are Unity attributes that hold
 * their constructor arguments.
 */
using System;
using UnityEngine;

/// <summary>
/// 	This struct models fixed point mathematics, internally based on signed int. 
/// </summary>
/// <remarks>
/// 	This is used to avoid floating point errors. 
/// </remarks>
public class FxMath
{
    public const int SHIFT	  = 12;

	/// <summary>
	/// + binds tighter than &lt;&lt;, so this is 1 &lt;&lt; 13, which is 8192, the fixed value of
	/// 2.0.
	/// </summary>
	public const int Two	  = 1 << SHIFT + 1;
	public const int One	  = 1 << SHIFT;
	public const int Half	  = One >> 1;
	public const int Quarter  = One >> 2;
	public const int Eighth   = One >> 3;
	public const int Zero	  = 0;
	
	/// <summary>
	/// One unit of headroom is kept at each end: MaxValueFx is 2147479551, about 524287.9998 as a
	/// float, and MinValueFx is -2147479552.
	/// </summary>
	public const int MaxValueFx  = int.MaxValue - One;
	public const float MaxValueFloat  = (float)MaxValueFx / One;
	public const int MinValueFx  = int.MinValue + One;
	/// <summary>
	/// The arithmetic shift floors, but MinValueFx is an exact multiple of One, so this is exactly
	/// -524287 with nothing lost.
	/// </summary>
	public const float MinValueFloat  = (float)(MinValueFx >> SHIFT);
	
	public const int RadToDeg	 = 234683;  // 180/PI
	/// <summary>
	/// PI_Half is 6434, PI_2 is 25736 and PI_OneDotHalf is 19302; Sin compares the angle with these
	/// values exactly.
	/// </summary>
	public const int PI		 	 = 12868;         
	public const int PI_Half	 = PI / 2;         
	public const int PI_2		 = PI * 2;
	private const int PI_OneDotHalf  = PI_Half * 3;
	
	#region shift
	/// <summary>
	/// Divides in double so the whole int range converts without rounding inside the division; only
	/// the final cast to float rounds.
	/// </summary>
	public static float ToFloat(int fx)
    {
        return (float)(fx / (double)One);
    }

    /// <summary>
    /// The arithmetic shift floors toward negative infinity: -0.5 (-2048) gives -1, not 0.
    /// </summary>
    public static int ToInt(int fx)
    {
        return (fx >> SHIFT);
    }

	public static int ToFixed(float fl)
	{
		// Scales in double and rounds to the nearest unit; Math.Round sends exact halves to the
		// even neighbour.
		return (int)Math.Round(fl * (double)One);
	}
	
	public static int DegToRadians(int degreesFx)
	{
		// Divides by the 180/π constant: 180 degrees (737280) gives 12867, one unit under PI,
		// because Div truncates.
		return Div(degreesFx, RadToDeg);
	}
	
	public static int RadToDegrees(int radiansFx)
	{
		return Mul(radiansFx, RadToDeg);
	}
	#endregion	
	
	/// <summary>
	/// PostDecimal is read as thousandths: FromParts(1, 500) is 4096 + 2048000 / 1000 = 6144, or
	/// 1.5. The fraction is added whatever the sign of PreDecimal, so (-1, 500) gives -2048.
	/// </summary>
	public static int FromParts( int PreDecimal, int PostDecimal )
	{
		int ret = ToFixed( PreDecimal ); 
		if (PostDecimal != 0)
		{
			ret += (ToFixed( PostDecimal ) / 1000);
		}
		
		return ret; 
	}
	
	public static int Mul(int a, int b)
	{
		// Widening to long keeps the full product before the 12-bit rescale. For example, 1.5 ×
		// 2.0 is 6144 × 8192 = 50331648, shifted to 12288 (3.0). Results beyond int range wrap in
		// the cast.
		return (int)(((long)a * b) >> SHIFT);
	}

	public static int Div( int a, int divisor )
	{
		// Shifting the dividend up first keeps 12 fractional bits in the quotient: Div(4096, 8192)
		// is 16777216 / 8192 = 2048 (0.5). Long division truncates toward zero, and a zero divisor
		// throws DivideByZeroException.
		return (int)((((long)a) << SHIFT) / divisor);
	}

	public static int Sqrt( int a, int numberOfIterations )
	{
        if (a < 0)
        {
            throw new ArithmeticException( "Input Error - less than zero" );
        }

        if (a == 0)
        {
            return 0;
        }

        // The first guess is (a + 1) / 2 in real terms, which is never below √a, and each step
        // averages ret with a / ret. For 4.0 (16384) the guesses run 10240, 8396, 8194, then 8192
        // (2.0).
        int ret = (a + One) >> 1;
		
		for( int i = 0; i < numberOfIterations; i++ )
		{
			ret = (ret + Div(a, ret)) >> 1;	
		}

        if (a < 0)
        {
            throw new ArithmeticException( "Overflow" );
        }

		return ret;
	}
	
	public static int Sqrt(int a)
	{
		// The first guess grows with a, so larger inputs start further from the root and get more
		// Newton steps: 8 steps up to 100, SHIFT (12) steps above it, and 16 steps above 1000.
		byte numberOfIterations = 8;
		
		if (a > 409600) // 100 in float
		{
			numberOfIterations = FxMath.SHIFT;
		}
		
		if (a > 4096000) // 1000 in float
		{
			numberOfIterations = 16;
		}

		return Sqrt(a, numberOfIterations);
	}

    #region Trigonometry

    public static int Sin( int i)
    {   
    	int  j  = 0; 
		
		// Negative angles are lifted by whole turns, one loop pass per turn. Values over PI_2 are
		// reduced by %, while PI_2 itself is left as it is.
		while (i < 0)
		{
			i +=  PI_2;
		}
		
		if( i> PI_2 )
		{
			i = i % PI_2;
		}
		
		// Angle in whole degrees, taken from the fixed point product of i and 180/π.
		int shifted = ToInt(Mul(i, RadToDeg));
		
        // Lookup the x value in the first 90 degrees.
        if (i != 0 && i != PI_Half && i != PI && i != PI_OneDotHalf && i != PI_2)
        {
			// j is the tenths-of-a-degree digit, and at exact quarter turns it stays 0. For i =
			// One (1 rad), Mul gives 234683, so shifted is 57 and j is 572 - 570 = 2.
			j = ToInt(Mul(i, RadToDeg) * 10) - shifted * 10;
        }
		
		// Tenths of a degree, folded into the first 90 degrees so that the mirrored quadrants
		// interpolate towards their own angle.
		int tenths = shifted * 10 + j;
		// Continuing the 1 rad example, tenths is 572, so this branch calls sin_lookup(57, 2). The
		// second quadrant is mirrored about 90 degrees, and the third and fourth quadrants are
		// negated mirrors.
		if (tenths <= 900)
        {
			return sin_lookup( tenths / 10,  tenths % 10 );
		}
		else if (tenths <= 1800)
        {
			return sin_lookup( (1800-tenths) / 10,  (1800-tenths) % 10 );
		}
		else if( tenths <= 2700 ) 
		{
			return -sin_lookup( (tenths-1800) / 10,  (tenths-1800) % 10 ); 
		}
		else
		{
			return -sin_lookup( (3600-tenths) / 10,  (3600-tenths) % 10 ); 	
		}
    }
	
    /// <summary>
    /// Interpolates linearly between neighbouring whole degrees. Div by the raw 10 and Mul by the
    /// raw j cancel each other's scaling, leaving step × j / 10: a step of 40 with j = 5 gives Div
    /// 16384, then Mul 20. Index 90, or a j of 0, returns the table entry itself.
    /// </summary>
    private static int sin_lookup(int i, int j)
    {
        if (j > 0 && j < 10 && i < 90)
        {
            return (int)SIN_TABLE[i] + 
				Mul( Div((int)(SIN_TABLE[i + 1] - SIN_TABLE[i]), 10), j );
        }
        else
        {
            return SIN_TABLE[i];
        }
    }
	
	public static int Cos( int i ) // int = frac range(-PI2,PI2)  
	{
		// Shifts by a quarter turn; Sin's own normalisation handles a sum that passes PI_2.
		return Sin( i + PI_Half );
	}
		
    [Obsolete( "This is WIP" )]
	public static int Tan(int i)
	{
        int cos = Cos(i);
        if (cos == 0)
        {
            // A zero cosine returns MinValueFx instead of dividing, whatever the sign of the sine.
            return MinValueFx; 
        }
        else
        {
            return Div(Sin(i), cos);
        }
	}

    public static int Asin(int F)
    {
        // Works on |F| and restores the sign at the end, using asin(-x) = -asin(x).
        bool f = F < 0;
        F = (int)Mathf.Abs(F);

        if (F > One)
        {
            throw new ArithmeticException("Bad Asin Input:" + FxMath.ToFloat(F));
        }

        // Horner evaluation of a polynomial in F. It shifts back to the 12-bit scale after each
        // multiply, so intermediates stay inside int for F up to One. The result times √(1 - F) is
        // taken from π/2, so at F = One the square root is 0 and the result is exactly PI_Half.
        int Hat2 = 35 * F;
        Hat2 = ((Hat2 - 599880) >> SHIFT) * F;
        Hat2 = ((Hat2 + 1420468) >> SHIFT) * F;
        Hat2 = ((Hat2 - 3592413) >> SHIFT) * F;
        Hat2 = (Hat2 + 26353447) >> SHIFT;
        int Hat = PI_Half - FxMath.Mul(Sqrt(One - F), Hat2);
        return f ? -Hat : Hat;
    }

    public static int Atan(int F)
    {
        // Uses atan(x) = asin(x / sqrt(1+x²)); past 1, atan(x) = ±π/2 - atan(1/x), as x² would overflow.
        if (Mathf.Abs(F) > One)
            return (F > 0 ? PI_Half : -PI_Half) - Atan(Div(One, F));
        // Direct branch: |F| ≤ One keeps Mul(F, F) small and the Asin argument below One. The
        // recursion above passes Div(One, F), whose size is at most One, so it lands here after
        // one level.
        return (FxMath.Asin(FxMath.Div(F, Sqrt(One + FxMath.Mul(F, F)))));
    }

    /// <summary>
    /// F1 is the y value and F2 the x value, matching the order of Mathf.Atan2 in the tests. Both
    /// being zero returns 0 before any division.
    /// </summary>
    public static int Atan2(int F1, int F2)
    {
        if (F2 == 0 && F1 == 0)
        {
            return 0;
        }
        // D is set to zero when F2 is 0 only to avoid the division; that branch does not read D.
        int D = F2 != 0 ? FxMath.Div(F1, F2) : 0;
        int Angle = 0;
        if (F2 > 0)
        {
            Angle = FxMath.Atan(D);
        }
        else if (F2 < 0)
        {
            // Left half-plane: the angle is π minus atan of |D|, negated when F1 is below the
            // axis, so the result's sign follows F1.
            if (F1 >= 0)
            {
                Angle = PI - Atan(Mathf.Abs(D));
            }
            else
            {
                Angle = -(FxMath.PI - FxMath.Atan(Mathf.Abs(D)));
            }
        }
        else
        {
            // On the y axis the angle is ±π/2, chosen by F1's sign.
            Angle = F1 >= 0 ? PI_Half : -PI_Half;
        }
        return Angle;
    }   
    #endregion

    /// <summary>
    /// Read by sin_lookup at whole-degree indices 0 through 90; index i + 1 is read only for i
    /// below 90.
    /// </summary>
    static int[] SIN_TABLE = {
                     0,
                    71,
                   142,
                   214,
                   285,
                   357,
                   428,
                   499,
                   570,
                   641,
                   711,
                   781,
                   851,
                   921,
                   990,
                  1060,
                  1128,
                  1197,
                  1265,
                  1333,
                  1400,
                  1468,
                  1534,
                  1600,
                  1665,
                  1730,
                  1795,
                  1859,
                  1922,
                  1985,
                  2048,
                  2109,
                  2170,
                  2230,
                  2290,
                  2349,
                  2407,
                  2464,
                  2521,
                  2577,
                  2632,
                  2686,
                  2740,
                  2793,
                  2845,
                  2896,
                  2946,
                  2995,
                  3043,
                  3091,
                  3137,
                  3183,
                  3227,
                  3271,
                  3313,
                  3355,
                  3395,
                  3434,
                  3473,
                  3510,
                  3547,
                  3582,
                  3616,
                  3649,
                  3681,
                  3712,
                  3741,
                  3770,
                  3797,
                  3823,
                  3849,
                  3872,
                  3895,
                  3917,
                  3937,
                  3956,
                  3974,
                  3991,
                  4006,
                  4020,
                  4033,
                  4045,
                  4056,
                  4065,
                  4073,
                  4080,
                  4086,
                  4090,
                  4093,
                  4095,
                  4096,
               };
 }


/// <summary>
/// Carries no arguments; it only tags a field.
/// </summary>
public class FxMathFloat : PropertyAttribute
{
    public FxMathFloat()
    {
    }
}


/// <summary>
/// Stores the min and max it is given as leftValue and rightValue.
/// </summary>
public class FxMathRange : PropertyAttribute
{
    public float leftValue;
    public float rightValue;

    public FxMathRange(float min, float max)
    {
        leftValue = min;
        rightValue = max;
    }
}

/// <summary>
/// Forwards every argument to IntegerAnimCurveAttribute's matching constructor and adds nothing of
/// its own.
/// </summary>
public class FxMathAnimCurveAttribute : IntegerAnimCurveAttribute
{
    public FxMathAnimCurveAttribute(float r, float g, float b) : base(r,g,b)
    {

    }

    public FxMathAnimCurveAttribute(float rangeTimeMin, float rangeTimeMax, float rangeValueMin, float rangeValueMax) : base(rangeTimeMin, rangeTimeMax, rangeValueMin, rangeValueMax)
    {
    }

    public FxMathAnimCurveAttribute(float r, float g, float b, float rangeTimeMin, float rangeTimeMax, float rangeValueMin, float rangeValueMax) : base (r,g,b, rangeTimeMin, rangeTimeMax, rangeValueMin, rangeValueMax)
    {

    }
}
