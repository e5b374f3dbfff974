/*
 * xUnit checks of the colour helpers: HSL and RGB conversion with components as fractions in [0,
 * 1], discrete hue sequences, seeded dull colours, ratio and erf maps from blue through green to
 * red, hex parsing, and XML round trips through an XFactory. One test writes the static
 * EnvDiscreteRgbSeed.
 */
using System.Xml.Linq;
using Hi.Coloring;
using MinoVel.XmlUtils;
using SyraVo;

namespace Tests;

public class ColorTests
{
    private static readonly vec3d_t Red = new(1, 0, 0), Green = new(0, 1, 0), Blue = new(0, 0, 1);

    /// <summary>
    /// Compares each component rounded to precision decimal places, six by default.
    /// </summary>
    private static void Near(vec3d_t expected, vec3d_t actual, int precision = 6)
    {
        Assert.Equal(expected.x, actual.x, precision);
        Assert.Equal(expected.y, actual.y, precision);
        Assert.Equal(expected.z, actual.z, precision);
    }

    [Fact]
    public void HslToRgb_PureRed_RoundTripsThroughRgbToHsl()
    {
        // Hue is a fraction of the turn, not degrees: red is h 0, s 1, l 0.5.
        Near(Red, ColorUtil.HslToRgb(0, 1, 0.5));
        Near(new vec3d_t(0, 1, 0.5), ColorUtil.RgbToHsl(Red));
    }

    /// <summary>
    /// 1/3 is green at 120° and 11/12 is 330°, giving (1, 0, 0.5); the grey row also pins the hue
    /// RgbToHsl gives a grey to 0.
    /// </summary>
    [Theory]
    [InlineData(1 / 3.0, 1, 0.5, 0, 1, 0)]
    [InlineData(2 / 3.0, 1, 0.5, 0, 0, 1)]
    [InlineData(1 / 6.0, 1, 0.5, 1, 1, 0)]
    [InlineData(5 / 6.0, 1, 0.5, 1, 0, 1)]
    [InlineData(11 / 12.0, 1, 0.5, 1, 0, 0.5)]
    [InlineData(0.5, 1, 0.75, 0.5, 1, 1)]
    [InlineData(0.5, 0.5, 0.25, 0.125, 0.375, 0.375)]
    [InlineData(0, 0, 0.3, 0.3, 0.3, 0.3)]
    public void HslAndRgb_ConvertBothWays(double h, double s, double l, double r, double g, double b)
    {
        Near(new vec3d_t(r, g, b), ColorUtil.HslToRgb(h, s, l));
        Near(new vec3d_t(h, s, l), ColorUtil.RgbToHsl(r, g, b));
    }

    /// <summary>
    /// Adding 1/3 to red's hue, with s and l offsets 0, lands on green.
    /// </summary>
    [Fact]
    public void GetRgbByHslOffset_ShiftsTheHue() =>
        Near(Green, ColorUtil.GetRgbByHslOffset(Red, new vec3d_t(1 / 3.0, 0, 0)));

    [Fact]
    public void GetDiscreteHue_GivesRepeatableDistinctHuesOnBothAllowedArcs()
    {
        // Scaled to degrees: every hue of the first 40 indices lies on 30°–220° or 270°–300°, at
        // least one reaches the upper arc, and none repeats.
        var hues = Enumerable.Range(0, 40).Select(ColorUtil.GetDiscreteHue).Select(h => h * 360).ToList();
        Assert.All(hues, d => Assert.True(d is >= 30 and <= 220 or >= 270 and <= 300, $"{d}"));
        Assert.Contains(hues, d => d >= 270);
        Assert.Equal(hues.Count, hues.Distinct().Count());
        Assert.Equal(hues[7], ColorUtil.GetDiscreteHue(7) * 360);
        Near(ColorUtil.HslToRgb(ColorUtil.GetDiscreteHue(3), 0.5, 0.4), ColorUtil.GetDiscreteRgb(3, 0.5, 0.4));

        // GetDiscreteRGB_Env uses the seed's current value and then advances it by one, 5 to 6.
        ColorUtil.EnvDiscreteRgbSeed = 5;
        Near(ColorUtil.GetDiscreteRgb(5), ColorUtil.GetDiscreteRGB_Env());
        Assert.Equal(6, ColorUtil.EnvDiscreteRgbSeed);
    }

    [Fact]
    public void DiscreteRgbs_WithBoundaries_SpreadHuesInsideTheRange()
    {
        // Index 0 gives the lower boundary and index 1 the middle, 0.375 of the range 0.25 to 0.5.
        Near(ColorUtil.HslToRgb(0.25, 1, 0.5), ColorUtil.GetDiscreteRgbByBoundary(0, 0.25, 0.5));
        Near(ColorUtil.HslToRgb(0.375, 1, 0.5), ColorUtil.GetDiscreteRgbByBoundary(1, 0.25, 0.5));
        // A lower boundary above the upper one wraps past 1: 0.9 to 1.1 has its middle at 1.0, the
        // same hue as 0, red.
        Near(Red, ColorUtil.GetDiscreteRgbByBoundary(1, 0.9, 0.1));
        // The whole circle, its end at the top of the range, halves it too.
        Near(ColorUtil.HslToRgb(0.5, 1, 0.5), ColorUtil.GetDiscreteRgbByBoundary(1));
        Near(new vec3d_t(1, 1, 0), ColorUtil.GetDiscreteRGBWithoutPurpleAndRed(0));
        Near(ColorUtil.HslToRgb(5 / 12.0, 1, 0.5), ColorUtil.GetDiscreteRGBWithoutPurpleAndRed(1));
    }

    [Fact]
    public void GetGloomyColor_StaysDullInsideTheHueRange()
    {
        var guid = Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e");
        foreach (var rgb in new[] { "seed".GetGloomyColor(), 12345.GetGloomyColor(), guid.GetGloomyColor() })
        {
            var hsl = ColorUtil.RgbToHsl(rgb);
            // Every seed gives hue 0.5 to 0.7, that is 180° to 252°, saturation 0.2 and lightness
            // 0.5.
            Assert.InRange(hsl.x, 0.5 - 1e-6, 0.7 + 1e-6);
            Assert.Equal(0.2, hsl.y, 6);
            Assert.Equal(0.5, hsl.z, 6);
        }
        Assert.Equal(guid.GetGloomyColor(), Guid.Parse(guid.ToString()).GetGloomyColor());
    }

    [Fact]
    public void ErfColorMaps_GoFromBlueThroughGreenToRed()
    {
        Near(Blue, ColorUtil.GetRgbByLinearRatio(-1));
        Near(Green, ColorUtil.GetRgbByLinearRatio(0.5));
        Near(Red, ColorUtil.GetRgbByLinearRatio(2));
        // NaN gives ExceptionRed exactly, not a clamped end colour.
        Assert.Equal(ColorUtil.ExceptionRed, ColorUtil.GetRgbByLinearRatio(double.NaN));
        Near(Blue, ColorUtil.GetRgbByNormalizedPositiveErf(0));
        Near(Red, ColorUtil.GetRgbByNormalizedPositiveErf(1));
        Near(Blue, ColorUtil.GetRgbByNormalizedErf(0));
        Near(Green, ColorUtil.GetRgbByNormalizedErf(0.5));
        Near(Red, ColorUtil.GetRgbByNormalizedErf(1));
        Near(Green, ColorUtil.GetRgbByErf(0));
        Near(Red, ColorUtil.GetRgbByErf(10));
        Near(Green, ColorUtil.GetRgbByPositiveErf(15, 10, 20));
        Near(Green, ColorUtil.GetRgbByPositiveErf(0.5));
        // At the floor the erf map is not pure blue but the linear colour at (erf(-1) + 1) / 2,
        // about 0.079.
        Near(ColorUtil.GetRgbByLinearRatio((MathUtil.Erf(-1) + 1) / 2), ColorUtil.GetRgbByPositiveErf(10, 10, 20));
    }

    [Theory]
    [InlineData(RatioRgbFuncEnum.NormalizedPositiveErf)]
    [InlineData(RatioRgbFuncEnum.NormalizedErf)]
    [InlineData(RatioRgbFuncEnum.Linear)]
    public void GetRgb_ClampsAndUsesTheNamedMap(RatioRgbFuncEnum func)
    {
        // The map GetRgb should match for each enum value; GetRgb clamps the ratio first, so -5
        // and 5 give the end colours.
        Func<double, vec3d_t> map = func switch
        {
            RatioRgbFuncEnum.NormalizedPositiveErf => ColorUtil.GetRgbByNormalizedPositiveErf,
            RatioRgbFuncEnum.NormalizedErf => ColorUtil.GetRgbByNormalizedErf,
            _ => ColorUtil.GetRgbByLinearRatio,
        };
        Near(map(0.3), ColorUtil.GetRgb(0.3, func));
        Near(Blue, ColorUtil.GetRgb(-5, func));
        Near(Red, ColorUtil.GetRgb(5, func));
    }

    [Fact]
    public void GetRgb_WithAnUnknownMap_Throws() =>
        Assert.Throws<NotImplementedException>(() => ColorUtil.GetRgb(0.5, (RatioRgbFuncEnum)99));

    [Fact]
    public void FromDualHexString_ReadsSixHexDigits()
    {
        // The leading # is optional and case is ignored; 128 / 255 is the 0x80 channel, and a
        // three-digit form is refused.
        Near(new vec3d_t(1, 128 / 255.0, 0), ColorUtil.FromDualHexString("#FF8000"));
        Near(new vec3d_t(0, 1, 16 / 255.0), ColorUtil.FromDualHexString("00ff10"));
        Assert.Throws<FormatException>(() => ColorUtil.FromDualHexString("#FFF"));
    }

    [Fact]
    public void RangeColorRule_RebuiltFromItsXml_DirectlyAndThroughItsGenerator()
    {
        var rule = new RangeColorRule(-2.5, 4, RatioRgbFuncEnum.NormalizedErf);
        // The copies are read from the reparsed text, so only what the XML string keeps survives.
        var xml = rule.MakeXmlSource("", "", false);
        Assert.Equal(RangeColorRule.XName, xml.Name.LocalName);
        var factory = new XFactory();
        RangeColorRule.Reg(factory);
        var rebuilt = XElement.Parse(xml.ToString());
        // Reg files the generator under XName; here it gets a null message kit.
        foreach (var copy in new[] { new RangeColorRule(rebuilt), (RangeColorRule)factory.Generators[RangeColorRule.XName](rebuilt, "", "", null, factory) })
        {
            Assert.Equal(RatioRgbFuncEnum.NormalizedErf, copy.RatioRgbFuncEnum);
            Assert.Equal(-2.5, copy.Floor);
            Assert.Equal(4, copy.Ceiling);
        }
    }

    [Fact]
    public void RangeColorRule_GetRgb_MapsBetweenAndClampsBeyondFloorAndCeiling()
    {
        var rule = new RangeColorRule(10, 20, RatioRgbFuncEnum.Linear);
        Near(Blue, rule.GetRgb(10));
        // 12.5 is a quarter of the way from floor 10 to ceiling 20, ratio 0.25; 0 and 30 clamp to
        // the ends.
        Near(ColorUtil.GetRgbByLinearRatio(0.25), rule.GetRgb(12.5));
        Near(Green, rule.GetRgb(15));
        Near(Red, rule.GetRgb(20));
        Near(Blue, rule.GetRgb(0));
        Near(Red, rule.GetRgb(30));
        // Without a map argument the rule uses NormalizedPositiveErf.
        Near(ColorUtil.GetRgbByNormalizedPositiveErf(0.25), new RangeColorRule(10, 20).GetRgb(12.5));
    }

    [Fact]
    public void RgbSeed_RebuiltFromItsXml_KeepsItsColourOrItsLackOfOne()
    {
        var factory = new XFactory();
        RgbSeed.Reg(factory);
        var colour = new vec3d_t(0.1, 0.25, 1 / 3.0);
        var copy = (RgbSeed)factory.Generators[RgbSeed.XName](new RgbSeed(colour).MakeXmlSource("", "", false), "", "", null, factory);
        Assert.True(copy.TryGetRgb(out var rgb));
        // Exact equality: the colour, 1/3 included, comes back unchanged.
        Assert.Equal(colour, rgb);

        var empty = new RgbSeed().MakeXmlSource("", "", false);
        Assert.Equal(RgbSeed.XName, empty.Name.LocalName);
        // A seed with no colour still writes an element named XName and reads back without one.
        Assert.False(new RgbSeed(empty).TryGetRgb(out _));
    }
}
