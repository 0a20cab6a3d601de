/*
 * Asset holding one challenge's name, skin and colour, made from the Customization/ChallengeData
 * menu and exposed through read-only properties.
 */
using UnityEngine;
using UniSkin;

namespace Views.PanelViews.ChallengePanelView.ChallengeItems
{
    [CreateAssetMenu(menuName = "Customization/ChallengeData")]
    public class ChallengeData : ScriptableObject
    {
        [SerializeField] private string _challengeName;
        [SerializeField] private Skin _challengeSettings;
        [SerializeField] private Color32 _challengeColor;

        public string ChallengeName => _challengeName;
        public Skin ChallengeSettings => _challengeSettings;
        public Color32 ChallengeColor => _challengeColor;
    }
}
