/*
 * Color helpers: ToHexString packs a color into an eight-digit RGBA hex string, and Random returns
 * a new random color with the given alpha, ignoring the color it extends.
 */
using System;
using UnityEngine;

public static class ColorExtensions
{
    public static string ToHexString(this Color color)
    {
        byte[] bytes = new byte[4];
        bytes[0] = Convert.ToByte(Mathf.RoundToInt(color.r * 255f));
        bytes[1] = Convert.ToByte(Mathf.RoundToInt(color.g * 255f));
        bytes[2] = Convert.ToByte(Mathf.RoundToInt(color.b * 255f));
        bytes[3] = Convert.ToByte(Mathf.RoundToInt(color.a * 255f));

        // Each channel is scaled to 0–255 and rounded, so r=1, g=0.2, b=0, a=1 gives FF3300FF;
        // channels outside 0–1 make Convert.ToByte throw, and the dashes BitConverter inserts are
        // stripped.
        return BitConverter.ToString(bytes).Replace("-", string.Empty);
    }

    public static Color Random(this Color color, float alpha = 1)
    {
        Color randomColor = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), alpha);
        return randomColor;
    }
}
