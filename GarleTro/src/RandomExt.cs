using UnityEngine;

/// <summary>
/// Random helpers on top of UnityEngine.Random.
/// </summary>
public static class RandomExt
{
    /// <summary>
    /// A random offset of up to the given extent either way on each axis.
    /// </summary>
    public static Vector3 VectorRange(float x, float y, float z)
    {
        return new Vector3(Random.Range(-x, x), Random.Range(-y, y), Random.Range(-z, z));
    }

    public static float FloatRange(float min, float max)
    {
        return Random.Range(min, max);
    }

    /// <summary>
    /// A random value in [min, max] that gathers around rawBias; the higher power, the closer.
    /// The side of rawBias is chosen in proportion to its share of the range.
    /// </summary>
    public static float FloatWithBiasPower(float min, float max, float rawBias, float power)
    {
        float bias = Mathf.Clamp(rawBias, min, max);
        float offset = Mathf.Pow(Random.value, power);
        float below = (max > min) ? (bias - min) / (max - min) : 0.0f;
        if (Random.value < below)
        {
            return bias - offset * (bias - min);
        }
        return bias + offset * (max - bias);
    }
}
