using UniSkin;
using UnityEngine;

namespace SnakeBalls
{
	/// <summary>
	/// Looks of a ball from its value (its place in the snake, 0 being the head, or its colour index
	/// in colour mode), the snake's length and the snake's skin.
	/// </summary>
	[AddComponentMenu("SnakeBalls/BallColorManager")]
	public class BallColorManager : MonoBehaviour
	{
		[Tooltip("Colour skin item of the balls.")]
		public string ballColorName = "Ball";
		public Sprite headSprite;
		public Sprite bodySprite;
		public float headScale = 1;
		[Tooltip("Scale of the last ball; the balls in between shrink evenly.")]
		public float tailScale = 1;

		static BallColorManager instance;
		public static BallColorManager Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Colour mode: colors[value]. Otherwise the skin's ball colour (the global skin when skin is null).
		/// </summary>
		public Color GetBallColor(int value, int ballCount = 0, SkinUserBase skin = null)
		{
			if (ColorModeManager.ModeEnabled)
			{
				ColorModeManager.Instance.lastBallColor = ColorModeManager.Instance.colors[value];
				return ColorModeManager.Instance.lastBallColor;
			}

			if (skin == null)
				skin = SkinManager.Instance;

			return skin.GetSkinItem<SkinItem_ColorBase>(ballColorName).GetColor(0);
		}

		public float GetBallScale(int value, int ballCount, SkinUserBase skin)
		{
			if (ballCount <= 1)
				return headScale;

			return Mathf.Lerp(headScale, tailScale, value / (float)(ballCount - 1));
		}

		public Sprite GetBallSprite(int value, int ballCount, SkinUserBase skin)
		{
			return value == 0 ? headSprite : bodySprite;
		}

		void Awake()
		{
			if (instance == null)
			{
				instance = this;
			}
			else
			{
				Debug.LogWarning("A singleton can only be instantiated once!");
				Destroy(gameObject);
			}
		}

		void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}
	}
}
