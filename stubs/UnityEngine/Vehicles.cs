// Small working replacements of Unity's Standard Assets car and aeroplane controllers, with only the members
// that the game's scripts use. Their Move drives the vehicle's Rigidbody.
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    public class CarController : MonoBehaviour
    {
        /// <summary>Top speed in km/h.</summary>
        public float m_Topspeed = 200;
        public float m_FullTorqueOverAllWheels = 2500;
        const float MaximumSteerAngle = 25;
        const float WheelRadius = 0.5f;
        const float BrakeDeceleration = 15;

        Rigidbody Rigid => GetComponent<Rigidbody>();

        static Vector3 Flat(Vector3 v) { v.y = 0; return v.normalized; }

        /// <summary>Accelerates toward the top speed, brakes or reverses, steers, and holds with the handbrake.</summary>
        public void Move(float steering, float accel, float footbrake, float handbrake)
        {
            Rigidbody rb = Rigid;
            if (rb == null) return;
            float dt = Time.fixedDeltaTime;
            steering = Mathf.Clamp(steering, -1, 1);
            accel = Mathf.Clamp01(accel);
            footbrake = -1 * Mathf.Clamp(footbrake, -1, 0);
            handbrake = Mathf.Clamp01(handbrake);

            Vector3 forward = Flat(transform.forward);
            float speed = Vector3.Dot(rb.velocity, forward);
            float top = m_Topspeed / 3.6f;
            float push = m_FullTorqueOverAllWheels / (rb.mass * WheelRadius) * dt;
            if (accel > 0 && speed < top * accel) speed = Mathf.Min(speed + push * accel, top * accel);
            if (footbrake > 0)
                speed = speed > 0.5f ? Mathf.Max(speed - BrakeDeceleration * footbrake * dt, 0) : Mathf.Max(speed - push * footbrake, -top * 0.5f);
            if (handbrake > 0) speed = Mathf.MoveTowards(speed, 0, BrakeDeceleration * handbrake * dt);

            float yaw = steering * MaximumSteerAngle * Mathf.Deg2Rad * Mathf.Clamp(speed / 5, -1, 1);
            // Sets the Rigidbody's velocity and turning outright on each call, where the Standard
            // Assets controller drives WheelColliders with motor and brake torque.
            rb.velocity = forward * speed + new Vector3(0, rb.velocity.y, 0);
            rb.angularVelocity = new Vector3(0, yaw, 0);
        }
    }
}

namespace UnityStandardAssets.Vehicles.Aeroplane
{
    public class AeroplaneController : MonoBehaviour
    {
        public float m_MaxEnginePower = 40;
        const float Lift = 0.006f;
        const float ThrottleChangeSpeed = 0.3f;
        const float PitchRate = 1;
        const float YawRate = 0.6f;
        const float DragIncreaseFactor = 0.01f;
        const float AirBrakesEffect = 3;

        float Throttle;

        /// <summary>Throttle pulls the engine toward its power, pitch and yaw turn it, speed gives lift, air brakes slow it.</summary>
        public void Move(float rollInput, float pitchInput, float yawInput, float throttleInput, bool airBrakes)
        {
            Rigidbody rb = GetComponent<Rigidbody>();
            if (rb == null) return;
            float dt = Time.fixedDeltaTime;
            Throttle = Mathf.Clamp01(Throttle + throttleInput * dt * ThrottleChangeSpeed);
            if (airBrakes) Throttle = 0;
            float forwardSpeed = Mathf.Max(0, Vector3.Dot(rb.velocity, transform.forward));

            rb.AddForce(transform.forward * Throttle * m_MaxEnginePower * rb.mass);
            float lift = Mathf.Min(forwardSpeed * forwardSpeed * Lift, -Physics.gravity.y * 1.2f);
            rb.AddForce(transform.up * lift * rb.mass);
            rb.drag = (0.02f + forwardSpeed * DragIncreaseFactor) * (airBrakes ? AirBrakesEffect : 1);

            Vector3 v = rb.velocity;
            rb.velocity = Vector3.Lerp(v, transform.forward * v.magnitude, dt * Mathf.Clamp01(forwardSpeed / 20));
            float control = Mathf.Clamp01(forwardSpeed / 10);
            rb.angularVelocity = (transform.right * Mathf.Clamp(pitchInput, -1, 1) * PitchRate + transform.up * Mathf.Clamp(yawInput, -1, 1) * YawRate) * control;
        }
    }
}
