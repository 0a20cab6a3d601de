/*
 * Collectible ball item that shows a number. On enable it hooks skin and game-mode events, draws a
 * random value, refreshes its text and color, and registers with BallItemManager; OnDisable undoes
 * the hooks and the registration. In color mode the value is a color index, otherwise it lies
 * between SpawnManager's minimum and maximum, inclusive. Hit sends the item back to its pool.
 */
using UniGameMode;
using UniSkin;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace SnakeBalls
{
	[SelectionBase]
	[AddComponentMenu("SnakeBalls/BallItem")]
	public class BallItem : SpawnItem
	{

		[Header("Settings")]
		[SerializeField]
		private int value;

		[Header("Content")]
		public Text valueTextComponent;
		public Image BallImage;

		[Header("Positions")]
		public Transform top;

		[Header("Skin")]
		public SkinUserSimple skinUser;


		public int Value
		{
			get
			{
				return value;
			}
			// The refresh runs only when the value actually changes. SelectRandomValue writes the
			// field directly, so every caller of it runs OnValueChange afterwards.
			set
			{
				if (this.value != value)
				{
					this.value = value;
					OnValueChange();
				}
			}
		}

		/// <summary>
		/// The item's extent is the local height of the top marker.
		/// </summary>
		protected override float Extent
		{
			get
			{
				return top.localPosition.y;
			}
		}

		public void Hit()
		{
			DestroyPoolInstance();
		}

		private void OnEnable()
		{
			if (skinUser != null)
				skinUser.onSkinChange += OnSkinChange;

			skinUser.ParentSkinUser = SkinManager.Instance;

			// Warning initial value must be refreshed after SkinUser.ParentSkinUser set up
			// or SkinManager.Instance.Active = false throw an error on Start() first reference
			SelectRandomValue();
			OnValueChange();

			GameModeManager.onGameModeChange += OnGameModeChange;

			BallItemManager.Instance.Register(this);

			// aimbot context
			gameObject.layer = LayerMask.NameToLayer("BallItem");
		}

		private void OnDisable()
		{
			GameModeManager.onGameModeChange -= OnGameModeChange;

			if (BallItemManager.Instance != null)
			{
				BallItemManager.Instance.Unregister(this);
			}

			if (skinUser != null)
				skinUser.onSkinChange -= OnSkinChange;
		}

		/// <summary>
		/// In color mode the color follows the value. Otherwise it is always color 0: outside play
		/// mode it is read without skinUser, and during play through skinUser.
		/// </summary>
		private void OnValueChange()
		{
			valueTextComponent.text = value.ToString();
			if (ColorModeManager.ModeEnabled)
			{
				BallImage.color = BallColorManager.Instance.GetBallColor(value);
			}
			else
			{
				if (!Application.isPlaying)
					BallImage.color = BallColorManager.Instance.GetBallColor(0);
				else
					BallImage.color = BallColorManager.Instance.GetBallColor(0, 1, skinUser);
			}
		}

		private void OnGameModeChange()
		{
			SelectRandomValue();
			OnValueChange();
		}

		private void SelectRandomValue()
		{
			if (ColorModeManager.ModeEnabled)
			{
				// The integer Random.Range excludes its upper bound, so this gives a color index
				// from 0 to ColorCount - 1.
				value = Random.Range(0, ColorModeManager.Instance.ColorCount);
			}
			else
			{
				// The +1 makes maxBallValue reachable. For example, min 1 and max 5 yields a value
				// from 1 to 5.
				value = Random.Range(SpawnManager.Instance.minBallValue, SpawnManager.Instance.maxBallValue + 1);
			}
		}

		private void OnSkinChange()
		{
			OnValueChange();
		}
	}
}
