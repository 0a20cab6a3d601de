/*
 * On the first LateUpdate after each enable, scrolls a ScrollRect vertically to a skin selector.
 * The target is the first selector whose challenge is uncompleted. If all are completed it uses
 * the last selector, and if there are none it does nothing. With onlyFirstTime set, only the first
 * enable ever scrolls.
 */
using UnityEngine;
using UnityEngine.UI;
using UniSkin;
using GameFramework.SimpleGame.Skin;

namespace SnakeBalls
{
    // When launching the game, initialize the view to see the first skin icon
    // that we haven't completed and its challenges
    [AddComponentMenu("SnakeBalls/InitializeScrollViewToSeeFirstUncompletedChallengeIcon")]
    public class InitializeScrollViewToSeeFirstUncompletedChallengeIcon : MonoBehaviour
    {
        public ScrollRect scrollRect;
        public SkinSelectorsSpawner skinSelectorsSpanwer;
        public bool onlyFirstTime = true;

        Transform Target
        {
            get
            {
                // Goes through SkinSelectors in list order, so "first uncompleted" means first in
                // that list.
                foreach (var skinSelector in skinSelectorsSpanwer.SkinSelectors)
                {
                    var iconCompletion = skinSelector.GetComponent<ChallengeIconCompletion>();
                    if (!iconCompletion.ChallengeCompleted)
                        return skinSelector.transform;
                }

                if (skinSelectorsSpanwer.SkinSelectors.Count > 0)
                    return skinSelectorsSpanwer.SkinSelectors[skinSelectorsSpanwer.SkinSelectors.Count - 1].transform;

                return null;
            }
        }

        bool alreadyInitialized;
        bool firstUpdate = true;

        void OnEnable()
        {
            firstUpdate = true;
        }

        void LateUpdate()
        {
            if (firstUpdate)
            {
                FirstUpdate();
                // Cleared after the call so later frames skip it until the next enable sets it
                // again.
                firstUpdate = false;
            }
        }
        void FirstUpdate()
        {
            if (onlyFirstTime && alreadyInitialized)
                return;

            alreadyInitialized = true;

            InitializeScrollView();
        }

        void InitializeScrollView()
        {
            var target = Target;
            if (target == null)
                return;
            var content = scrollRect.content;

            // Move the scrollRect position to the one we want

            var distanceY = content.parent.InverseTransformPoint(target.position).y;
            // The target's y in the content parent's space is its offset from that parent's
            // origin. Subtracting it moves the target onto the origin; a target at y -300 moves
            // the content up by 300.
            content.localPosition -= distanceY * Vector3.up;

            // The shift can overshoot the scroll range near either end, so the normalized position
            // is clamped back into 0..1.
            var normalizedPosition = scrollRect.verticalNormalizedPosition;
            if (normalizedPosition < 0.0f)
                scrollRect.verticalNormalizedPosition = 0.0f;
            else if (normalizedPosition > 1.0f)
                scrollRect.verticalNormalizedPosition = 1.0f;
        }
    }
}
