/*
 * Fills the Text on the same object with the current goal's mission text on each skin change,
 * leaving it empty when no goal is found; includeModifiers decides whether the modifier text is
 * appended.
 */
using UnityEngine;
using UnityEngine.UI;
using UniSkin;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/SkinItemApplicator_ChallengeMissionText")]
    public class SkinItemApplicator_ChallengeMissionText : SkinItemApplicatorBase
    {
        Text textComponent = null;
        public bool includeModifiers = true;

        protected override void OnSkinChange()
        {
            SkinItem_ChallengeGoalBase goal = GetSkinItem<SkinItem_ChallengeGoalBase>(skinItemName);
            if(textComponent==null)
            {
                textComponent = GetComponent<Text>();
            }
            if(goal==null)
            {
                textComponent.text = string.Empty;
            }
            else
            {
                textComponent.text = goal.GetMissionText(includeModifiers);
            }
        }


    }
}
