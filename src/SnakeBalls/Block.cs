using System;
using Models.Enums;
using UnityEngine;
using UnityEngine.UI;

namespace SnakeBalls
{
	/// <summary>
	/// A numbered block: the snake's head pays one ball per point of Value to break it. The creator
	/// sets StartValue and registers the block with BlockManager.
	/// </summary>
	[SelectionBase]
	[AddComponentMenu("SnakeBalls/Block")]
	public class Block : SpawnItem
	{
		public static Action<Block> onBlockKilled;
		public static Action<Block> onBlockRecycled;

		[SerializeField]
		BlockTypes blockType = BlockTypes.Unknown;

		[SerializeField]
		int startValue;

		public Text valueTextComponent;
		public Image blockImage;

		int value;
		bool killed;

		/// <summary>
		/// The ball whose hit broke the block; null when it was cleared otherwise (a bomb, a
		/// challenge).
		/// </summary>
		public Ball Killer { get; private set; }

		public BlockTypes BlockType
		{
			get
			{
				return blockType;
			}
		}

		/// <summary>
		/// Setting it also resets the current Value.
		/// </summary>
		public int StartValue
		{
			get
			{
				return startValue;
			}
			set
			{
				startValue = value;
				Value = value;
			}
		}

		/// <summary>
		/// Points left to break.
		/// </summary>
		public int Value
		{
			get
			{
				return value;
			}
			set
			{
				this.value = value;
				valueTextComponent.text = value.ToString();
				blockImage.color = BlockColorManager.Instance.GetBlockColor(value);
			}
		}

		public void Kill(Ball ball)
		{
			if (killed)
				return;

			killed = true;
			Killer = ball;

			if (onBlockKilled != null)
				onBlockKilled(this);

			DestroyPoolInstance();
		}

		public override void OnDestroy_Pool()
		{
			base.OnDestroy_Pool();

			if (onBlockRecycled != null)
				onBlockRecycled(this);
		}

		void OnEnable()
		{
			killed = false;
			Value = startValue;
		}

		void OnCollisionEnter2D(Collision2D collision)
		{
			ProcessCollision(collision.collider);
		}

		void OnTriggerEnter2D(Collider2D otherCollider)
		{
			ProcessCollision(otherCollider);
		}

		void ProcessCollision(Collider2D otherCollider)
		{
			var ball_Collider = otherCollider.GetComponent<Ball_Collider>();
			if (ball_Collider == null || killed)
				return;

			ball_Collider.ball.Hit(this);
		}
	}
}
