/*
 * Draws a camera's view frustum as gizmo lines: four corners on the near plane, four on the far
 * plane, and the edges joining them.
 */
using UnityEngine;

namespace FastShadowProjector
{
    public static class FSPDebugUtils
    {
        public static void DrawCameraFrustumPlanes(Camera camera)
        {
            // Unity returns the planes in the order left, right, bottom, top, near, far, so index
            // 4 is near and 5 is far.
            Plane[] frustum = GeometryUtility.CalculateFrustumPlanes(camera);
            // Each corner pairs the near plane with one side plane and one top or bottom plane; p0
            // uses left and top, p2 right and bottom.
            Vector3 p0 = FSPUtils.Get3PlaneConcurrencePoint(frustum[4], frustum[0], frustum[3]);
            Vector3 p1 = FSPUtils.Get3PlaneConcurrencePoint(frustum[4], frustum[1], frustum[3]);
            Vector3 p2 = FSPUtils.Get3PlaneConcurrencePoint(frustum[4], frustum[1], frustum[2]);
            Vector3 p3 = FSPUtils.Get3PlaneConcurrencePoint(frustum[4], frustum[0], frustum[2]);
            Gizmos.DrawLine(p0, p1);
            Gizmos.DrawLine(p1, p2);
            Gizmos.DrawLine(p2, p3);
            Gizmos.DrawLine(p3, p0);

            Vector3 b0 = FSPUtils.Get3PlaneConcurrencePoint(frustum[5], frustum[0], frustum[3]);
            Vector3 b1 = FSPUtils.Get3PlaneConcurrencePoint(frustum[5], frustum[1], frustum[3]);
            Vector3 b2 = FSPUtils.Get3PlaneConcurrencePoint(frustum[5], frustum[1], frustum[2]);
            Vector3 b3 = FSPUtils.Get3PlaneConcurrencePoint(frustum[5], frustum[0], frustum[2]);
            Gizmos.DrawLine(b0, b1);
            Gizmos.DrawLine(b1, b2);
            Gizmos.DrawLine(b2, b3);
            Gizmos.DrawLine(b3, b0);

            // These connect matching near and far corners.
            Gizmos.DrawLine(p0, b0);
            Gizmos.DrawLine(p1, b1);
            Gizmos.DrawLine(p2, b2);
            Gizmos.DrawLine(p3, b3);
        }
    }
}
