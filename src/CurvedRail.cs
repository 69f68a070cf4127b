using UnityEngine;

/// <summary>
/// A sixth of a circle between two side midpoints of a tile that lie 120 degrees apart. The circle's
/// centre is the centre of the neighbouring cell between them, so the rail leaves each side straight
/// out of the tile and meets the next tile's rail.
/// </summary>
public class CurvedRail : Rail
{
    public CurvedRail(Vector3 point1, Vector3 point2, RailSegmentBehaviour segment) : base(point1, point2, segment)
    {

    }
    public override float GetLength()
    {
        // The radius is the chord between the ends, √3 small radii; the arc spans PI/3 of it.
        return GetRadius() * Mathf.PI / 3;
    }
    /// <summary>
    /// Walks the distance along the arc from basePoint toward the other end, and any basePoint other
    /// than point1 counts as point2. Height is always 0.1, like StraightRail.
    /// </summary>
    public override Vector3 GetPointAtDistance(float distance, Vector3 basePoint)
    {
        var center = GetCenter();
        bool fromPoint1 = GameUtility.V3Equal(point1, basePoint);
        var start = fromPoint1 ? point1 : point2;
        var end = fromPoint1 ? point2 : point1;

        float startAngle = GameUtility.GetAngleBetweenPoints(center, start);
        float sweep = GameUtility.GetAngleBetweenPoints(center, end) - startAngle;
        // The short way round, so the sweep is ±PI/3.
        if (sweep > Mathf.PI)
        {
            sweep -= 2 * Mathf.PI;
        }
        if (sweep < -Mathf.PI)
        {
            sweep += 2 * Mathf.PI;
        }
        float angle = startAngle + Mathf.Sign(sweep) * distance / GetRadius();

        return new Vector3(center.x + GetRadius() * Mathf.Cos(angle), 0.1f, center.z + GetRadius() * Mathf.Sin(angle));
    }

    /// <summary>
    /// The arc is worked out from the points each time it is used, so there is nothing to keep.
    /// </summary>
    public override void Recalc()
    {

    }

    private float GetRadius()
    {
        return GameConstants.HEX_CELL_SMALL_RADIUS * Mathf.Sqrt(3);
    }

    /// <summary>
    /// Rails are only ever turned, never mirrored, so the tile's centre stays on the left of point1 to
    /// point2 and the arc's centre is the apex of the equilateral triangle on their right.
    /// </summary>
    private Vector3 GetCenter()
    {
        var middle = (point1 + point2) / 2;
        return new Vector3(middle.x + (point2.z - point1.z) * Mathf.Sqrt(3) / 2, 0.1f, middle.z - (point2.x - point1.x) * Mathf.Sqrt(3) / 2);
    }
}
