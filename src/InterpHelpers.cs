/*
 * Smooth ease-in and ease-out interpolation for floats and vectors, each overload remapping t
 * through CalcSmerp before a linear blend.
 */
using UnityEngine;

public class InterpHelpers
{
	public static float CalcSmerp(float alpha)
	{
		// Cubic 3a squared minus 2a cubed: 0 maps to 0, 1 to 1, 0.5 to 0.5 and 0.25 to 0.15625;
		// alpha is not clamped, so inputs outside 0 to 1 overshoot.
		float RetVal = (3 * Mathf.Pow(alpha, 2)) - (2 * Mathf.Pow(alpha, 3));

		return RetVal;
	}

	public static float Smerp(float from, float to, float t)
	{
		float NewAlpha = CalcSmerp(t);

		// Example: from 0, to 10 and t 0.25 give 1.5625.
		float RetVal = ((NewAlpha * (to - from)) + from);

		return RetVal;
	}

	public static Vector2 Smerp(Vector2 from, Vector2 to, float t)
	{
		float smerpfact = CalcSmerp(t);
		Vector2 retVal = (smerpfact * (to - from)) + from;
		return retVal;
	}

	public static Vector3 Smerp(Vector3 from, Vector3 to, float t)
	{
		float smerpfact = CalcSmerp(t);
		Vector3 retVal = (smerpfact * (to - from)) + from;
		return retVal;
	}

	public static Vector4 Smerp(Vector4 from, Vector4 to, float t)
	{
		float smerpfact = CalcSmerp(t);
		Vector4 retVal = (smerpfact * (to - from)) + from;
		return retVal;
	}
}
