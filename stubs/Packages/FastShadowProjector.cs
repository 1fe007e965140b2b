// Stand-in for the Fast Shadow Projector package: the shadow switch it holds, and the real
// geometry of where three planes meet.
using UnityEngine;

public class GlobalProjectorManager
{
    static GlobalProjectorManager instance;
    public bool ShadowsOn { get; set; } = true;
    public static GlobalProjectorManager Get() => instance ??= new GlobalProjectorManager();
}

namespace FastShadowProjector
{
    public static class FSPUtils
    {
        /// <summary>The point on all three planes: the solution of n.p + d = 0 for each.</summary>
        public static Vector3 Get3PlaneConcurrencePoint(Plane a, Plane b, Plane c)
        {
            Vector3 bc = Vector3.Cross(b.normal, c.normal);
            float det = Vector3.Dot(a.normal, bc);
            return (-a.distance * bc - b.distance * Vector3.Cross(c.normal, a.normal) - c.distance * Vector3.Cross(a.normal, b.normal)) / det;
        }
    }
}
