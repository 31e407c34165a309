/*
 * Checks Util's colour-code, hex, clamp, easing and HDR helpers against hand-worked values.
 */
using UnityEngine;
using Xunit;

public class UtilTests
{
    /// <summary>
    /// Compares channels to three decimals, since byte values divided by 255 are not exact floats.
    /// </summary>
    static void Same(Color expected, Color actual)
    {
        Assert.Equal(expected.r, actual.r, 3);
        Assert.Equal(expected.g, actual.g, 3);
        Assert.Equal(expected.b, actual.b, 3);
        Assert.Equal(expected.a, actual.a, 3);
    }

    [Fact]
    public void ColourCodesTurnIntoColoursAndBack()
    {
        // Each digit of a three-digit code is doubled: fc0 becomes ffcc00, and cc is 204/255 =
        // 0.8.
        Same(new Color(1, 0.8f, 0), Util.ColorCodeToColor("#fc0"));
        Same(new Color(1, 128 / 255f, 0.6f), Util.ColorCodeToColor("ff8099"));
        // The last pair is alpha: 33 is 51, and 51/255 = 0.2.
        Same(new Color(1, 0, 0, 0.2f), Util.ColorCodeToColor("#ff000033"));
        // A five-digit code yields opaque black.
        Same(Color.black, Util.ColorCodeToColor("#12345"));
        // Alpha is dropped, and 0.5 rounds to 128, written 80.
        Assert.Equal("#ff8099", Util.ColorToColorCode(new Color(1, 0.5f, 0.6f, 0.1f)));
    }

    [Fact]
    public void HexDigitsReadFromTheLowestAndIgnoreOthers()
    {
        Assert.Equal(244, Util.HexToDec("f4"));
        Assert.Equal(255, Util.HexToDec("FF"));
        // z is skipped, so 1 counts as sixteen.
        Assert.Equal(16, Util.HexToDec("1z"));
    }

    [Fact]
    public void ClampsKeepTheirRanges()
    {
        Assert.Equal(0, Util.ClampInt255(-1));
        Assert.Equal(255, Util.ClampInt255(300));
        Assert.Equal(1f, Util.ClampFloat(1.5f));
        Assert.Equal(0f, Util.ClampFloat(-0.5f));
        Assert.Equal(1f, Util.Int255ToFloat(300));
        Assert.Equal(128, Util.FloatToInt255(0.5f));
        Assert.Equal(0, Util.FloatToInt255(-2f));
        // The factor is not clamped: 0 + 10 × 1.5 = 15.
        Assert.Equal(15f, Util.LerpFloat(0, 10, 1.5f));
    }

    [Fact]
    public void CosineEasingIsFlatAtTheEndsAndClamped()
    {
        Assert.Equal(0f, Util.LinearToCosine(-1f), 5);
        Assert.Equal(0.5f, Util.LinearToCosine(0.5f), 5);
        Assert.Equal(1f, Util.LinearToCosine(2f), 5);
        Assert.True(Util.LinearToCosine(0.1f) < 0.1f);
    }

    [Fact]
    public void HdrScalesColourByPowersOfTwoAndKeepsAlpha()
    {
        Same(new Color(1, 0.5f, 2, 0.3f), Util.SDRToHDR(new Color(0.5f, 0.25f, 1, 0.3f), 1));
        Same(new Color(0.25f, 0.125f, 0.5f, 0.3f), Util.SDRToHDR(new Color(0.5f, 0.25f, 1, 0.3f), -1));
    }
}
