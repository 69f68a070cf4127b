using UnityEngine;

public class CarPointState
{
    // exact position of point 
    public Vector3 position;
    
    // first vertex of segment where the point lies
    public Vector3 basePoint;
    
    // distance representing where the point lies on rail ( basePoint + distance * rail direction vector = position )
    public float distance;

    // segment where point lies
    public RailSegmentBehaviour segment;
    
    // method to update position attribute
    public void UpdatePosition()
    {
        position = segment.GetActiveRail().GetPointAtDistance(distance, basePoint);
    }

    // add distance to point trried to be traveled, if collision happens, then point ends snaps to range of segment
    // and returns distance which traveled until collision happens 
    public float AddDistance(float deltaDistance)
    {
        var newDistance = distance + deltaDistance;
        // Past the rail end the point tries to move onto a neighbouring segment; if none joins, it
        // is clamped to the end and the shortened delta is returned.
        if (newDistance >= segment.GetActiveRail().GetLength())
        {
            var nextSegmentBasePoint = segment.GetActiveRail().GetPointAtDistance(segment.GetActiveRail().GetLength(), basePoint);

            if (JumpToNextSegment(nextSegmentBasePoint, newDistance, 0))
            {
                return deltaDistance;
            }
            
            deltaDistance = segment.GetActiveRail().GetLength() - distance;
        }

        if (newDistance < 0)
        {
            var nextSegmentBasePoint = segment.GetActiveRail().GetPointAtDistance(0, basePoint);

            if (JumpToNextSegment(nextSegmentBasePoint, newDistance, 0))
            {
                return deltaDistance;
            }
            
            // No segment behind, so the point stops at distance 0.
            deltaDistance = -distance;
        }

        distance += deltaDistance;
        return deltaDistance;
    }

    // updates commonPoint and distance such that distance represents remaining distance
    public void ReversePoint()
    {
        // Re-measures the same position from the opposite vertex, e.g. length 2, distance 0.5
        // becomes 1.5 from the other end.
        distance = segment.GetActiveRail().GetLength() - distance;
        basePoint = segment.GetActiveRail().point1 == basePoint ? segment.GetActiveRail().point2 : segment.GetActiveRail().point1;
        UpdatePosition();
    }

    // tried to jump to next segment, if connection point has two segments, then it handles case of play space being two segments
    // and car is trying to go to last segment which shares connection point with the car. It jumps into last segment.
    private bool JumpToNextSegment(Vector3 connectionPoint, float newDistance, int switchAttempts)
    {
        // Any segment whose rail end lies within 0.25 of the join counts as connected.
        foreach (var col in GameUtility.GetObjectsAtPosition(connectionPoint, 0.5f))
        {
            if (col.gameObject == segment.gameObject)
            {
                continue;
            }
            
            var newSegment = col.gameObject.GetComponent<RailSegmentBehaviour>();

            if (newSegment == null)
            {
                continue;
            }
                
            if (GameUtility.V3Equal(newSegment.GetActiveRail().point1, connectionPoint, 0.25f))
            {
                // handles case of jumping from back
                if (newDistance < 0f)
                {
                    // Entering from behind, the point is placed the overshoot short of the far
                    // end, measured from the vertex opposite the join.
                    distance = newSegment.GetActiveRail().GetLength() - Mathf.Abs(newDistance);
                    basePoint = newSegment.GetActiveRail().point2;
                }
                // handles case of jumping from front
                else
                {
                    // The overshoot past the old rail end becomes the distance on the new rail,
                    // e.g. length 2, newDistance 2.3 gives 0.3.
                    distance = Mathf.Abs(segment.GetActiveRail().GetLength() - newDistance);
                    basePoint = newSegment.GetActiveRail().point1;
                }

                segment = newSegment;
                return true;
            }

            if (GameUtility.V3Equal(newSegment.GetActiveRail().point2, connectionPoint, 0.25f))
            {
                if (newDistance < 0f)
                {
                    distance = newSegment.GetActiveRail().GetLength() - Mathf.Abs(newDistance);
                    basePoint = newSegment.GetActiveRail().point1;
                }
                else
                {
                    distance = Mathf.Abs(segment.GetActiveRail().GetLength() - newDistance);
                    basePoint = newSegment.GetActiveRail().point2;
                }

                segment = newSegment;
                return true;
            }
            
            // switch attempts handles case of taking 2 switches in a row in which two segments are conected
            // before the[ <= >] segment, which get's switch
            if (switchAttempts == 0 && newSegment.GetSegmentType() != RailSegmenType.Curved &&  newSegment.GetSegmentType() != RailSegmenType.Straight)
            {
                // The recursion depth is limited by switchAttempts, so it ends after at most two
                // switches.
                if(newSegment.Switch())
                    return JumpToNextSegment(connectionPoint, newDistance, 1);
            }
            else if (switchAttempts == 1 && newSegment.GetSegmentType() == RailSegmenType.ThreeSwitches)
            {
                if(newSegment.Switch())
                    return JumpToNextSegment(connectionPoint, newDistance, 2);
            }
        }

        return false;
    }
}
