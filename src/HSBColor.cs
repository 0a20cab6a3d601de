/*
 * Stores a color as hue, saturation, brightness and alpha, with hue kept as a fraction of a full
 * turn. It converts to and from Unity's RGB Color through the FromColor and ToColor pair, which
 * the Color constructor and the instance ToColor call. Lerp blends two colors in this space.
 */
using System;
using UnityEngine;

[Serializable]
public struct HSBColor
{
	public float h;
	public float s;
	public float b;
	public float a;

	public HSBColor(float h, float s, float b, float a)
	{
		this.h = h;
		this.s = s;
		this.b = b;
		this.a = a;
	}

	public HSBColor(float h, float s, float b)
	{
		this.h = h;
		this.s = s;
		this.b = b;
		this.a = 1f;
	}

	public HSBColor(Color col)
	{
		HSBColor hsbcolor = HSBColor.FromColor(col);
		this.h = hsbcolor.h;
		this.s = hsbcolor.s;
		this.b = hsbcolor.b;
		this.a = hsbcolor.a;
	}

	public static HSBColor FromColor(Color color)
	{
		HSBColor result = new HSBColor(0f, 0f, 0f, color.a);
		float r = color.r;
		float g = color.g;
		float b = color.b;
		float max = Mathf.Max(r, Mathf.Max(g, b));
		// Black returns hue 0 and saturation 0 before the saturation step divides by max.
		if (max <= 0f)
		{
			return result;
		}
		float min = Mathf.Min(r, Mathf.Min(g, b));
		float chroma = max - min;
		if (max > min)
		{
			if (g == max)
			{
				result.h = (b - r) / chroma * 60f + 120f;
			}
			else if (b == max)
			{
				result.h = (r - g) / chroma * 60f + 240f;
			}
			else if (b > g)
			{
				// Red is largest here and hue falls below 0 degrees, so 360 is added. For example,
				// (1, 0, 0.5) gives -30 + 360 = 330.
				result.h = (g - b) / chroma * 60f + 360f;
			}
			else
			{
				result.h = (g - b) / chroma * 60f;
			}
			if (result.h < 0f)
			{
				result.h += 360f;
			}
		}
		else
			result.h = 0f;
		// Scales degrees by 1/360 to the 0 to 1 range. For example, magenta (1, 0, 1) takes the
		// blue branch: 60 + 240 = 300, then 300 × 1/360 ≈ 0.833.
		result.h *= 0.0027777778f;
		result.s = chroma / max * 1f;
		result.b = max;
		return result;
	}

	public static Color ToColor(HSBColor hsbColor)
	{
		float red = hsbColor.b;
		float green = hsbColor.b;
		float blue = hsbColor.b;
		// Zero saturation leaves a gray whose three channels all equal the brightness.
		if (hsbColor.s != 0f)
		{
			float max = hsbColor.b;
			float chroma = hsbColor.b * hsbColor.s;
			float min = hsbColor.b - chroma;
			float hue = hsbColor.h * 360f;
			if (hue < 60f)
			{
				red = max;
				green = hue * chroma / 60f + min;
				blue = min;
			}
			else if (hue < 120f)
			{
				red = -(hue - 120f) * chroma / 60f + min;
				green = max;
				blue = min;
			}
			else if (hue < 180f)
			{
				red = min;
				green = max;
				blue = (hue - 120f) * chroma / 60f + min;
			}
			else if (hue < 240f)
			{
				red = min;
				green = -(hue - 240f) * chroma / 60f + min;
				blue = max;
			}
			else if (hue < 300f)
			{
				red = (hue - 240f) * chroma / 60f + min;
				green = min;
				blue = max;
			}
			else if (hue <= 360f)
			{
				red = max;
				green = min;
				blue = -(hue - 360f) * chroma / 60f + min;
			}
			else
			{
				red = 0f;
				green = 0f;
				blue = 0f;
			}
		}
		return new Color(Mathf.Clamp01(red), Mathf.Clamp01(green), Mathf.Clamp01(blue), hsbColor.a);
	}

	public Color ToColor()
	{
		return HSBColor.ToColor(this);
	}

	public override string ToString()
	{
		return string.Concat(new object[]
		{
			"H:",
			this.h,
			" S:",
			this.s,
			" B:",
			this.b
		});
	}

	public static HSBColor Lerp(HSBColor a, HSBColor b, float t)
	{
		float hue;
		float saturation;
		// A black color's hue and saturation carry no meaning, so the other color's values are
		// used whole. Likewise, when one color is gray, the other's hue is used.
		if (a.b == 0f)
		{
			hue = b.h;
			saturation = b.s;
		}
		else if (b.b == 0f)
		{
			hue = a.h;
			saturation = a.s;
		}
		else
		{
			if (a.s == 0f)
			{
				hue = b.h;
			}
			else if (b.s == 0f)
			{
				hue = a.h;
			}
			else
			{
				// LerpAngle takes the short way around the circle. For example, 0.9 and 0.1 (324
				// and 36 degrees) at t = 0.5 give 360, which the loops keep, so hue becomes 1, the
				// same red as 0.
				float degrees = Mathf.LerpAngle(a.h * 360f, b.h * 360f, t);
				while (degrees < 0f)
				{
					degrees += 360f;
				}
				while (degrees > 360f)
				{
					degrees -= 360f;
				}
				hue = degrees / 360f;
			}
			saturation = Mathf.Lerp(a.s, b.s, t);
		}
		return new HSBColor(hue, saturation, Mathf.Lerp(a.b, b.b, t), Mathf.Lerp(a.a, b.a, t));
	}

	public static void Test()
	{
	}
}
