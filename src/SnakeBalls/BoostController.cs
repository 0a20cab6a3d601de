using UnityEngine;

namespace SnakeBalls
{
	/// <summary>
	/// A short burst of forward speed for its snake: for duration seconds the snake runs at least at
	/// baseSpeed, plus boost.
	/// </summary>
	[AddComponentMenu("SnakeBalls/BoostController")]
	public class BoostController : GameFramework.GameBehaviour
	{
		float boost;
		float baseSpeed;
		float remainingTime;

		public void StartBoost(float duration, float boost, float baseSpeed)
		{
			remainingTime = duration;
			this.boost = boost;
			this.baseSpeed = baseSpeed;
		}

		/// <summary>
		/// The snake's speed once the boost running (if any) is applied.
		/// </summary>
		public float GetSpeed(float speed)
		{
			if (remainingTime <= 0)
				return speed;

			return Mathf.Max(speed, baseSpeed) + boost;
		}

		protected override void OnLoadGame()
		{
			remainingTime = 0;
		}

		void Update()
		{
			if (remainingTime > 0)
				remainingTime -= Time.deltaTime;
		}
	}
}
