/*
 * Scroller cell that shows one challenge and starts it. SetData numbers the cell, colours it, puts
 * the challenge's skin into the cell's skin selector and splits the mission text into a header and
 * an info line. OnStartButtonClicked hands that selector to the challenge manager and reports the
 * start with the stored number.
 */
using EnhancedUI.EnhancedScroller;
using Dranolio.Plugins.PanLog;
using SnakeBalls;
using UnityEngine;
using UnityEngine.UI;
using UniSkin;

namespace Views.PanelViews.ChallengePanelView.ChallengeItems
{
    public class ChallengeItem : EnhancedScrollerCellView
    {
        public SkinSelector ChallengeSkinSelector;
        [SerializeField] private Text _challengeNumber;
        [SerializeField] private Image _challengeNumberInnerImage;
        [SerializeField] private Text _challengeHeaderText;
        [SerializeField] private Text _challengeInfoText;
        
        private int _challengeNo;
        private PanLog _log = new(nameof(ChallengeItem), DebugLevels.Error);

        public void SetData(ChallengeData challengeData, int index)
        {
            try
            {
                // The incoming index is zero-based and the shown number one-based, so index 0
                // displays "1"; the same number is kept for analytics.
                index++;
                _challengeNo = index;
                
                _challengeNumber.text = index.ToString();
                _challengeNumberInnerImage.color = challengeData.ChallengeColor;
        
                // Slot 2 of the selector is overwritten with this challenge's skin, so the
                // selector passed on start carries this cell's challenge.
                ChallengeSkinSelector.skins[2] = challengeData.ChallengeSettings;
                var challengeText = challengeData.ChallengeSettings.GetComponent<SkinItem_ChallengeGoalBase>().GetMissionText(true);
                // The text splits at the first dash; later pieces keep their dashes, so "A-B-C"
                // gives header "A" and info "-B-C".
                if (challengeText.Contains("-"))
                {
                    string[] tokens = challengeText.Split('-');
                    _challengeHeaderText.text = tokens[0];
                    _challengeInfoText.gameObject.SetActive(true);
                    _challengeInfoText.text = string.Empty;
                    var infoText = string.Empty;
                    for (int i = 1; i < tokens.Length; i++)
                    {
                        infoText += "-" + tokens[i];
                    }

                    _challengeInfoText.text = infoText;
                }
                else
                {
                    _challengeInfoText.gameObject.SetActive(false);
                    _challengeHeaderText.text = challengeText;
                }
            }
            catch
            {
                // Any failure is only logged, and the fields set before it keep their new values.
                _log.Error("Failed At challenge item", "ChallengeItem.SetData");
                _log.Error($"is ChallengeItemData Null? :{challengeData == null}", "ChallengeItem.SetData");
                _log.Error($"is data.ChallengeSettings Null? :{challengeData == null || challengeData.ChallengeSettings == null}", "ChallengeItem.SetData");
            }
        }
        /// <summary>
        /// Delegates the lookup to the shared SkinManager by name.
        /// </summary>
        public SkinItemType GetSkinItem<SkinItemType>(string skinItemName) where SkinItemType : SkinItemBase
        {
            return SkinManager.Instance.GetSkinItem<SkinItemType>(skinItemName);
        }

        public void OnStartButtonClicked()
        {
            ChallengeManager.Instance.StartCustomChallenge(ChallengeSkinSelector);

            // The analytics flag is true only when continueUsedThisPlay is exactly 1; the event is
            // otherwise the same.
            if (GameFramework.SimpleGame.ContinueManager.Instance.continueUsedThisPlay == 1)
            {
                Game.Scripts.Controllers.AnalyticsController.Instance.ReportChallengeGameStartEvent(_challengeNo,
                    ChallengeSkinSelector.GetSkinItem<SkinItem_String>("ChallengeName").GetString(0, 1), true);
            }
            else
            {
                Game.Scripts.Controllers.AnalyticsController.Instance.ReportChallengeGameStartEvent(_challengeNo,
                    ChallengeSkinSelector.GetSkinItem<SkinItem_String>("ChallengeName").GetString(0, 1), false);
            }
        }
    }
}
