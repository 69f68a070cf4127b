/*
 * Straight rail with a fixed length of twice the cell's small radius. Points are found by stepping
 * along the line from the given base point.
 */
using UnityEngine;

public class StraightRail : Rail
{
    public StraightRail(Vector3 point1, Vector3 point2, RailSegmentBehaviour segment) : base(point1, point2, segment)
    {

    }
    public override float GetLength()
    {
        return GameConstants.HEX_CELL_SMALL_RADIUS * 2;
    }
    public override Vector3 GetPointAtDistance(float distance, Vector3 basePoint)
    {
        // distance from any point

        float angle = 0;

        // Matching point1 means heading toward point2; otherwise the heading runs toward point1.
        // Example: from (-0.5,0.1,0) toward (0.5,0.1,0), distance 0.25 gives (-0.25,0.1,0).
        if (GameUtility.V3Equal(point1, basePoint))
        {
            angle = Mathf.Atan2(point2.z - point1.z, point2.x - point1.x);
        }
        else
        {
            angle = Mathf.Atan2(point1.z - point2.z, point1.x - point2.x);
        }

        Vector3 offset = new Vector3();
        offset.x = distance * Mathf.Cos(angle);
        offset.z = distance * Mathf.Sin(angle);
        offset.y = 0.1f;

        offset.x += basePoint.x;
        offset.z += basePoint.z;

        return offset;
    }

    public override void Recalc()
    {
        
    }
}
