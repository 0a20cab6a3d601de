/*
 * Points to the player's BallSnake set in the Inspector; PlayerSnake reads the same field, and the
 * first manager to wake becomes Instance.
 */
using UnityEngine;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/BallSnakeManager")]
	public class BallSnakeManager : MonoBehaviour
	{
		public BallSnake playerSnake;

		static BallSnakeManager instance;
		public static BallSnakeManager Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// A read-only view; the public playerSnake field can still be assigned directly.
		/// </summary>
		public BallSnake PlayerSnake
		{
			get
			{
				return playerSnake;
			}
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
