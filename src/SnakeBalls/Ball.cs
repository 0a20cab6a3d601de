/*
 * Pooled ball that belongs to a BallSnake and draws itself from its value. Value changes, OnEnable
 * and game mode changes refresh sprite, scale and colour through BallColorManager, using the
 * snake's ball count and skin. Hits go to the snake, while Cut and Kill end the ball once, leaving
 * a BallItem or an effect.
 */
using UnityEngine;
using UnityEngine.UI;
using UniPool;

namespace SnakeBalls
{
	[SelectionBase]
	[AddComponentMenu("SnakeBalls/Ball")]
	public class Ball : PoolInstance
	{
		[SerializeField]
		int value;

		public System.Action onFall;

		public Ball_MovementController movementController;
		public CircleCollider2D sphereCollider;
		public Image ballImage;

		bool killed = false;

		BallSnake snake = null;

		#region Accessors

		public float TopY
		{
			get
			{
				return transform.position.y + Radius;
			}
		}

		public float BottomY
		{
			get
			{
				return transform.position.y - Radius;
			}
		}

		public float Radius
		{
			get
			{
				return sphereCollider.radius;
			}
		}

		public BallSnake Snake
		{
            set
            {
				snake = value;
            }
			get
			{
				return snake;
			}
		}

		public bool CanHit
		{
			get
			{
				return snake.CanHit(this);
			}
		}

		public bool Killed
		{
			get
			{
				return killed;
			}
		}

		public int Value
		{
			set
			{
				// Redraws only on a real change. ForceSetValue always redraws, since sprite, scale
				// and colour also depend on the snake's ball count.
				if (value != this.value)
				{
					this.value = value;
					OnValueChange();
				}
			}
			get
			{
				return value;
			}
		}

		#endregion

		#region Public

		public void OverrideColor(Color color)
		{
			ballImage.color = color;
		}

		public void ResetColor()
		{
			UpdateColor();
		}

		public void ForceSetValue(int newValue)
		{
			this.value = newValue;
			OnValueChange();
		}

		public void Hit(Block block = null)
		{
			if (!CanHit)
			{
				return;
			}

			if (block != null)
			{
				snake.NotifyBlockScore(block);
			}

			// The block score is reported before this check, so an invincible snake still scores
			// the block but snake.Hit is skipped.
			if (snake.Invincible)
			{
				return;
			}

			snake.Hit(this, block);
		}

		public void Cut()
		{
			// killed is set before the ball returns to the pool, so a later Cut or Kill does
			// nothing; OnEnable resets it on reuse.
			if (killed)
			{
				return;
			}

			killed = true;

			BallItem ballItem = BallItemFactory.Instance.CreateBallItem();
			ballItem.Value = 1;
			ballItem.transform.position = transform.position;
			
			// The dropped item uses the snake's skin override when there is one, otherwise the
			// global skin manager.
			if (snake.skinOverride == null)
			{
				ballItem.skinUser.ParentSkinUser = UniSkin.SkinManager.Instance;
			}
			else
			{
				ballItem.skinUser.ParentSkinUser = snake.skinOverride;
			}

			DestroyPoolInstance();
		}

		public void Kill()
		{
			if (killed)
			{
				return;
			}

			killed = true;

			BallFx ballFx = BallFxFactory.Instance.CreateBallFx();
			ballFx.transform.position = transform.position;
			ballFx.InitializeColor(Value, snake.skinOverride);

			DestroyPoolInstance();
		}

		#endregion

		#region Events

        private void OnEnable()
        {
			killed = false;

			ballImage.transform.up = Vector3.up;
			OnValueChange();
			UniGameMode.GameModeManager.onGameModeChange += OnGameModeChange;
        }

		void OnDisable()
		{
			UniGameMode.GameModeManager.onGameModeChange -= OnGameModeChange;
		}

		#endregion

		#region Private

		void OnValueChange()
		{
			int ballCount = 0;
			UniSkin.SkinUserBase skin = null;

			// Without a snake, the lookups use a ball count of 0 and no skin override.
			if (snake != null)
			{
				ballCount = snake.BallCount;
				skin = snake.skinOverride;
			}

			UpdateColor();
			ballImage.sprite = BallColorManager.Instance.GetBallSprite(value, ballCount, skin);
			ballImage.transform.localScale = Vector3.one * BallColorManager.Instance.GetBallScale(value, ballCount, skin);
		}

		void OnGameModeChange()
		{
			OnValueChange();
		}

		void UpdateColor()
		{
			if (Snake == null)
				return;

			// While fury is in progress the current colour is kept, so a colour set through
			// OverrideColor is not replaced.
			if (FuryManager.FuryAvailable && Snake.furyController.FuryInProgress)
            	return;

			ballImage.color = BallColorManager.Instance.GetBallColor(value, snake.BallCount, snake.skinOverride);
		}

		#endregion
	}
}
