// The game's own float comparisons with a small tolerance; also usable as extension methods (x.Le(0)).
using UnityEngine;

public static class Float
{
	const float Tolerance = 0.0001f;

	public static bool Eq(this float a, float b)
	{
		return Mathf.Abs(a - b) <= Tolerance;
	}

	public static bool Lt(this float a, float b)
	{
		return a < b - Tolerance;
	}

	public static bool Le(this float a, float b)
	{
		return a <= b + Tolerance;
	}

	public static bool Gt(this float a, float b)
	{
		return a > b + Tolerance;
	}

	public static bool Ge(this float a, float b)
	{
		return a >= b - Tolerance;
	}
}
