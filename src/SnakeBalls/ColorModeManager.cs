using UnityEngine;

namespace SnakeBalls
{
	/// <summary>
	/// Colour mode (ball values are indexes into colors) is on while this component is enabled; the
	/// game mode turns it on and off with its GameObject.
	/// </summary>
	[AddComponentMenu("SnakeBalls/ColorModeManager")]
	public class ColorModeManager : MonoBehaviour
	{
		public Color[] colors = new Color[] { Color.red, Color.green, Color.blue, Color.yellow };
		[Tooltip("Colour last given to a ball.")]
		public Color lastBallColor = Color.white;

		static ColorModeManager instance;
		public static ColorModeManager Instance
		{
			get
			{
				return instance;
			}
		}

		public static bool ModeEnabled
		{
			get
			{
				return instance != null;
			}
		}

		public int ColorCount
		{
			get
			{
				return colors.Length;
			}
		}

		void OnEnable()
		{
			instance = this;
		}

		void OnDisable()
		{
			if (instance == this)
			{
				instance = null;
			}
		}
	}
}
