using System;
using UnityEngine;

/// <summary>
/// Colour as hue, saturation, brightness and alpha. Each channel is 0..1; hue is a fraction of a
/// full turn, so 0.5 means 180 degrees.
/// </summary>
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

	/// <summary>
	/// A black input returns hue 0 and saturation 0 but keeps its alpha. A grey input (max equal to
	/// min) gets hue 0.
	/// </summary>
	public static HSBColor FromColor(Color color)
	{
		HSBColor result = new HSBColor(0f, 0f, 0f, color.a);
		float r = color.r;
		float g = color.g;
		float b = color.b;
		float val = Mathf.Max(r, Mathf.Max(g, b));
		if (val <= 0f)
		{
			return result;
		}
		float val2 = Mathf.Min(r, Mathf.Min(g, b));
		float num = val - val2;
		if (val > val2)
		{
			if (g == val)
			{
				// Each branch gives degrees within a 60-degree sector next to the channel that is
				// largest. For (1, 0, 0.5), red is the maximum and blue exceeds green, so the hue
				// is (0 - 0.5) / 1 * 60 + 360 = 330.
				result.h = (b - r) / num * 60f + 120f;
			}
			else if (b == val)
			{
				result.h = (r - g) / num * 60f + 240f;
			}
			else if (b > g)
			{
				result.h = (g - b) / num * 60f + 360f;
			}
			else
			{
				result.h = (g - b) / num * 60f;
			}
			if (result.h < 0f)
			{
				result.h += 360f;
			}
		}
		else
			result.h = 0f;
		// Divides by 360 so the hue is 0..1: 330 becomes about 0.917.
		result.h *= 0.0027777778f;
		result.s = num / val * 1f;
		result.b = val;
		return result;
	}

	/// <summary>
	/// Zero saturation gives grey at the brightness level. A hue above one full turn gives black.
	/// Results are clamped to 0..1.
	/// </summary>
	public static Color ToColor(HSBColor hsbColor)
	{
		float num = hsbColor.b;
		float num2 = hsbColor.b;
		float num3 = hsbColor.b;
		if (hsbColor.s != 0f)
		{
			float b = hsbColor.b;
			float num4 = hsbColor.b * hsbColor.s;
			float num5 = hsbColor.b - num4;
			// Example: h 0.5, s 1, b 1 gives 180 degrees. That falls in the 180..240 sector and
			// yields cyan (0, 1, 1).
			float num6 = hsbColor.h * 360f;
			if (num6 < 60f)
			{
				num = b;
				num2 = num6 * num4 / 60f + num5;
				num3 = num5;
			}
			else if (num6 < 120f)
			{
				num = -(num6 - 120f) * num4 / 60f + num5;
				num2 = b;
				num3 = num5;
			}
			else if (num6 < 180f)
			{
				num = num5;
				num2 = b;
				num3 = (num6 - 120f) * num4 / 60f + num5;
			}
			else if (num6 < 240f)
			{
				num = num5;
				num2 = -(num6 - 240f) * num4 / 60f + num5;
				num3 = b;
			}
			else if (num6 < 300f)
			{
				num = (num6 - 240f) * num4 / 60f + num5;
				num2 = num5;
				num3 = b;
			}
			else if (num6 <= 360f)
			{
				num = b;
				num2 = num5;
				num3 = -(num6 - 360f) * num4 / 60f + num5;
			}
			else
			{
				num = 0f;
				num2 = 0f;
				num3 = 0f;
			}
		}
		return new Color(Mathf.Clamp01(num), Mathf.Clamp01(num2), Mathf.Clamp01(num3), hsbColor.a);
	}

	public Color ToColor()
	{
		return HSBColor.ToColor(this);
	}

	/// <summary>
	/// Alpha is left out of the text.
	/// </summary>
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

	/// <summary>
	/// A black endpoint has no meaningful hue or saturation, so the other endpoint's values are
	/// used. A grey endpoint takes the other's hue. Brightness and alpha always interpolate
	/// linearly.
	/// </summary>
	public static HSBColor Lerp(HSBColor a, HSBColor b, float t)
	{
		float num;
		float num2;
		if (a.b == 0f)
		{
			num = b.h;
			num2 = b.s;
		}
		else if (b.b == 0f)
		{
			num = a.h;
			num2 = a.s;
		}
		else
		{
			if (a.s == 0f)
			{
				num = b.h;
			}
			else if (b.s == 0f)
			{
				num = a.h;
			}
			else
			{
				// LerpAngle takes the shorter way round, so 350 to 10 degrees passes through 0
				// rather than 180. The loops then bring the result back into 0..360.
				float f = Mathf.LerpAngle(a.h * 360f, b.h * 360f, t);
				while (f < 0f)
				{
					f += 360f;
				}
				while (f > 360f)
				{
					f -= 360f;
				}
				num = f / 360f;
			}
			num2 = Mathf.Lerp(a.s, b.s, t);
		}
		return new HSBColor(num, num2, Mathf.Lerp(a.b, b.b, t), Mathf.Lerp(a.a, b.a, t));
	}

	public static void Test()
	{
	}
}
