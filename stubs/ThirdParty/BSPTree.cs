// Replacement for the BSPTree mesh helper (closest point on a non-convex mesh collider): headless meshes have no triangles, so it works on the collider's bounds.
using UnityEngine;

public class BSPTree : MonoBehaviour
{
    /// <summary>
    /// The point of this object's mesh collider closest to <paramref name="point"/>. Only surface
    /// within <paramref name="height"/> of the point's nearest surface counts; without triangles the
    /// nearest surface is the collider's box, so the result is that box's closest point.
    /// </summary>
    public Vector3 ClosestPoint(Vector3 point, float height)
    {
        var col = GetComponent<Collider>();
        return col == null ? transform.position : col.bounds.ClosestPoint(point);
    }
}
