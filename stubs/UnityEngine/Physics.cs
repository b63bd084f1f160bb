// Stand-in for the Unity engine (written for this project, not Unity's code): bodies and contacts. Nothing detects a
// collision here: a contact happens when the start program reports one through Engine.Collide or Engine.Trigger.
namespace UnityEngine
{
    /// <summary>
    /// Each physics step moves a non-kinematic body by its velocity, after gravity where useGravity is set.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public bool useGravity;

        public Vector3 position => transform.position;
        public Quaternion rotation => transform.rotation;

        public void MovePosition(Vector3 position) => transform.position = position;

        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;

        /// <summary>
        /// Pushes a non-kinematic body away from the point, less the further it is and not at all past the radius.
        /// The push is aimed from upwardsModifier below the point, so that it lifts.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            float falloff = 1 - (position - explosionPosition).magnitude / explosionRadius;
            if (isKinematic || falloff <= 0) {
                return;
            }
            Vector3 direction = (position - explosionPosition + new Vector3(0, upwardsModifier)).normalized;
            velocity += direction * (explosionForce * falloff * Engine.Step);
        }
    }

    public class Collider : Component
    {
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Collision
    {
        readonly ContactPoint _contact;

        internal Collision(Collider collider, ContactPoint contact)
        {
            this.collider = collider;
            _contact = contact;
        }

        public Collider collider { get; }

        public ContactPoint GetContact(int index) => _contact;
    }
}
