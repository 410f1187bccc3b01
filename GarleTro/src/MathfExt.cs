using UnityEngine;

/// <summary>
/// Small maths helpers for the cameras and the sim.
/// </summary>
public static class MathfExt
{
    /// <summary>
    /// The heading of forward flattened to y = 0, turned about the up axis by radians. A zero
    /// heading counts as world forward.
    /// </summary>
    public static Vector3 YawVector(Vector3 forward, float radians)
    {
        Vector3 flat = new Vector3(forward.x, 0.0f, forward.z);
        if (flat.sqrMagnitude < 0.000001f)
        {
            flat = Vector3.forward;
        }
        flat.Normalize();
        float cos = (float)System.Math.Cos(radians);
        float sin = (float)System.Math.Sin(radians);
        return new Vector3(flat.x * cos + flat.z * sin, 0.0f, flat.z * cos - flat.x * sin);
    }

    /// <summary>
    /// One step of a move over distanceToTravel: speeds up by accel up to maxSpeed, and once the
    /// distance left is within the braking distance slows down by decel. The speed never drops
    /// below a twentieth of maxSpeed, so the move always arrives.
    /// </summary>
    public static void AccelDampDelt(float distanceToTravel, float accel, float decel, float dt, float maxSpeed, ref float speed, ref float distanceTraveled, ref bool decelActive)
    {
        float remaining = distanceToTravel - distanceTraveled;
        if (!decelActive && decel > 0.0f && remaining <= (speed * speed) / (2.0f * decel))
        {
            decelActive = true;
        }

        if (decelActive)
        {
            speed -= decel * dt;
        }
        else
        {
            speed += accel * dt;
        }
        speed = Mathf.Clamp(speed, maxSpeed * 0.05f, maxSpeed);

        distanceTraveled += speed * dt;
        if (distanceTraveled > distanceToTravel)
        {
            distanceTraveled = distanceToTravel;
        }
    }

    /// <summary>
    /// The same angle in degrees within [-180, 180).
    /// </summary>
    public static float WrapAngle(float degrees)
    {
        float wrapped = (degrees + 180.0f) % 360.0f;
        if (wrapped < 0.0f)
        {
            wrapped += 360.0f;
        }
        return wrapped - 180.0f;
    }
}
