using UniSkin;
using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// Sits on a challenge icon next to its SkinSelector and tells whether that challenge has been
    /// completed, by the challenge name its skin carries.
    /// </summary>
    [AddComponentMenu("SnakeBalls/ChallengeIconCompletion")]
    public class ChallengeIconCompletion : MonoBehaviour
    {
        public bool ChallengeCompleted
        {
            get
            {
                var skinSelector = GetComponent<SkinSelector>();
                return ChallengeCompletionSave.GetChallengeCompleted(skinSelector.GetSkinItem<SkinItem_StringBase>("ChallengeName").GetString());
            }
        }
    }
}
