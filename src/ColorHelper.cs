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
		return RandomColor(0.7f, 1f, 0.45f, 0.6f);
	}

	/// <summary>Bright, or at even odds pastel: softer saturation, high lightness.</summary>
	public static Color RandomBrightOrPastelColor()
	{
		if (Random.value < 0.5f) return RandomBrightColor();
		return RandomColor(0.3f, 0.6f, 0.75f, 0.9f);
	}

	static Color RandomColor(float minSaturation, float maxSaturation, float minLightness, float maxLightness)
	{
		ColorHSL c;
		c.h = Random.value;
		c.s = Random.Range(minSaturation, maxSaturation);
		c.l = Random.Range(minLightness, maxLightness);
		c.a = 1;
		return c;
	}
}
