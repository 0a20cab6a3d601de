/*
 * Switches an activator to index 1 while a custom challenge is in progress and to 0 otherwise.
 */
using UnityEngine;
using UniActivation;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/CustomChallengeInProgressActivator")]
	public class CustomChallengeInProgressActivator : MonoBehaviour
	{
		public Activator activator;

		bool started;

		void OnEnable()
		{
			// The first enable runs before Start, so that update is left to Start; later
			// re-enables refresh here.
			if ( started )
			{
				UpdateActivation();
			}
		}

		void Start()
		{
			started = true;

			UpdateActivation();
		}

		void UpdateActivation()
		{
			activator.SelectedIndex = ChallengeManager.Instance.CustomChallengeInProgress ? 1 : 0;
		}
	}
}
