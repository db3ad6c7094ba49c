// Stand-in for the Unity engine, which is not rebuilt here: bodies and colliders. Every Collider but
// a WheelCollider is an unbounded plane through its transform's position, facing its transform's up.
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float mass = 1;
        /// <summary>
        /// The velocity changes at once here; Unity applies forces in its next physics step.
        /// </summary>
        public void AddForce(Vector3 force) => velocity = velocity + force / mass * Time.fixedDeltaTime;
        /// <summary>
        /// The position is ignored, so no torque arises; Unity also turns the body.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) => AddForce(force);
        /// <summary>
        /// Divided by mass, where Unity uses the inertia tensor.
        /// </summary>
        public void AddTorque(Vector3 torque) => angularVelocity = angularVelocity + torque / mass * Time.fixedDeltaTime;
    }

    public class PhysicMaterial
    {
        public string name;
        public PhysicMaterial(string name) { this.name = name; }
    }

    public class Collider : Component
    {
        public PhysicMaterial sharedMaterial;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            Vector3 d = direction.normalized;
            foreach (var c in Engine.scene.SelectMany(g => g.components.OfType<Collider>()))
            {
                if (c is WheelCollider || (layerMask & 1 << c.gameObject.layer) == 0) continue;
                Vector3 n = c.transform.up;
                float t = Vector3.Dot(c.transform.position - origin, n) / Vector3.Dot(d, n);
                if (t >= 0 && t <= maxDistance && (hit.collider == null || t < hit.distance))
                    hit = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
            }
            return hit.collider != null;
        }
    }

    public struct JointSpring { public float spring, damper; }

    public struct WheelFrictionCurve { public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness; }

    public struct WheelHit
    {
        public Vector3 point, normal;
        public Collider collider;
        public float force, forwardSlip, sidewaysSlip;
    }

    public class WheelCollider : Collider
    {
        public Vector3 center;
        public float radius, suspensionDistance, motorTorque, brakeTorque, steerAngle, rpm;
        public JointSpring suspensionSpring;
        public WheelFrictionCurve forwardFriction, sidewaysFriction;

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = default;
            float range = suspensionDistance + radius;
            if (!Physics.Raycast(transform.position + transform.rotation * center, -transform.up, out RaycastHit ray, range, ~0)) return false;
            Rigidbody body = null;
            for (var t = transform; body == null && t != null; t = t.parent) body = t.rigidbody;
            Vector3 v = body == null ? Vector3.zero : body.velocity;
            // forwardSlip stays 0 and sidewaysSlip is the body's sideways speed; Unity computes
            // both slips from its tire model.
            hit = new WheelHit { point = ray.point, normal = ray.normal, collider = ray.collider, force = suspensionSpring.spring * (range - ray.distance), sidewaysSlip = Vector3.Dot(v, transform.right) };
            rpm = Vector3.Dot(v, transform.forward) / (2 * (float)System.Math.PI * radius) * 60;
            return true;
        }
    }

    public struct ContactPoint { public Vector3 normal; }

    public class Collision
    {
        public ContactPoint[] contacts;
        public Vector3 relativeVelocity;
    }
}
