/*
 * Static helpers for interpolation and clamping, conversion between 0–255 channels and 0–1 floats,
 * cosine easing, exposure scaling and hex colour codes; the colour-code functions build on the
 * channel converters and HexToDec.
 */
using System;
using UnityEngine;

public class Util
{
    /// <returns>
    /// aからbまでの値を、aを0%、bを100%として指定したratioの割合で計算した値
    /// </returns>
    public static float LerpFloat(float a, float b, float ratio)
    {
        // ratio is not clamped, so a ratio of 1.5 goes past b.
        return a * (1 - ratio) + b * ratio;
    }

    /// <returns>
    /// 0～255の範囲外をクランプした値
    /// </returns>
    public static int ClampInt255(int i)
    {
        int value = i;
        if (value < 0) { value = 0; }
        else if (value > 255) { value = 255; }
        return value;
    }

    /// <returns>
    /// 0.0f～1.0fの範囲外をクランプした値
    /// </returns>
    public static float ClampFloat(float i)
    {
        float value = i;
        if (value < 0.0f) { value = 0.0f; }
        else if (value > 1.0f) { value = 1.0f; }
        return value;
    }

    /// <returns>
    /// i/255.0fを0.0f～1.0fにクランプした値
    /// </returns>
    public static float Int255ToFloat(int i)
    {
        return ClampFloat(i / 255.0f);
    }

    /// <returns>
    /// i * 255.0fを四捨五入し、0～255にクランプした値
    /// </returns>
    public static int FloatToInt255(float i)
    {
        // Rounds to the nearest integer before clamping; for example, 0.5 gives 127.5, which
        // becomes 128.
        return ClampInt255(Mathf.RoundToInt(i * 255.0f));
    }

    /// <returns>
    /// 線形補間を余弦補間に変換した値
    /// </returns>
    public static float LinearToCosine(float linear)
    {
        // The input is clamped to 0–1 and eased along a half cosine: 0 gives 0, 0.5 gives 0.5 and
        // 1 gives 1, with zero slope at both ends.
        return -Mathf.Cos(ClampFloat(linear) * Mathf.PI) * 0.5f + 0.5f;
    }

    /// <returns>
    /// i × 2 ^ (intensity) で HDRを考慮した強度計算を行った値
    /// </returns>
    public static Color SDRToHDR(Color i, float intensity)
    {
        Color color = i;
        // Alpha is left unchanged; intensity 1 doubles each channel and −1 halves it.
        color.r *= Mathf.Pow(2.0f, intensity);
        color.g *= Mathf.Pow(2.0f, intensity);
        color.b *= Mathf.Pow(2.0f, intensity);
        return color;
    }

    /// <returns>
    /// #ffffffを指定して色を返す
    /// </returns>
    public static Color ColorCodeToColor(string code)
    {
        // A three-digit code is widened by repeating each digit, so "f80" becomes ff, 88 and 00.
        // Eight digits add alpha, and any other length returns black.
        code = code.Replace("#", "");
        Color color = Color.black;
        if (code.Length == 3)
        {
            float r = Int255ToFloat(HexToDec(code.Substring(0, 1) + code.Substring(0, 1)));
            float g = Int255ToFloat(HexToDec(code.Substring(1, 1) + code.Substring(1, 1)));
            float b = Int255ToFloat(HexToDec(code.Substring(2, 1) + code.Substring(2, 1)));
            color = new Color(r, g, b);
        }
        else if (code.Length == 6)
        {
            float r = Int255ToFloat(HexToDec(code.Substring(0, 2)));
            float g = Int255ToFloat(HexToDec(code.Substring(2, 2)));
            float b = Int255ToFloat(HexToDec(code.Substring(4, 2)));
            color = new Color(r, g, b);
        }
        else if (code.Length == 8)
        {
            float r = Int255ToFloat(HexToDec(code.Substring(0, 2)));
            float g = Int255ToFloat(HexToDec(code.Substring(2, 2)));
            float b = Int255ToFloat(HexToDec(code.Substring(4, 2)));
            float a = Int255ToFloat(HexToDec(code.Substring(6, 2)));
            color = new Color(r, g, b, a);
        }
        return color;
    }

    /// <returns>
    /// 色からHTMLカラーコードを返す
    /// </returns>
    public static string ColorToColorCode(Color color)
    {
        // Alpha is dropped. For example, (1, 0.5, 0.6) becomes "#ff8099", in lowercase.
        return "#" + FloatToInt255(color.r).ToString("x2") + FloatToInt255(color.g).ToString("x2") + FloatToInt255(color.b).ToString("x2");
    }

    /// <returns>
    /// 16進数のf4などを10進数の244に変換する
    /// </returns>
    public static int HexToDec(string hex)
    {
        hex = hex.ToLower();
        int buf = 0;
        try
        {
            for (int i = 0; i < hex.Length; i++)
            {
                // Digits are read from the right, so position i is weighted by 16^i: "f4" gives 4
                // × 1 + 15 × 16 = 244. Any character that is not a hex digit counts as 0.
                char word = hex[hex.Length - 1 - i];

                int num = 0;
                switch (word)
                {
                    case '0': num = 0; break;
                    case '1': num = 1; break;
                    case '2': num = 2; break;
                    case '3': num = 3; break;
                    case '4': num = 4; break;
                    case '5': num = 5; break;
                    case '6': num = 6; break;
                    case '7': num = 7; break;
                    case '8': num = 8; break;
                    case '9': num = 9; break;

                    case 'a': num = 10; break;
                    case 'b': num = 11; break;
                    case 'c': num = 12; break;
                    case 'd': num = 13; break;
                    case 'e': num = 14; break;
                    case 'f': num = 15; break;
                }

                buf += num * (int)Math.Pow(16, i);
            }
            return buf;
        }
        catch { return 0; }
    }
}
