using UnityEngine;

/// <summary>
/// A cubic Bézier path through four points.
/// </summary>
public class PathBezier
{
    public Vector3 p0, p1, p2, p3;

    public PathBezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        this.p0 = p0;
        this.p1 = p1;
        this.p2 = p2;
        this.p3 = p3;
    }
}
