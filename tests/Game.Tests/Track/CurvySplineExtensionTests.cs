/*
 * Checks the game's extensions to Curvy splines and the AlignSpline component on splines that Lay
 * builds point by point. Each test calls EngineLoop.Reset first, so no scene objects are carried
 * over from an earlier test. The tests cover copying control points and properties, the
 * straight-line test, walking connected splines, nearest-point searches, the safe distance-to-TF
 * conversion and orphan detection. They also check aligning a spline's ends to neighbouring
 * splines and laying a spline from a triangle strip, comparing positions, lengths and TF values
 * with numbers worked out from the points laid.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's Curvy spline extensions (CurvySpline.*.cs, CurvySplineExt.cs) and AlignSpline, on
/// splines the tests lay.
/// </summary>
public class CurvySplineExtensionTests
{
	/// <summary>
	/// Each point is added after the previous one, so the points keep the given order. An empty
	/// point list gives a spline with no control points.
	/// </summary>
	static CurvySpline Lay(string pName, params Vector3[] pPoints)
	{
		CurvySpline lSpline = new GameObject(pName).AddComponent<CurvySpline>();
		CurvySplineSegment lPrevious = null;
		foreach (Vector3 lPoint in pPoints)
		{
			lPrevious = lSpline.Add(lPrevious);
			lPrevious.Position = lPoint;
		}
		// The refresh is immediate so that Length, interpolation and TF lookups are valid as soon
		// as Lay returns.
		lSpline.RefreshImmediately();
		return lSpline;
	}

	[Fact]
	public void CopyControlPointsMakesTheTargetFollowTheSource()
	{
		EngineLoop.Reset();
		CurvySpline lSource = Lay("Source", new Vector3(0, 0, 0), new Vector3(5, 0, 10), new Vector3(0, 0, 20), new Vector3(5, 0, 30));
		CurvySpline lTarget = Lay("Target", new Vector3(0, 0, 0), new Vector3(0, 0, 1));

		lTarget.CopyControlPointsFrom(lSource);

		// The two-point target takes on the source's four points. Its length and the position at
		// TF 0.4 then match the source.
		Assert.Equal(4, lTarget.ControlPointCount);
		Assert.Equal(lSource.Length, lTarget.Length, 3);
		Assert.Equal(lSource.InterpolateFast(0.4f), lTarget.InterpolateFast(0.4f));

		CurvySplineSegment lExtra = lTarget.ControlPoints[3];
		// Copying from a three-point source removes the target's fourth point.
		lTarget.CopyControlPointsFrom(Lay("Short", new Vector3(0, 0, 0), new Vector3(0, 0, 8), new Vector3(0, 0, 16)));

		Assert.Equal(3, lTarget.ControlPointCount);
		// Unity's overloaded == reports the removed point as destroyed. The straight three-point
		// copy from z 0 to 16 has length 16.
		Assert.True(lExtra == null);
		Assert.Equal(16, lTarget.Length, 3);
	}

	[Fact]
	public void CopyControlPointsDropsTheTargetsConnections()
	{
		EngineLoop.Reset();
		CurvySpline lSource = Lay("Source", new Vector3(0, 0, 0), new Vector3(0, 0, 10));
		CurvySpline lTarget = Lay("Target", new Vector3(0, 0, 0), new Vector3(0, 0, 10));
		CurvySpline lOther = Lay("Other", new Vector3(0, 0, 10), new Vector3(0, 0, 20));
		// Connects the target's end to the other spline's start. The copy must clear both this
		// connection and the ConnectedBy back-link on the other spline.
		lTarget.ControlPoints[1].ConnectTo(lOther.ControlPoints[0], 1);

		lTarget.CopyControlPointsFrom(lSource);

		Assert.Null(lTarget.ControlPoints[1].Connection);
		Assert.Empty(lOther.ControlPoints[0].ConnectedBy);
	}

	[Fact]
	public void CopyPropertiesReportsAChangeOnceAndCopiesUpdateSettingsOnlyOnRequest()
	{
		EngineLoop.Reset();
		CurvySpline lFrom = Lay("From", new Vector3(0, 0, 0), new Vector3(0, 0, 10));
		lFrom.Interpolation = CurvyInterpolation.Linear;
		lFrom.Granularity = 4;
		lFrom.AutoRefresh = false;
		CurvySpline lSpline = Lay("Spline", new Vector3(0, 0, 0), new Vector3(0, 0, 10));

		// The first copy changes interpolation and granularity, so it returns true. A second
		// identical copy changes nothing and returns false.
		Assert.True(lSpline.CopyPropertiesFrom(lFrom, false));
		Assert.False(lSpline.CopyPropertiesFrom(lFrom, false));
		Assert.Equal(CurvyInterpolation.Linear, lSpline.Interpolation);
		Assert.Equal(4, lSpline.Granularity);
		// AutoRefresh is copied only when the second argument is true.
		Assert.True(lSpline.AutoRefresh);

		Assert.True(lSpline.CopyPropertiesFrom(lFrom, true));
		Assert.False(lSpline.AutoRefresh);
	}

	[Fact]
	public void IsStraightLineNeedsAlignedPointsRotationsAndHeadedJoints()
	{
		EngineLoop.Reset();
		CurvySpline lStraight = Lay("Straight", new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(0, 0, 20));
		Assert.True(lStraight.IsStraightLine());
		Assert.False(Lay("Bent", new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(3, 0, 20)).IsStraightLine());
		// A single point is never a straight line.
		Assert.False(Lay("Single", new Vector3(0, 0, 0)).IsStraightLine());

		// A 30° roll on one point breaks straightness even though the point stays on the line.
		lStraight.ControlPoints[2].transform.rotation = Quaternion.Euler(0, 0, 30);
		Assert.False(lStraight.IsStraightLine());
		lStraight.ControlPoints[2].transform.rotation = Quaternion.identity;

		CurvySpline lTurn = Lay("Turn", new Vector3(0, 0, 20), new Vector3(10, 0, 25));
		// Linking the end to a spline that turns keeps the line straight with 0 as the second
		// argument. With 1, the joint counts and the turn breaks straightness.
		lStraight.ControlPoints[2].ConnectTo(lTurn.ControlPoints[0], 0);
		Assert.True(lStraight.IsStraightLine());
		lStraight.ControlPoints[2].ConnectTo(lTurn.ControlPoints[0], 1);
		Assert.False(lStraight.IsStraightLine());

		// The static overload tests bare points: two points are always straight, and (0,0,0),
		// (1,0,0), (1,1,1) are not on one line.
		Assert.True(CurvySpline_IsStraightLine.IsStraightLine(new[] { Vector3.zero, Vector3.right }));
		Assert.False(CurvySpline_IsStraightLine.IsStraightLine(new[] { Vector3.zero, Vector3.right, Vector3.one }));
	}

	[Fact]
	public void FindAllConnectedSplinesFollowsConnectionsBothWaysAndStopsAtEndPoints()
	{
		EngineLoop.Reset();
		CurvySpline lA = Lay("A", new Vector3(0, 0, 0), new Vector3(0, 0, 10));
		CurvySpline lB = Lay("B", new Vector3(0, 0, 10), new Vector3(0, 0, 20));
		CurvySpline lC = Lay("C", new Vector3(0, 0, 20), new Vector3(0, 0, 30));
		lA.ControlPoints[1].ConnectTo(lB.ControlPoints[0], 1);
		lB.ControlPoints[1].ConnectTo(lC.ControlPoints[0], 1);
		// The three ends link A to B, B to C and C back to A, forming a ring.
		lC.ControlPoints[1].ConnectTo(lA.ControlPoints[0], 1);

		List<CurvySpline> lAll = lB.FindAllConnectedSplinesOfType<CurvySpline>();
		// Starting from B, the search returns B first, then A, then C.
		Assert.Equal(new[] { lB, lA, lC }, lAll);

		lC.ControlPoints[1].ClearConnections();
		List<CurvySpline> lSubset = new List<CurvySpline>();
		// C's end link is cleared and B's end point is passed in. The search still reaches A, but
		// it no longer reaches C.
		lB.FindAllConnectedSplinesOfType(ref lSubset, new[] { lB.ControlPoints[1] });
		Assert.Equal(new[] { lB, lA }, lSubset);
	}

	[Fact]
	public void NearestPointSearchesFindTheClosestTF()
	{
		EngineLoop.Reset();
		CurvySpline lSpline = Lay("Lane", new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(0, 0, 20), new Vector3(0, 0, 30));
		// The lane runs from z 0 to 30, so z 7.5 lies a quarter of the way along, at TF 0.25. The
		// point's 2-unit sideways offset does not change that.
		Vector3 lBeside = new Vector3(2, 0, 7.5f);

		Assert.Equal(0.25f, lSpline.GetNearestPointTFCatmulRom(lBeside), 3);
		// The fast walk starts from TF 0.5 and allows 12 steps. It matches 0.25 to two decimal
		// places.
		Assert.Equal(0.25f, lSpline.GetNearestPointTFFastWalk(lBeside, 0.5f, 1f, 12), 2);

		CurvySpline lFlat = Lay("Flat", new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(20, 0, 0));
		// On the flat spline from x 0 to 20, x 15 is 0.75 of the way. The height of 3 is ignored
		// because it is perpendicular to the spline.
		Assert.Equal(0.75f, lFlat.GetNearestPointTFWithGranularity(new Vector3(15, 3, 0), 10), 3);
		Assert.Equal(0.75f, lFlat.GetNearestPointTFWithGlobalSamples(new Vector3(15, 3, 0), 20), 3);
	}

	[Fact]
	public void DistanceToTFSafeEndsAtOneAndADeletedPointIsOrphaned()
	{
		EngineLoop.Reset();
		CurvySpline lSpline = Lay("Lane", new Vector3(0, 0, 0), new Vector3(4, 0, 10), new Vector3(0, 0, 20));

		// At exactly the full length, the safe conversion returns 1. Elsewhere it returns the same
		// value as DistanceToTF.
		Assert.Equal(1f, lSpline.DistanceToTFSafe(lSpline.Length));
		Assert.Equal(lSpline.DistanceToTF(lSpline.Length * 0.5f), lSpline.DistanceToTFSafe(lSpline.Length * 0.5f));

		CurvySplineSegment lPoint = lSpline.ControlPoints[2];
		Assert.False(lPoint.IsControlPointOrphaned());
		// Deleting the point leaves the object orphaned, so it is no longer counted as one of the
		// spline's control points.
		lSpline.Delete(lPoint, true);
		Assert.True(lPoint.IsControlPointOrphaned());
	}

	[Fact]
	public void AlignSplineLaysTheEndsAlongTheIncomingAndOutgoingSplines()
	{
		EngineLoop.Reset();
		CurvySpline lIncoming = Lay("In", new Vector3(0, 0, -10), new Vector3(0, 0, 0));
		CurvySpline lOutgoing = Lay("Out", new Vector3(20, 0, 40), new Vector3(20, 0, 50));
		CurvySpline lTarget = Lay("Target", new Vector3(5, 0, 5), new Vector3(6, 0, 30));
		AlignSpline lAlign = lTarget.gameObject.AddComponent<AlignSpline>();
		lAlign.incommingAlign = lIncoming;
		lAlign.outgoingAlign = lOutgoing;
		// The incoming spline ends at (0,0,0) heading along +z, and the outgoing one starts at
		// (20,0,40) heading along +z. The target's own two points are replaced.
		lAlign.alignDistance = 8;
		lAlign.execute = true;

		// One frame runs the alignment, which then clears execute so it runs only once.
		EngineLoop.Step();

		Assert.False(lAlign.execute);
		Assert.Equal(6, lTarget.ControlPointCount);
		// Three points follow the incoming direction: its end, then 2 and 8 units on. Three more
		// lead into the outgoing start: 8 and 2 units before it, then the start itself.
		Assert.Equal(new Vector3(0, 0, 0), lTarget.ControlPoints[0].Position);
		Assert.Equal(new Vector3(0, 0, 2), lTarget.ControlPoints[1].Position);
		Assert.Equal(new Vector3(0, 0, 8), lTarget.ControlPoints[2].Position);
		Assert.Equal(new Vector3(20, 0, 32), lTarget.ControlPoints[3].Position);
		Assert.Equal(new Vector3(20, 0, 38), lTarget.ControlPoints[4].Position);
		Assert.Equal(new Vector3(20, 0, 40), lTarget.ControlPoints[5].Position);
		// The spline ends exactly on its last point, the outgoing spline's start.
		Assert.Equal(lTarget.ControlPoints[5].Position, lTarget.Interpolate(1));
	}

	[Fact]
	public void CreateSplineFromTriStripLaysOnePointPerStripVertexFacingTheNext()
	{
		EngineLoop.Reset();
		Mesh lStrip = new Mesh();
		// Five vertices forming two triangles that climb along z from 0 to 20.
		lStrip.vertices = new[] { new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(0, 0, 10), new Vector3(2, 0, 10), new Vector3(0, 0, 20) };
		lStrip.triangles = new[] { 0, 1, 2, 2, 3, 4 };
		CurvySpline lSpline = Lay("Strip", new Vector3(5, 5, 5));

		// The spline's starting point at (5,5,5) is discarded and replaced by points taken from
		// the strip.
		CreateSplineFromTriStrip.Create(lSpline, lStrip, null, 0, 1, true);

		Assert.Equal(3, lSpline.ControlPointCount);
		Assert.Equal(new Vector3(0, 0, 20), lSpline.ControlPoints[2].Position);
		Assert.Equal(4, lSpline.Granularity);
		// Three points along z ending at (0,0,20) give a length of 20, and the first point faces
		// along +z towards the next.
		Assert.Equal(20, lSpline.Length, 3);
		Assert.Equal(Vector3.forward, lSpline.ControlPoints[0].transform.forward);
	}
}
