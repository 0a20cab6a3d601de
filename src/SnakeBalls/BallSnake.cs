using System;
using System.Collections.Generic;
using UniSkin;
using UnityEngine;

namespace SnakeBalls
{
	/// <summary>
	/// A row of balls led by its head (MainBall, balls[0]). Only the head moves by itself, steered
	/// by input; each body ball keeps spacing behind the ball ahead of it. Blocks take balls from
	/// the head, ball items add balls at the tail. The player's snake running out of balls ends the
	/// game.
	/// </summary>
	[AddComponentMenu("SnakeBalls/BallSnake")]
	public class BallSnake : GameFramework.GameBehaviour
	{
		public static Action onSnakeLengthChange;

		public Input_Base input;
		public FuryController furyController;
		public BoostController boostController;
		public bool player = false;

		[Tooltip("OPTIONAL: skin of this snake; the global skin when not set.")]
		public SkinUserBase skinOverride;

		[Tooltip("Distance between two balls, in ball diameters.")]
		public float spacingScale = 1;

		[SerializeField]
		int startBallCount = 4;

		[Header("Skin")]
		public string speedModeSkinItemName = "BallSpeedMode";
		public string orientationModeSkinItemName = "SnakeOrientationMode";

		readonly List<Ball> balls = new List<Ball>();

		EBallSpeedMode speedMode = EBallSpeedMode.Constant;
		ESnakeOrientationMode orientationMode = ESnakeOrientationMode.FollowTangent;

		float distanceTraveled;
		Ball lastHead;
		Vector3 lastHeadPosition;
		bool slowed;

		#region Accessors

		public Ball MainBall
		{
			get
			{
				return balls.Count > 0 ? balls[0] : null;
			}
		}

		public List<Ball> Balls
		{
			get
			{
				return balls;
			}
		}

		public int BallCount
		{
			get
			{
				return balls.Count;
			}
		}

		/// <summary>
		/// Setting it lays the snake out anew at this object's position.
		/// </summary>
		public int StartBallCount
		{
			get
			{
				return startBallCount;
			}
			set
			{
				startBallCount = value;
				Initialize();
			}
		}

		public int SnakeScore { get; set; }

		/// <summary>
		/// Forward distance covered by the head since the snake was laid out.
		/// </summary>
		public float DistanceTraveled
		{
			get
			{
				return distanceTraveled;
			}
		}

		public bool Invincible
		{
			get
			{
				return furyController.FuryInProgress;
			}
		}

		/// <summary>
		/// Forward speed from the skin's speed mode and a running slow power-up, boost left out.
		/// </summary>
		public float BaseVerticalSpeedWithModifiers
		{
			get
			{
				var manager = BallMovementManager.Instance;
				float speed = manager.verticalSpeed;
				if (speedMode == EBallSpeedMode.Accelerate)
					speed = Mathf.Min(speed + distanceTraveled * manager.verticalAcceleration, manager.verticalSpeedMax);
				if (slowed)
					speed *= manager.slowSpeedScale;
				return speed;
			}
		}

		public float VerticalSpeed
		{
			get
			{
				return boostController.GetSpeed(BaseVerticalSpeedWithModifiers);
			}
		}

		float Spacing
		{
			get
			{
				return MainBall.Radius * 2 * spacingScale;
			}
		}

		#endregion

		#region Public

		/// <summary>
		/// Only the head hits.
		/// </summary>
		public bool CanHit(Ball ball)
		{
			return ball == MainBall;
		}

		/// <summary>
		/// The points the head breaks count: the block's value when invincible (which also breaks
		/// the block), else as many as the snake can pay.
		/// </summary>
		public void NotifyBlockScore(Block block)
		{
			if (Invincible)
			{
				AddScore(block.Value);
				block.Kill(MainBall);
				return;
			}

			AddScore(Mathf.Min(block.Value, BallCount));
		}

		/// <summary>
		/// Without a block the head is lost. A block takes one ball per point, from the head, and
		/// breaks once paid in full.
		/// </summary>
		public void Hit(Ball ball, Block block)
		{
			int count = 1;
			if (block != null)
			{
				count = Mathf.Min(block.Value, BallCount);
				block.Value -= count;
			}

			for (int i = 0; i < count; i++)
			{
				var head = balls[0];
				balls.RemoveAt(0);
				head.Kill();
			}

			if (block != null && block.Value <= 0)
				block.Kill(ball);

			OnLengthChange();
		}

		/// <summary>
		/// The ball and every ball behind it drop off as ball items.
		/// </summary>
		public void Cut(Ball ball)
		{
			int index = balls.IndexOf(ball);
			for (int i = balls.Count - 1; i >= index; i--)
			{
				var cutBall = balls[i];
				balls.RemoveAt(i);
				cutBall.Cut();
			}

			OnLengthChange();
		}

		/// <summary>
		/// Adds count balls at the tail. The player's snake also earns them as "Ball" money.
		/// </summary>
		public void Give(int count)
		{
			AddBalls(count);

			if (player)
				UniMoney.MoneyManager.Instance.AddMoney("Ball", count);

			OnLengthChange();
		}

		public void AddScore(int score)
		{
			SnakeScore += score;

			if (player)
				GameFramework.SimpleGame.ScoreManager.Instance.AddScore(score);
		}

		#endregion

		#region Events

		protected override void OnAwake()
		{
			SnakeBalls.PowerUpControllers.SlowController.OnSlowStart += OnSlowStart;
			SnakeBalls.PowerUpControllers.SlowController.OnSlowStop += OnSlowStop;
		}

		protected override void OnAwakeEnd()
		{
			SnakeBalls.PowerUpControllers.SlowController.OnSlowStart -= OnSlowStart;
			SnakeBalls.PowerUpControllers.SlowController.OnSlowStop -= OnSlowStop;
		}

		protected override void OnLoadGame()
		{
			// A fury or a slow still running ends with the run: FuryController clears its own without
			// a stop, and SlowController raises no stop after game over.
			furyController.StopFury();
			slowed = false;

			if (player)
				Initialize();
		}

		void OnDisable()
		{
			Clear();
		}

		void Update()
		{
			if (balls.Count == 0)
				return;

			var head = balls[0];
			Vector3 headPosition = head.transform.position;
			if (head == lastHead)
			{
				distanceTraveled += Mathf.Max(0, headPosition.y - lastHeadPosition.y);

				if (orientationMode == ESnakeOrientationMode.FollowTangent && headPosition != lastHeadPosition)
					head.ballImage.transform.up = (headPosition - lastHeadPosition).normalized;
			}
			lastHead = head;
			lastHeadPosition = headPosition;

			// Each body ball is pulled to spacing behind the ball ahead of it.
			float spacing = Spacing;
			for (int i = 1; i < balls.Count; i++)
			{
				Vector3 ahead = balls[i - 1].transform.position;
				Vector3 direction = (ahead - balls[i].transform.position).normalized;
				balls[i].transform.position = ahead - direction * spacing;

				if (orientationMode == ESnakeOrientationMode.FollowTangent)
					balls[i].ballImage.transform.up = direction;
			}
		}

		void OnSlowStart()
		{
			slowed = true;
		}

		void OnSlowStop()
		{
			slowed = false;
		}

		#endregion

		#region Private

		/// <summary>
		/// Lays out StartBallCount balls downwards from this object's position, with the skin's
		/// speed and orientation modes.
		/// </summary>
		void Initialize()
		{
			Clear();

			SkinUserBase skin = skinOverride != null ? skinOverride : SkinManager.Instance;
			var speedModeItem = skin.GetSkinItem<SkinItem_EBallSpeedMode>(speedModeSkinItemName);
			speedMode = speedModeItem != null ? speedModeItem.mode : EBallSpeedMode.Constant;
			var orientationModeItem = skin.GetSkinItem<SkinItem_ESnakeOrientationMode>(orientationModeSkinItemName);
			orientationMode = orientationModeItem != null ? orientationModeItem.mode : ESnakeOrientationMode.FollowTangent;

			SnakeScore = 0;
			distanceTraveled = 0;
			lastHead = null;

			AddBalls(startBallCount);
			OnLengthChange();
		}

		void AddBalls(int count)
		{
			for (int i = 0; i < count; i++)
			{
				var ball = BallFactory.Instance.CreateBall();
				ball.Snake = this;
				ball.movementController.Active = balls.Count == 0;

				if (balls.Count == 0)
				{
					ball.movementController.Position_Physical = transform.position;
				}
				else
				{
					ball.transform.position = balls[balls.Count - 1].transform.position + Vector3.down * Spacing;
				}

				balls.Add(ball);
			}
		}

		void Clear()
		{
			// A ball may already be destroyed when the scene is torn down.
			foreach (var ball in balls)
				if (ball != null)
					ball.DestroyPoolInstance();

			balls.Clear();
		}

		/// <summary>
		/// The head is the only active ball; values follow the places in the snake (colour
		/// indexes in colour mode). An emptied player snake ends the game.
		/// </summary>
		void OnLengthChange()
		{
			for (int i = 0; i < balls.Count; i++)
			{
				balls[i].movementController.Active = i == 0;
				balls[i].ForceSetValue(ColorModeManager.ModeEnabled ? i % ColorModeManager.Instance.ColorCount : i);
			}

			if (!player)
				return;

			if (onSnakeLengthChange != null)
				onSnakeLengthChange();

			if (balls.Count == 0 && !BallMovementManager.Instance.disableGameOverAtDeath)
				GameFramework.Game.Instance.GameOver();
		}

		#endregion
	}
}
