/*
 * Serializable min and max pair. Lerp maps t onto the range, so min 2, max 6, t 0.25 gives 3.
 * Random picks a uniform point, and Clamp bounds a value.
 */
using System;
using UnityEngine;

[Serializable]
public struct RangedFloat
{
    public float minValue;
    public float maxValue;

    public float Lerp(float t)
    {
        return Mathf.Lerp(this.minValue, this.maxValue, t);
    }

    public float Random()
    {
        return Lerp(UnityEngine.Random.value);
    }

    public float Clamp(float value)
    {
        return Mathf.Clamp(value, this.minValue, this.maxValue);
    }
}
