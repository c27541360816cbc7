// Stand-in for the Unity engine: 2-D bodies that fall and move by their velocity; contacts come from the host.
namespace UnityEngine
{
    public enum ForceMode2D { Impulse = 1 }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1;

        public void AddForce(Vector2 force, ForceMode2D mode) => velocity += force / mass;

        /// <summary>
        /// Angular velocity never turns the body and nothing collides with or slows it, unlike
        /// Unity's 2-D physics.
        /// </summary>
        internal void Step(float dt)
        {
            if (!isKinematic) velocity += Physics2D.gravity * dt;
            transform.position += (Vector3)(velocity * dt);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; }
        public Vector2 relativeVelocity { get; }

        // host side
        public Collision2D(GameObject other, Vector2 relativeVelocity)
        {
            gameObject = other;
            this.relativeVelocity = relativeVelocity;
        }
    }
}
