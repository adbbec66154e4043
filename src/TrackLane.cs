using UnityEngine;

public class TrackLane
{
    public float lanePosition;
    public float laneStartingPosition;

    public TrackRefSpline nextLane;
    public float nextLaneStartingPosition;

    private TrackRefSpline _lane;
    private ICurvyBaked _laneBaked;

    /// <summary>
    /// Changing the lane also refreshes the cached baked spline, so laneBaked always matches lane.
    /// </summary>
    public TrackRefSpline lane
    {
        get { return _lane; }
        set
        {
            if (_lane != value)
            {
                _lane = value;
                if (_lane != null)
                {
                    _laneBaked = _lane.owner.owner.GetCachedSpline(_lane);
                }
                else
                {
                    _laneBaked = null;
                }
            }
        }
    }

    public ICurvyBaked laneBaked
    {
        get { return _laneBaked; }
    }

    /// <summary>
    /// Moves along the lane by a world distance and carries any overflow onto connected lanes
    /// recursively. With no connection, it stops at the lane end (TF 1).
    /// </summary>
    public void AdvancePosition(float distance)
    {
        float distanceFromStartOfLane = laneBaked.TFToDistance(lanePosition);
        if (distanceFromStartOfLane + distance > lane.Length)
        {
            //See if there are any more lanes
            if (nextLane == null)
            {
                GetConnectedLane();
            }

            //Move to next lane
            if (nextLane != null)
            {
                // Subtracts only the part used up on this lane; for example, a lane of length 10
                // at 8 advanced by 5 leaves 3 for the next lane.
                distance -= lane.Length - distanceFromStartOfLane;
                lane = nextLane;
                lanePosition = nextLaneStartingPosition;
                nextLane = null;
                AdvancePosition(distance);
            }
            else
            {
                lanePosition = 1;
            }
        }
        else
        {
            distanceFromStartOfLane += distance;
            lanePosition = laneBaked.DistanceToTF(distanceFromStartOfLane);
        }
    }

    /// <summary>
    /// Snaps to the nearest point; values above 1 from FindClosestLanePosition mean the point lies
    /// on the next lane.
    /// </summary>
    public void UpdateClosestPosition(Vector3 position)
    {
        if (lane != null && lane.IsInitialized)
        {
            if (nextLane == null || nextLane == lane)
            {
                GetConnectedLane();
            }

            lanePosition = FindClosestLanePosition(position);

            //Change the lane if it steps to the next sections of track
            if (lanePosition > 1)
            {
                lane = nextLane;
                // Removes the 1 offset; what is left is already the next lane's own TF.
                lanePosition--;

                GetConnectedLane();
            }
        }
    }

    /// Use a look ahead to get the position of a few meters in front of the player
    /// Try not to use too much of a look ahead, and try not to let it pass over two tracks with different lengths
    /// It will give you inconsistant results.
    public Vector3 GetPosition(float lookAhead = 0)
    {
        if (lane.IsInitialized == false)
            lane.RefreshImmediately();

        // Lookahead is turned into TF using this lane's length, so crossing onto a lane of a
        // different length changes its scale.
        float currentTF = lanePosition + (lookAhead / lane.Length);

        if (currentTF > 1)
        {
            if (nextLane == null)
            {
                GetConnectedLane();
            }

            if (nextLane != null)
            {
                currentTF -= 1;
                currentTF = (currentTF * lane.Length) / nextLane.Length;

                return nextLane.owner.owner.GetCachedSpline(nextLane).Interpolate(currentTF + nextLaneStartingPosition);
            }
            else
            {
                currentTF = 1;
            }


        }

        return laneBaked.Interpolate(currentTF);
    }
    
    ///The direction the player is facing
    public Vector3 GetTangent()
    {
        if (lane != null)
            return laneBaked.GetTangentFast(lanePosition);
        return Vector3.zero;
    }

    public Quaternion GetOrientation()
    {
        if (lane != null)
            return laneBaked.GetOrientationFast(lanePosition);
        return Quaternion.identity;
    }

    public TrackBase GetTrack()
    {
        return lane.owner.owner;
    }

    public TrackNode GetTrackNode()
    {
        return lane.owner.owner.parentNode;
    }

    /// <summary>
    /// Follows the connection on the last control point; leaves nextLane unchanged when there is
    /// none.
    /// </summary>
    private void GetConnectedLane()
    {
        if (lane.ControlPoints != null && lane.ControlPoints.Count > 0)
        {
            CurvySplineSegment controlPoint = lane.ControlPoints[lane.ControlPoints.Count - 1];
            CurvyConnection connection = controlPoint.Connection;

            if (connection != null)
            {
                CurvySplineSegment lanConnection = connection.Other;
                nextLane = (TrackRefSpline)lanConnection.Spline;
                nextLaneStartingPosition = nextLane.SegmentToTF(lanConnection);
            }
        }
    }

    //Find especially designed to return 2 when it is at the end of the first spline but closer to the second spline.
    //So we dectect if the returned value is greater than one we flip it over to the next lane
    private float FindClosestLanePosition(Vector3 position)
    {
        float forwardClosestPosition = laneBaked.GetNearestPointTFCatmulRom(position);

        if (nextLane == null)
            return forwardClosestPosition;

        // A mid-spline join with the position still before the end keeps the current lane and
        // skips the comparison.
        if (nextLaneStartingPosition > 0 && forwardClosestPosition < 1)
            return forwardClosestPosition;

        if (nextLane.IsInitialized == false)
            nextLane.RefreshImmediately();

        ICurvyBaked nextLaneBaked = nextLane.owner.owner.GetCachedSpline(nextLane);

        float nextLaneClosestPosition = nextLaneBaked.GetNearestPointTFCatmulRom(position);

        Vector3 pointA = laneBaked.InterpolateFast(forwardClosestPosition);
        Vector3 pointB = nextLane.InterpolateFast(nextLaneClosestPosition);

        float distA = (pointA - position).sqrMagnitude;
        float distB = (pointB - position).sqrMagnitude;

        if (distA < distB)
        {
            //go with current
            return forwardClosestPosition;
        }
        else
        {
            //go with next one
            return 1 + nextLaneClosestPosition;
        }
    }



}
