/*
 * Stores whether a named challenge is done in PlayerPrefs as an int under a key built from that
 * name.
 */
using UnityEngine;

namespace SnakeBalls
{
	public static class ChallengeCompletionSave
	{
		public static bool GetChallengeCompleted( string challengeName )
		{
			// A key that was never set reads as 0, so a challenge counts as done only after
			// SetChallengeCompleted.
			return PlayerPrefs.GetInt( GetChallengeCompletedKeySave( challengeName ), 0 ) == 1;
		}

		public static void SetChallengeCompleted( string challengeName )
		{
			PlayerPrefs.SetInt( GetChallengeCompletedKeySave( challengeName ), 1 );
		}

		static string GetChallengeCompletedKeySave( string challengeName )
		{
			// For example, "Forest" gives the key "ChallengeCompleted_Forest".
			return challengeCompleted_keySave + "_" + challengeName;
		}

		static string challengeCompleted_keySave = "ChallengeCompleted";
	}
}
