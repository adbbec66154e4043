/// <summary>
/// A Curvy spline interpolated as a Catmull-Rom curve through its control points.
/// </summary>
public class CatmullRomSpline : CurvySpline
{
}
