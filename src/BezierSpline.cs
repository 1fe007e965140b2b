using UnityEngine;

/// <summary>
/// Cubic curves joined end to end: points holds 3n+1 entries and curve i uses points 3i to 3i+3.
/// t runs from 0 to 1 over the whole spline, each curve taking an equal share.
/// </summary>
public class BezierSpline : MonoBehaviour
{
    public Vector3[] points;
    // Set when the last point lies on the first, so the path closes on itself.
    public bool Loop;

    public Vector3 GetPoint(float t)
    {
        int i = CurveStart(ref t);
        return transform.TransformPoint(Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t));
    }

    public Vector3 GetVelocity(float t)
    {
        int i = CurveStart(ref t);
        return transform.TransformPoint(Bezier.GetFirstDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t)) - transform.position;
    }

    public Vector3 GetDirection(float t)
    {
        return GetVelocity(t).normalized;
    }

    /// <summary>
    /// Turns the spline's t into the first point of its curve and the t within that curve.
    /// </summary>
    int CurveStart(ref float t)
    {
        if (t >= 1f)
        {
            t = 1f;
            return points.Length - 4;
        }
        t = Mathf.Clamp01(t) * ((points.Length - 1) / 3);
        int curve = (int)t;
        t -= curve;
        return curve * 3;
    }
}
