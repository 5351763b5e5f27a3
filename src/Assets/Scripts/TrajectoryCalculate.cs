/*
 * Predicts a position under constant acceleration as start + v·t + 0.5·g·gravityScale·t², with the
 * launch given either as a force or as a velocity.
 */
using UnityEngine;

public static class TrajectoryCalculate
{
    public static Vector3 Force(Vector3 start,Vector3 force,float mass,Vector3 gravity, float gravityScale,float time)
    {
        // A force applied for one physics step becomes the velocity force/mass × fixedDeltaTime;
        // for example, force 500, mass 1 and step 0.02 give 10 units/s.
        float ax = ((float)force.x/mass)*(Time.fixedDeltaTime);
        float ay = ((float)force.y/mass)*(Time.fixedDeltaTime);
        float az = ((float)force.z/mass)*(Time.fixedDeltaTime);

        float Gx = (gravity.x)*(0.5f)*gravityScale;
        float Gy = (gravity.y)*(0.5f)*gravityScale;
        float Gz = (gravity.z)*(0.5f)*gravityScale;

        float X = ax*time + Gx*Mathf.Pow(time,2);
        float Y = ay*time + Gy*Mathf.Pow(time,2);
        float Z = az*time + Gz*Mathf.Pow(time,2);

        return start + new Vector3(X,Y,Z);
    }

    public static Vector3 Velocity(Vector3 start,Vector3 velocity,Vector3 gravity, float gravityScale,float time)
    {
        float Gx = (gravity.x)*(0.5f)*gravityScale;
        float Gy = (gravity.y)*(0.5f)*gravityScale;
        float Gz = (gravity.z)*(0.5f)*gravityScale;

        // Example: an upward velocity of 10, gravity -9.81, scale 1 and time 1 give 10 − 4.905 =
        // 5.095 above the start.
        float X = velocity.x*time + Gx*Mathf.Pow(time,2);
        float Y = velocity.y*time + Gy*Mathf.Pow(time,2);
        float Z = velocity.z*time + Gz*Mathf.Pow(time,2);


        return start + new Vector3(X,Y,Z);
    }
}
