/*
 * Times how long has passed since a fury option was last offered, so callers can tell when another
 * is allowed.
 */
using UnityEngine;
using GameFramework;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/FuryOptionController")]
	public class FuryOptionController : GameBehaviour
	{
		float elapsedTimeWithoutOption;

		public bool OptionReady
		{
			get
			{
				// True once the elapsed time reaches furyOptionPeriod; stays true until
				// ResetTimer.
				return elapsedTimeWithoutOption >= FuryManager.Instance.furyOptionPeriod;
			}
		}

		public void ResetTimer()
		{
			elapsedTimeWithoutOption = 0;
		}

		protected override void OnLoadGame()
		{
			// Each game load starts the count at zero.
			ResetTimer();	
		}

		void Update()
		{
			// Time counts only during play: not before the game starts nor after game over.
			if ( !Game.IsGameStarted || Game.IsGameOver ) 
			{
				return;
			}

			elapsedTimeWithoutOption += Time.deltaTime;
		}
	}
}
