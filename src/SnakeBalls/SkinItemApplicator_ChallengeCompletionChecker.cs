/*
 * Links the current challenge goal skin item to the game: the goal is looked up on every skin
 * change, and challenge start and end events are forwarded to it. Each LateUpdate during a started
 * game that is not over advances the goal, then, if it reports completion, asks it for success and
 * passes that result first to the goal and then to the ChallengeManager.
 */
using UnityEngine;
using UniSkin;
using GameFramework;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/SkinItemApplicator_ChallengeCompletionChecker")]
    public class SkinItemApplicator_ChallengeCompletionChecker : SkinItemApplicatorBase
    {
        public ChallengeManager challengeManager = null;
        SkinItem_ChallengeGoalBase goal = null;

        protected override void OnSkinChange()
        {
            goal = GetSkinItem<SkinItem_ChallengeGoalBase>(skinItemName);
        }

        protected override void OnAwake()
        {
            // Resolves the goal before subscribing so forwarded events already have a goal to
            // reach.
            OnSkinChange();

            //C'est important que ce script soit le premier à s'exécuter sur les events OnChallengeStart, 
            //on ne peut pas lui controler directement donc on enregistre avant Game.onGameStart
            ChallengeManager.onChallengeStart += OnChallengeStart;
            ChallengeManager.onChallengeEnd += OnChallengeEnd;
        }

        protected override void OnAwakeEnd()
        {
            ChallengeManager.onChallengeStart -= OnChallengeStart;
            ChallengeManager.onChallengeEnd -= OnChallengeEnd;
        }

        //Le goal missiondoit être vérifié après l'update des scripts qui y participent.
        void LateUpdate()
        {
            if(goal==null)
            {
                return;
            }

            if(GameFramework.Game.Instance==null || GameFramework.Game.Instance.IsGameOver || !GameFramework.Game.Instance.IsGameStarted)
            {
                return;
            }

            // Updating before checking lets this frame's timers and distances count toward
            // completion. Completion is not latched here, so the goal's own state decides whether
            // it reports again next frame.
            goal.NotifyUpdateChallenge();

            if (goal.CheckIfChallengeCompleted())
            {
                bool success = goal.CheckIfChallengeSuccessfull();
                goal.NotifyChallengeCompleted(success);
                challengeManager.NotifyChallengeCompleted(success);
            }
        }

        void OnChallengeStart()
        {
            if(goal!=null)
            {
                goal.NotifyChallengeStart();
            }
        }

        void OnChallengeEnd()
        {
            if(goal!=null)
            {
                goal.NotifyChallengeEnd();
            }
        }
    }
}
