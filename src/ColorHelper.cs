using UnityEngine;

/// <summary>
/// Random colours drawn from UnityEngine.Random, so a caller that seeds Random gets the same
/// colours again.
/// </summary>
public static class ColorHelper
{
	/// <summary>Any hue, strong saturation, middle lightness.</summary>
	public static Color RandomBrightColor()
	{
		ColorHSL c;
		c.h = Random.value;
		c.s = Random.Range(0.7f, 1f);
		c.l = Random.Range(0.45f, 0.6f);
		c.a = 1;
		return c;
	}

	/// <summary>Bright, or at even odds pastel: softer saturation, high lightness.</summary>
	public static Color RandomBrightOrPastelColor()
	{
		if (Random.value < 0.5f) return RandomBrightColor();

		ColorHSL c;
		c.h = Random.value;
		c.s = Random.Range(0.3f, 0.6f);
		c.l = Random.Range(0.75f, 0.9f);
		c.a = 1;
		return c;
	}
}
