// The host's part: what versus mode and the power-ups add to the playing field - the UI switched by versus mode, the
// username field, the fury colours of the AI snakes and a locked block on the track.
using SnakeBalls;
using UniActivation;
using UnityEngine;

namespace Example
{
    public partial class Scene
    {
        /// <summary>Best score (0) or best placement (1), switched by versus mode.</summary>
        public Activator VersusActivator;
        public PlayerUsernameField UsernameField;
        public LockedBlock LockedBlock;

        static partial void BuildVersus(Scene scene)
        {
            scene.VersusActivator = NewActivator(scene.Canvas.transform, "BestScoreOrPlacement", "BestScore", "BestPlacement");
            scene.VersusActivator.gameObject.AddComponent<SelectActivationWhenVersusMode>().activator = scene.VersusActivator;
            scene.VersusActivator.gameObject.SetActive(true);

            scene.UsernameField = Add<PlayerUsernameField>(scene.Canvas.transform, "PlayerUsernameField");

            var ai = AIFactory.Instance.prefab;
            ai.gameObject.AddComponent<FuryColorController>().snake = ai.snake;

            // A solid block the snake cannot break; its collider sits on a child that points back to it.
            var locked = new GameObject("LockedBlock");
            locked.transform.SetParent(scene.Track);
            locked.transform.position = new Vector3(0, 30, 0);
            scene.LockedBlock = locked.AddComponent<LockedBlock>();
            var lockedCollider = new GameObject("Collider");
            lockedCollider.transform.SetParent(locked.transform, false);
            lockedCollider.AddComponent<CircleCollider2D>();
            lockedCollider.AddComponent<LockedBlock_Reference>().lockedBlock = scene.LockedBlock;
        }
    }
}
