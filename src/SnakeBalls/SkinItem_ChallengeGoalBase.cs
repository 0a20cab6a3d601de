/*
 * Base for challenge goals stored as skin items. A driver calls the public Notify methods, which
 * forward to protected hooks that subclasses override: start, a per-frame update, completion with
 * a success flag, and end. By default a goal never reports completion, always counts as successful
 * and has empty texts; subclasses raise onGoalProgress through NotifyGoalProgress when their
 * progress changes.
 */
using System;
using UnityEngine;
using UniSkin;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/SkinItem_ChallengeGoalBase")]
    public abstract class SkinItem_ChallengeGoalBase : SkinItemBase
    {
        public Action onGoalProgress;
        public ChallengeLocalisedMissionTextModifiers modifiers;

        public void NotifyChallengeStart()
        {
            OnChallengeStart();
        }

        public void NotifyChallengeEnd()
        {
            OnChallengeEnd();
        }

        public void NotifyChallengeCompleted(bool success)
        {
            OnChallengeCompleted(success);
        }
        public void NotifyUpdateChallenge()
        {
            OnUpdateChallenge();
        }

        public virtual bool CheckIfChallengeCompleted()
        {
            return false;
        }

        public virtual bool CheckIfChallengeSuccessfull()
        {
            return true;
        }

        public string GetMissionText(bool includeModifiers)
        {
            if (includeModifiers)
            {
                return GetMissionTextWithModifiers();
            }

            return GetMissionText();
        }

        public virtual string GetMissionText()
        {
            return string.Empty;
        }

        public virtual string GetMissionTextWithModifiers()
        {
            string text = GetMissionText();

            if (modifiers != null)
            {
                // The modifier text is appended directly with no separator, so any spacing must
                // come from the modifier text itself.
                text = text + modifiers.GetMissionText();
            }

            return text;
        }

        public virtual string GetProgressionText()
        {
            return string.Empty;
        }

        protected virtual void OnChallengeStart()
        {

        }

        protected virtual void OnChallengeEnd()
        {

        }

        protected virtual void OnChallengeCompleted(bool success)
        {
        }

        protected virtual void OnUpdateChallenge()
        {

        }

        protected void NotifyGoalProgress()
        {
            // The null check avoids a NullReferenceException when nothing has subscribed.
            if (onGoalProgress != null)
            {
                onGoalProgress();
            }
        }
    }
}
