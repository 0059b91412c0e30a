/*
 * Static helpers for points on a circle, facing along a velocity and perpendicular vectors, with
 * angles in radians.
 */
using UnityEngine;

public static class MathsUtils
{
	public const float HALFPI = Mathf.PI/2.0f;
	public const float TWOPI = Mathf.PI*2.0f;

	public static Vector3 GetCoordinateOnCircle(Vector2 origin, float radius, float angle)
	{
		return new Vector3(origin.x + (radius * Mathf.Cos(angle)), origin.y + (radius * Mathf.Sin(angle)));
	}

	public static Quaternion GetOrientationInDirectionOfMovement(Vector2 velocity)
	{
		return Quaternion.Euler(0, 0, Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg);
	}

	public static Vector2 GetPerpendicular(Vector2 v)
	{
		// Turns v a quarter turn clockwise, so (1, 0) becomes (0, -1).
		return new Vector2(v.y, v.x * -1);
	}
}
