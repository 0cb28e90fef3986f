/*
 * Describes one leg of a card's motion: a curve from startPoint to endPoint, plus a rotation blend
 * from startRot to endRot. A Setup method fixes the curve kind and its control points. GetPoint
 * then samples the curve at t by dispatching on that kind, while GetRotation always blends
 * linearly whatever the curve. The overloads that take a previous segment start where that segment
 * ended. GetTangentialControlPoint can choose a first control point that continues the previous
 * curve's direction, so chained legs join without a kink.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationSegment{

	public enum SegmentType{
		Linear,
		Quadratic,
		QuadraticSpline,
		Cubic
	}

	public Vector3 startPoint;
	public Quaternion startRot;
	public Vector3 endPoint;
	public Quaternion endRot;
	/// <summary>
	/// Amount of t advanced per second by CardAnimation.Update; at the default 3 a segment lasts
	/// about a third of a second.
	/// </summary>
	public float speed = 3f;

	/// <summary>
	/// Holds one point for Quadratic and two for Cubic. For QuadraticSpline it holds the caller's
	/// points padded with two copies of each endpoint. It stays null for Linear.
	/// </summary>
	private List<Vector3> controlPoints;

	private SegmentType segmentType;

	/// <summary>
	/// Reflects the previous curve's last control point through that curve's end, scaled by mag.
	/// For example, prev end (1,0,0) and last control (0,0,0) with mag 1 give (2,0,0), so the new
	/// curve leaves in the direction the old one arrived. Linear and QuadraticSpline predecessors
	/// fall back to the midpoint between prev.endPoint and _endPoint.
	/// </summary>
	public Vector3 GetTangentialControlPoint(AnimationSegment prev, Vector3 _endPoint, float mag=1f){
		Vector3 cPoint = Vector3.Lerp(prev.endPoint, _endPoint, 0.5f);

		if(prev.segmentType == SegmentType.Cubic || prev.segmentType == SegmentType.Quadratic){
			Vector3 tangentialOffset = prev.controlPoints[prev.controlPoints.Count-1];

			Vector3 offsetDir = prev.endPoint - tangentialOffset;

			cPoint = (prev.endPoint + Vector3.Normalize(offsetDir) * Vector3.Magnitude(offsetDir)*mag);
		}
		return cPoint;
	}

	public void SetupLinear(Vector3 _startPoint, Quaternion _startRot, Vector3 _endPoint, Quaternion _endRot){
		startPoint = _startPoint;
		endPoint = _endPoint;
		startRot = _startRot;
		endRot = _endRot;
		segmentType = SegmentType.Linear;
	}
	public void SetupLinear(AnimationSegment prev, Vector3 _endPoint, Quaternion _endRot){
		SetupLinear(prev.endPoint, prev.endRot, _endPoint, _endRot);
	}

	public void SetupQuadratic(Vector3 _startPoint, Quaternion _startRot, Vector3 _endPoint, Quaternion _endRot, Vector3 cp1){
		// Endpoints and rotations are set through SetupLinear first, and the type it wrote is then
		// overwritten.
		SetupLinear(_startPoint, _startRot, _endPoint, _endRot);
		controlPoints = new List<Vector3>();
		controlPoints.Add(cp1);
		segmentType = SegmentType.Quadratic;
	}
	public void SetupQuadratic(AnimationSegment prev, Vector3 _endPoint, Quaternion _endRot, Vector3 cp1){
		SetupQuadratic(prev.endPoint, prev.endRot, _endPoint, _endRot, cp1);
	}
	public void SetupQuadratic(AnimationSegment prev, Vector3 _endPoint, Quaternion _endRot, float mag=1f){
		Vector3 _cp1 = GetTangentialControlPoint(prev, _endPoint, mag);
		SetupQuadratic(prev.endPoint, prev.endRot, _endPoint, _endRot, _cp1);
	}

	public void SetupCubic(Vector3 _startPoint, Quaternion _startRot, Vector3 _endPoint, Quaternion _endRot, Vector3 cp1, Vector3 cp2){
		SetupLinear(_startPoint, _startRot, _endPoint, _endRot);
		controlPoints = new List<Vector3>();
		controlPoints.Add(cp1);
		controlPoints.Add(cp2);
		segmentType = SegmentType.Cubic;
	}
	public void SetupCubic(AnimationSegment prev, Vector3 _endPoint, Quaternion _endRot, Vector3 cp1, Vector3 cp2){
		SetupCubic(prev.endPoint, prev.endRot, _endPoint, _endRot, cp1, cp2);
	}
	public void SetupCubic(AnimationSegment prev, Vector3 _endPoint, Quaternion _endRot, Vector3 cp2, float mag=1f){
		Vector3 _cp1 = GetTangentialControlPoint(prev, _endPoint, mag);
		SetupCubic(prev.endPoint, prev.endRot, _endPoint, _endRot, _cp1, cp2);
	}

	public void SetupQuadraticSpline(Vector3 _startPoint, Quaternion _startRot, Vector3 _endPoint, Quaternion _endRot, List<Vector3> _controlPoints){
		SetupLinear(_startPoint, _startRot, _endPoint, _endRot);
		
		// Each section runs between midpoints of neighbouring control points. Doubling each
		// endpoint therefore makes the whole spline begin exactly at _startPoint and end exactly
		// at _endPoint.
		controlPoints = new List<Vector3>();
		controlPoints.Add(_startPoint);
		controlPoints.Add(_startPoint);
		controlPoints.AddRange(_controlPoints);
		controlPoints.Add(_endPoint);
		controlPoints.Add(_endPoint);

		segmentType = SegmentType.QuadraticSpline;
	}

	public Vector3 GetPoint(float t){
		switch(segmentType){
		case SegmentType.Linear:{
			return GetPointLinear(t);
		}
		case SegmentType.Quadratic:{
			return GetPointQuadratic(t);
		}
		case SegmentType.QuadraticSpline:{
			return GetPointQuadraticSpline(t);
		}
		case SegmentType.Cubic:{
			return GetPointCubic(t);
		}
		}
		// Reached only for a value outside the four enum members.
		return Vector3.zero;
	}

	public Vector3 GetPointLinear(float t){
		return Vector3.Lerp(startPoint, endPoint, t);
	}

	public Vector3 GetPointQuadratic(float t){
		return (QuadraticHelper(this.startPoint, this.controlPoints[0], this.endPoint, t));
	}

	public Vector3 GetPointCubic(float t){
		// Cubic Bernstein form. A t outside 0..1 extrapolates past the endpoints, which is why
		// CardAnimation clamps its progress.
		Vector3 p = 
			1f*(1f-t)*(1f-t)*(1f-t) * this.startPoint +
			3f*(1f-t)*(1f-t)*t * this.controlPoints[0] +
			3f*(1f-t)*t*t * this.controlPoints[1] +
			1f * t*t*t * this.endPoint;
		return p;
	}

	public Vector3 GetPointQuadraticSpline(float t){
		// Number of sections is the control point count minus 3. With one user point the list is
		// [s,s,c,e,e], giving two sections. At t=0.75, curSection is 1 and curT is 0.5, blending
		// from (s+c)/2 through c to (c+e)/2.
		int numSections = controlPoints.Count - 3;
		float tPerSection = 1f/numSections;
		int curSection = (int)Mathf.Floor(t * numSections);
		float curT = (t - curSection*tPerSection) / tPerSection;
		Debug.Log(curT);
		// At t=1 the floor gives an index one past the last regular section, where curT would be
		// 0. Forcing curT to 1 makes that extra section end at the midpoint of the two endPoint
		// copies, which is endPoint itself.
		if (curSection == controlPoints.Count-3){
			curT = 1;
		}
		Vector3 p0 = 0.5f * (controlPoints[curSection] + controlPoints[curSection+1]);
		Vector3 p1 = controlPoints[curSection+1];
		Vector3 p2 = 0.5f * (controlPoints[curSection+1] + controlPoints[curSection+2]);
		return (QuadraticHelper(p0, p1, p2, curT));
	}

	public Vector3 QuadraticHelper(Vector3 p0, Vector3 p1, Vector3 p2, float t){
		Vector3 p =
			(1-t)*(1-t) * p0 + 2*(1-t)*t * p1 + t*t * p2;
		return p;
	}

	public Quaternion GetRotation(float t){
		// Blends the rotation linearly for every curve type, independent of the path's shape.
		return Quaternion.Lerp(startRot, endRot, t);
	}
}
