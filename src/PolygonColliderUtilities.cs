/*
 * A lazily created singleton answers every edge and corner query with one routine. Points maps
 * each local collider point through the transform and subtracts the transform's position. Furthest
 * then keeps the point with the largest dot product with a direction. Edges take one coordinate of
 * an axis extreme, while corners use diagonal directions, so a corner is an actual outline point,
 * not a corner of the bounding box.
 */
using UnityEngine;

/// <summary>
/// Edges and corner points of a polygon collider, relative to its transform's position and
/// through its rotation and scale.
/// </summary>
public class PolygonColliderUtilities {

    static PolygonColliderUtilities instance;

    public static PolygonColliderUtilities Instance {
        get {
            if (instance == null) {
                instance = new PolygonColliderUtilities();
            }
            return instance;
        }
    }

    public float TopEdge(PolygonCollider2D c) {
        return Furthest(c, 0, 1).y;
    }

    public float BottomEdge(PolygonCollider2D c) {
        return Furthest(c, 0, -1).y;
    }

    public float LeftEdge(PolygonCollider2D c) {
        return Furthest(c, -1, 0).x;
    }

    public float RightEdge(PolygonCollider2D c) {
        return Furthest(c, 1, 0).x;
    }

    // Each edge and corner is the point furthest out in its direction.
    public Vector2 TopRightPolygonPoint(PolygonCollider2D c) {
        return Furthest(c, 1, 1);
    }

    public Vector2 TopLeftPolygonPoint(PolygonCollider2D c) {
        return Furthest(c, -1, 1);
    }

    public Vector2 BottomRightPolygonPoint(PolygonCollider2D c) {
        return Furthest(c, 1, -1);
    }

    public Vector2 BottomLeftPolygonPoint(PolygonCollider2D c) {
        return Furthest(c, -1, -1);
    }

    /// <summary>
    /// For points (0, 0), (2, 0) and (1, 3) and direction (1, 1) the scores are 0, 2 and 4, so (1,
    /// 3) is the top right. Ties keep the earlier point, because the comparison is strict.
    /// </summary>
    Vector2 Furthest(PolygonCollider2D c, float dx, float dy) {
        Vector2[] points = Points(c);
        // A collider with no points makes this index throw IndexOutOfRangeException.
        Vector2 best = points[0];
        foreach (Vector2 p in points) {
            if (p.x * dx + p.y * dy > best.x * dx + best.y * dy) {
                best = p;
            }
        }
        return best;
    }

    Vector2[] Points(PolygonCollider2D c) {
        Vector2[] points = new Vector2[c.points.Length];
        for (int i = 0; i < points.Length; i++) {
            // TransformPoint applies rotation and scale, and subtracting the position leaves the
            // result relative to the transform.
            points[i] = c.transform.TransformPoint(c.points[i]) - c.transform.position;
        }
        return points;
    }
}
