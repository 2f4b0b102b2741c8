/*
 * Static Unity vector helpers for camera projection, ray-plane intersection, signed and horizontal
 * angles, and rings of points. The ring methods fill or change a caller's list in place: points
 * are placed around the origin, the direction method rotates them about the world up axis through
 * the origin, and the position method shifts them, so rotating before shifting turns the ring
 * about its own centre.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VectorTool
{
	public static Vector3 TransformWorldPositionToSceenPoint(Camera camera ,Vector3 v)
	{
		return camera.WorldToScreenPoint(v);
	}	

	public static Vector3 TransformWorldPositionToViewportPoint(Camera camera ,Vector3 v)
	{
		return camera.WorldToViewportPoint(v);
	}

	public static Vector3 PlaneRayIntersection( Plane plane, Ray ray )
	{
		var dist = 0.0f;
		plane.Raycast( ray, out dist );
		return ray.GetPoint( dist );
	}

	public static Vector3 ScreenPointToWorldPointOnPlane( Vector3 screenPoint, Plane plane, Camera camera )
	{
		var ray = camera.ScreenPointToRay( screenPoint );
		return PlaneRayIntersection( plane, ray );
	}

	 /// <summary>
	 /// Both vectors lose their component along axis, then the unsigned angle is signed by the
	 /// direction of their cross product; with forward, right and up the cross product is up,
	 /// giving +90, and swapping the two vectors gives -90.
	 /// </summary>
	 public static float AngleAroundAxis (Vector3 BaseDir, Vector3 Dir, Vector3 axis)
     {
        // Project A and B onto the target plane
        BaseDir = BaseDir - Vector3.Project (BaseDir, axis);
		Dir = Dir - Vector3.Project (Dir, axis);
       
        // Find (positive) angle between A and B
        float angle = Vector3.Angle (BaseDir, Dir);
       
        // Return angle multiplied with 1 or -1
        return angle * (Vector3.Dot(axis, Vector3.Cross (BaseDir, Dir)) < 0 ? -1 : 1);
    }

	/// <summary>
	/// Heading in degrees measured from +Z toward +X, ignoring y: (1,0,0) gives 90 and (0,0,-1)
	/// gives 180.
	/// </summary>
	public static float HorizontalAngle(Vector3 direction)
	{
		return Mathf.Atan2( direction.x, direction.z ) * Mathf.Rad2Deg;	
	}

	public static void GetXY_InCycleWithAngle(System.Collections.Generic.List<float> Angles, float raduis ,System.Collections.Generic.List<Vector3> Vectors, float PositionY)
	{
		foreach (float angle in Angles) 
		{
			Vector3 targetPos = Vector3.zero;
			GetXY_InCycleWithAngle( angle, raduis, out targetPos.x, out targetPos.z);
			targetPos.y = PositionY;
			// Points are appended; items already in the list stay.
			Vectors.Add (targetPos);
		}
	}

	
	/// <summary>
	/// Angle is in radians because Cos and Sin take radians; angle π/2 with radius 2 gives X≈0 and
	/// Y=2.
	/// </summary>
	public static void GetXY_InCycleWithAngle(float Angle, float raduis , out float X, out float Y)
	{
		X = (raduis)*Mathf.Cos(Angle);
		Y = (raduis)*Mathf.Sin(Angle);
	}

	public static void TransformVectors_with_Direction(System.Collections.Generic.List<Vector3> Vectors, Vector3 Direction)
	{
		Direction.Normalize ();
		// Yaw of Direction from world forward; Direction (1,0,0) gives 90, turning a point at
		// (0,0,1) into (1,0,0).
		float fAngle = AngleAroundAxis ( Vector3.forward, Direction, Vector3.up );
		Quaternion rotate = Quaternion.Euler(0, fAngle,0);
		int count = Vectors.Count;
		for (int i = 0; i < count; i++) 
		{
			Vectors[i] = rotate * Vectors[i];	
		}
	}

	public static void TransformVectors_with_Position(System.Collections.Generic.List<Vector3> Vectors, Vector3 Position)
	{
		int count = Vectors.Count;
		for (int i = 0; i < count; i++) 
		{
			Vectors[i] += Position;	
		}
	}
}
