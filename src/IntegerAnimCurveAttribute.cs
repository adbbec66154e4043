using UnityEngine;

/// <summary>
/// Marks an AnimationCurve field for the inspector: the colour its curve is drawn in and the time
/// and value ranges it is drawn over.
/// </summary>
public class IntegerAnimCurveAttribute : PropertyAttribute
{
	public Color color = Color.green;
	public Rect range = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

	public IntegerAnimCurveAttribute(float r, float g, float b)
	{
		color = new Color(r, g, b);
	}

	public IntegerAnimCurveAttribute(float rangeTimeMin, float rangeTimeMax, float rangeValueMin, float rangeValueMax)
	{
		range = new Rect(rangeTimeMin, rangeValueMin, rangeTimeMax - rangeTimeMin, rangeValueMax - rangeValueMin);
	}

	public IntegerAnimCurveAttribute(float r, float g, float b, float rangeTimeMin, float rangeTimeMax, float rangeValueMin, float rangeValueMax)
		: this(rangeTimeMin, rangeTimeMax, rangeValueMin, rangeValueMax)
	{
		color = new Color(r, g, b);
	}
}
