/*
 * Holds Inspector values for snake movement, body size and death. This class only stores them and
 * exposes itself through Instance.
 */
using UnityEngine;

namespace SnakeBalls
{
	/// <summary>
	/// Movement tuning shared by every snake.
	/// </summary>
	[AddComponentMenu("SnakeBalls/BallMovementManager")]
	public class BallMovementManager : MonoBehaviour
	{
		[Header("Horizontal")]
		[Tooltip("Half the width of the band the head may steer in, centred on x 0.")]
		public float HorizontalAmplitudeMax = 4.5f;
		[Tooltip("World units the head moves per centimetre of finger drag.")]
		public float HorizontalCentimeterToWorldUnit = 1.5f;
		public float HorizontalSmoothTime = 0.05f;
		public bool limitHorizontalSpeed = true;
		public float HorizontalSpeedMax = 30;

		[Header("Vertical")]
		[Tooltip("Forward speed at the start of a run.")]
		public float verticalSpeed = 6;
		[Tooltip("Forward speed gained per unit traveled, in EBallSpeedMode.Accelerate.")]
		public float verticalAcceleration = 0.01f;
		public float verticalSpeedMax = 12;
		public float VerticalSmoothTime = 0.2f;
		[Tooltip("Share of the forward speed lost at full sideways speed.")]
		public float verticalToHorizontalWeight = 0.5f;
		[Tooltip("Sideways speed that counts as full.")]
		public float verticalToHorizontalTreshold = 20;
		[Tooltip("Forward speed factor while a slow power-up runs.")]
		public float slowSpeedScale = 0.5f;

		[Header("Body")]
		[Tooltip("Collider radius factor of the body balls in versus mode.")]
		public float bodyRadiusScale = 1;

		[Header("Death")]
		[Tooltip("When set, the player's snake losing its last ball does not end the game.")]
		public bool disableGameOverAtDeath = false;

		static BallMovementManager instance;
		public static BallMovementManager Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// The first one to wake holds Instance. A later duplicate logs a warning and destroys its
		/// GameObject, so its values are never seen through Instance.
		/// </summary>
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
			// Cleared only if this object holds it, so a destroyed duplicate cannot clear the one
			// in use.
			if (instance == this)
			{
				instance = null;
			}
		}
	}
}
