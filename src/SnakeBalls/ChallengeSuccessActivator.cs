/*
 * Shows the challenge result by switching an activator: index 0 while waiting, 1 on success, 2 on
 * failure.
 */
using UnityEngine;
using UniActivation;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/ChallengeSuccessActivator")]
	public class ChallengeSuccessActivator : MonoBehaviour
	{
		public Activator activator;

		void OnEnable()
		{
			// Each time this is enabled the display goes back to the waiting state.
			activator.SelectedIndex = 0;
		}

		void Awake()
		{
			// The subscription lasts from Awake to OnDestroy, whether or not the component is
			// enabled.
			ChallengeManager.onChallengeCompleted += OnChallengeCompleted;
		}

		void OnDestroy()
		{
			ChallengeManager.onChallengeCompleted -= OnChallengeCompleted;
		}

		void OnChallengeCompleted( bool success )
		{
			activator.SelectedIndex = !success ? 2 : 1;
		}
	}
}
