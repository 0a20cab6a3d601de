// Stand-in for the Unity engine (UnityEngine): 2D physics components. No simulation: a body's velocity (and gravity)
// moves its transform each fixed step; contacts come from the host (EngineHost.Collide).
namespace UnityEngine
{
    public enum RigidbodyConstraints2D
    {
        FreezeRotation = 4
    }

    public enum RigidbodyInterpolation2D
    {
        None,
        Interpolate
    }

    public enum CollisionDetectionMode2D
    {
        Discrete,
        Continuous
    }

    public class Rigidbody2D : Component
    {
        // Unity's default Physics2D.gravity.
        private static readonly Vector2 Gravity = new Vector2(0f, -9.81f);

        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public RigidbodyConstraints2D constraints { get; set; }
        /// <summary>
        /// Interpolation and collision detection mode are only held in this stub; in Unity they
        /// smooth drawn motion between physics steps and sweep fast bodies for contacts.
        /// </summary>
        public RigidbodyInterpolation2D interpolation { get; set; }
        public CollisionDetectionMode2D collisionDetectionMode { get; set; }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        internal void Step(float dt)
        {
            if (!gameObject.activeInHierarchy) return;
            velocity += Gravity * gravityScale * dt;
            position += velocity * dt;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D other)
        {
            collider = other;
        }

        public Collider2D collider { get; }
    }
}
