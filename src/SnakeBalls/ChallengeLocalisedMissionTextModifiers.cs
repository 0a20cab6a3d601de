/*
 * Builds the mission text for a challenge from localised terms. Each modifier looks up its term
 * and replaces numbered tags with values from its skin items, and the component joins all
 * modifiers into one bulleted block.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using UniSkin;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/ChallengeLocalisedMissionTextModifiers")]
	public class ChallengeLocalisedMissionTextModifiers : MonoBehaviour
	{
		[System.Serializable]
		public class MissionTextModifier
		{
			public string localisationId;
			public List<SkinItemBase> skinItems;

			public string GetMissionText()
			{
				string missionText = LocalizationManager.GetTermTranslation( "ChallengeMissions/" + localisationId );

				// Tag "[i]" is matched to the item at index i; items that are not SkinItem_IntBase
				// leave their tag in the text.
				for ( int i = 0; i < skinItems.Count; ++i )
				{
					string tag = "[" + i + "]";
					var skinItem = skinItems[ i ];

					if ( skinItem is SkinItem_IntBase )
					{
						missionText = missionText.Replace( tag, ( skinItem as SkinItem_IntBase ).GetInt( 0, 1 ).ToString() );
					}
				}
				
				return missionText;
			}
		}

		public List<MissionTextModifier> modifiers;

		public string GetMissionText()
		{
			string missionText = string.Empty;
			foreach ( var missionTextModifier in modifiers )
			{
				// Each entry starts with a newline, so a non-empty result begins with "\n"; an
				// empty modifier list gives an empty string.
				missionText += "\n- " + missionTextModifier.GetMissionText();
			}

			return missionText;
		}

	}
}
