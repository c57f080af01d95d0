using System.Globalization;
using UnityEngine;

/// <summary>
/// Reads the colours that item data gives as hex text.
/// </summary>
public static class HexColor
{
    /// <summary>
    /// "RRGGBB" or "RRGGBBAA", with or without a leading '#'. Empty or malformed text gives the
    /// fallback.
    /// </summary>
    public static Color Parse(string hex, Color fallback)
    {
        if (string.IsNullOrEmpty(hex))
        {
            return fallback;
        }

        string digits = hex.TrimStart('#');
        uint value;
        if ((digits.Length != 6 && digits.Length != 8) || !uint.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
        {
            return fallback;
        }

        if (digits.Length == 6)
        {
            value = (value << 8) | 0xFF;
        }

        return new Color(
            ((value >> 24) & 0xFF) / 255f,
            ((value >> 16) & 0xFF) / 255f,
            ((value >> 8) & 0xFF) / 255f,
            (value & 0xFF) / 255f);
    }
}
