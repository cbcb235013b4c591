/*
 * Probes a Rigidbody from the inspector: each physics step it records velocity, estimates
 * acceleration and the force behind it, and applies one test force when asked.
 */
using UnityEngine;

namespace Utils
{
    public class ForceTest : MonoBehaviour
    {
        public const float FixedUpdateTimeStep = 0.02f;
        public Vector3 previousVelocity;
        public Vector3 currentVelocity;
        public float currentVelocityMagnitude;
        public Rigidbody body;
        public Vector3 acceleration;
        public Vector3 force;
        public Vector3 addingForce = new Vector3(0f, 0f, 0f);
        public ForceMode addingForceMode = ForceMode.Impulse;

        public bool addForce;
        private void FixedUpdate() {
            if (!body) {
                return;
            }
            previousVelocity = currentVelocity;
            currentVelocity = body.velocity;
            currentVelocityMagnitude = currentVelocity.magnitude;
            // Divides the velocity change by the constant 0.02 s: x going from 1 to 1.5 gives 25,
            // and with mass 2 the next line gives a force of 50. On the first step
            // previousVelocity is zero, so the whole velocity counts as change.
            acceleration = new Vector3((this.currentVelocity - this.previousVelocity).x / FixedUpdateTimeStep, (this.currentVelocity - this.previousVelocity).y / FixedUpdateTimeStep, (this.currentVelocity - this.previousVelocity).z / FixedUpdateTimeStep);
            force = acceleration * body.mass;
            // A one-shot flag: it is cleared before the force is applied, so ticking it in the
            // inspector pushes the body once for each tick.
            if (addForce) {
                addForce = false;
                body.AddForce(addingForce,addingForceMode);
            }
        }
    }
}
