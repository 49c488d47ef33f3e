/*
 * Parses a hex colour string into a Color, one digit pair per channel.
 */
using System.Globalization;
using UnityEngine;

public static class ColorUtils
{
    /// <summary>
    /// "RRGGBB" or "RRGGBBAA", optionally prefixed with # or 0x
    /// </summary>
    public static Color hexToColor(string hex)
    {
        if (hex.StartsWith("#"))
        {
            hex = hex.Substring(1);
        }
        else if (hex.StartsWith("0x"))
        {
            hex = hex.Substring(2);
        }
        // Missing channels stay 1, so "FF0000" is opaque red; each pair is divided by 255, e.g. 80
        // gives about 0.502.
        float[] rgba = { 1, 1, 1, 1 };
        for (int i = 0; i * 2 < hex.Length; i++)
        {
            rgba[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f;
        }
        return new Color(rgba[0], rgba[1], rgba[2], rgba[3]);
    }
}
