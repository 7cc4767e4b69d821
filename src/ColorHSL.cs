using UnityEngine;

/// <summary>
/// A colour by hue, saturation and lightness, each 0..1, with alpha; it converts to Color by the
/// usual HSL to RGB rule.
/// </summary>
public struct ColorHSL
{
	public float h;
	public float s;
	public float l;
	public float a;

	public static implicit operator Color(ColorHSL c)
	{
		float q = c.l < 0.5f ? c.l * (1f + c.s) : c.l + c.s - c.l * c.s;
		float p = 2f * c.l - q;
		return new Color(HueToChannel(p, q, c.h + 1f / 3f), HueToChannel(p, q, c.h), HueToChannel(p, q, c.h - 1f / 3f), c.a);
	}

	static float HueToChannel(float p, float q, float t)
	{
		t = Mathf.Repeat(t, 1f);
		if (t < 1f / 6f) return p + (q - p) * 6f * t;
		if (t < 0.5f) return q;
		if (t < 2f / 3f) return p + (q - p) * (2f / 3f - t) * 6f;
		return p;
	}
}
