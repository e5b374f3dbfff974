/*
 * Converts colors between RGB and HSL, maps scalar ratios onto a blue-to-red hue scale, makes
 * repeatable distinct colors from integer seeds, and converts colors to and from six-digit hex
 * text. Seeded colors go through GetDiscreteHue. It spreads seeds by a golden-ratio step, then
 * uses the HueTable tables so that equal steps cover about equal OKLab distance along the allowed
 * hue arcs. GetDiscreteRGB_Env draws from one static seed counter shared by all callers.
 * RangeColorRule turns a value into a ratio against its floor and ceiling before it picks a
 * mapping. RangeColorRule and RgbSeed write and read their state as XML elements registered with
 * an XFactory.
 */
using System.Xml;
using System.Xml.Linq;
using MinoVel;
using MinoVel.Messages;
using MinoVel.XmlUtils;
using SyraVo;

namespace Hi.Coloring;

/// <summary>
/// rgb色関連のメソッド
/// </summary>
public static class ColorUtil
{
    /// <summary>
    /// 黄金数の逆数 (√5-1)/2
    /// </summary>
    const double GoldenRatioConjugate = 0.6180339887498949;

    /// <summary>
    /// 離散色相列の開始位置のオフセット
    /// </summary>
    const double HueOffset = 0.895;

    /// <summary>
    /// <see cref="GetDiscreteRGB_Env"/>()が使用しているRGBの離散番号
    /// </summary>
    static int envSeed;

    /// <summary>
    /// 有効な値が取れなかった時に割り当てるRGB
    /// </summary>
    public static vec3d_t NoValueGreen => new(0.9, 1, 0.9);

    /// <summary>
    /// グレーのRGB
    /// </summary>
    public static vec3d_t Gray => new(0.2, 0.2, 0.2);

    /// <summary>
    /// 未判定値系のRGB
    /// </summary>
    public static vec3d_t UndeterminedPurple => new(1, 0.8, 1);

    /// <summary>
    /// 異常値系のRGB
    /// </summary>
    public static vec3d_t ExceptionRed => new(1, 0.8, 0.8);

    /// <summary>
    /// 黒に近いRGB
    /// </summary>
    public static vec3d_t NullDark => new(0, 0, 0);

    #region HSL <Hue, Saturation, Light> の操作

    /// <summary>
    /// Returns one RGB channel of the HSL formula, where t is that channel's hue position folded by
    /// one period into [0,1]. The result rises linearly from p to q over the first sixth, stays at
    /// q up to one half, falls back to p by two thirds and stays at p after that.
    /// </summary>
    private static double HueToChannel(double q, double p, double t)
    {
        if (t < 0)
        {
            t += 1;
        }

        if (t > 1)
        {
            t -= 1;
        }

        if (t < 1f / 6)
        {
            return p + (q - p) * 6 * t;
        }
        if (t < .5)
        {
            return q;
        }
        if (t < 2f / 3)
        {
            return p + (q - p) * (2f / 3 - t) * 6;
        }

        return p;
    }

    /// <summary>
    /// Hsl <Hue, Saturation, Light> からRgbに変換する
    /// </summary>
    /// <param name="hue">色相値 (0.0～1.0)</param>
    /// <param name="saturation">彩度値(0.0～1.0)</param>
    /// <param name="light">輝度値(0.0～1.0)</param>
    public static vec3d_t HslToRgb(double hue, double saturation, double light)
    {
        // Zero or negative saturation gives a gray whose three channels all equal the lightness.
        if (saturation <= 0)
        {
            return new vec3d_t(light, light, light);
        }

        // q is the channel maximum and p the minimum. For hue 0, saturation 1, light 0.5: q = 1
        // and p = 0, and the channels come out as red 1, green 0, blue about 0, which is pure red.
        var q = light < .5 ? light * (1 + saturation) : light + saturation - light * saturation;
        var p = 2 * light - q;
        var r = HueToChannel(q, p, hue + 1f / 3); // h+1/3:h との差が 120°の色相値
        var g = HueToChannel(q, p, hue); // h:色相値
        var b = HueToChannel(q, p, hue - 1f / 3);
        return new vec3d_t(r, g, b);
    }

    /// <summary>
    /// Reads the vector as (hue, saturation, light).
    /// </summary>
    public static vec3d_t HslToRgb(vec3d_t hsl) => HslToRgb(hsl.x, hsl.y, hsl.z);

    /// <summary>
    /// Rgbおよび彩度からHslを求める
    /// </summary>
    /// <param name="r">intでは0 ～ 255、doubleでは 0.0～ 1.0</param>
    /// <param name="g">intでは0 ～ 255、doubleでは 0.0～ 1.0</param>
    /// <param name="b">intでは0 ～ 255、doubleでは 0.0～ 1.0</param>
    public static vec3d_t RgbToHsl(double r, double g, double b)
    {
        // On ties the later channel is picked; for r == g > b the max is g, which has the same
        // value.
        var max = r > g && r > b ? r : g > b ? g : b;
        var min = r < g && r < b ? r : g < b ? g : b;
        var l = (max + min) / 2.0;
        double h;
        double s;

        // Equal channels mean a gray, so hue and saturation are zero and only lightness remains.
        if (max == min)
        {
            h = s = 0; // achromatic
        }
        else
        {
            double c = max - min;
            // Divides the chroma by a span that depends on lightness. For (1,0,0): l = 0.5, c = 1,
            // s = 1/(1+0) = 1.
            s = l > 0.5 ? c / (2 - max - min) : c / (max + min);
            // Each branch measures the hue in sixths from the dominant channel's sector: red near
            // 0, green near 2, blue near 4. The +6 keeps a red-dominant hue with blue above green
            // non-negative. Pure blue (0,0,1) takes the last branch: h = 0 + 4, then 4/6 ≈ 0.667.
            if (r > g && r > b)
            {
                h = (g - b) / c + ((g < b) ? 6f : 0f);
            }
            else if (g > b)
            {
                h = (b - r) / c + 2;
            }
            else
            {
                h = (r - g) / c + 4;
            }

            // Scales sixths to the 0 to 1 hue range that HslToRgb expects.
            h /= 6;
        }

        return new vec3d_t(h, s, l);
    }

    public static vec3d_t RgbToHsl(vec3d_t rgb) => RgbToHsl(rgb.x, rgb.y, rgb.z);
    /// <summary>
    /// Offsets are added component by component in HSL space. Nothing clamps the sum, so a
    /// saturation or lightness past 1 reaches HslToRgb as it is.
    /// </summary>
    public static vec3d_t GetRgbByHslOffset(vec3d_t rgb, vec3d_t hslOffset) =>
        HslToRgb(RgbToHsl(rgb) + hslOffset);

    #endregion
    #region 離散的配列 で　色相 / Hue を作成する

    /// <summary>
    /// Its static constructor builds two parallel 1025-entry tables once. One holds hue degrees
    /// evenly spaced in arc length along ArcSegments. The other holds the running OKLab distance
    /// travelled to reach each of those degrees, so that GetDiscreteHue can turn a distance back
    /// into degrees.
    /// </summary>
    private static class HueTable
    {
        /// <summary>
        /// 可視域hueを近似する円弧セグメント（度数）
        /// これらの区間の合計度数から<see cref="CumulativeDegrees"/>と<see cref="CumulativeDistances"/>を計算する
        /// </summary>
        static readonly (double Start, double End)[] ArcSegments = [(30, 220), (270, 300)];

        /// <summary>
        /// テーブルの分割数
        /// </summary>
        const int Resolution = 1024;

        /// <summary>
        /// ArcSegmentsの色相度数の累積テーブル。<see cref="GetDiscreteHue"/>()で使用。
        /// </summary>
        internal static readonly double[] CumulativeDegrees = new double[Resolution + 1];
        /// <summary>
        /// ArcSegmentsに沿ったOKLab空間での累積距離テーブル。<see cref="CumulativeDegrees"/> と同じグリッドで上記メソッドが使用
        /// </summary>
        internal static readonly double[] CumulativeDistances = new double[Resolution + 1];

        static HueTable()
        {
            // The total arc is 190 + 30 = 220 degrees, so each of the 1024 steps covers about
            // 0.215 degrees.
            var totalArcLength=ArcSegments.Sum(p => p.End - p.Start);

            /* CumulativeDegreesに累積度数をセット */
            for (var i = 0; i <= Resolution; i++)
            {
                // Entry i lies i/1024 of the way along both arcs joined end to end. Entry 884 is
                // 30 + 189.92 = 219.92°, and entry 885 jumps to 270.14°.
                CumulativeDegrees[i] = ArcLengthToDegrees(i / (double)Resolution * totalArcLength);
            }

            /* CumulativeDistancesに累積距離をセット */
            var step = totalArcLength / Resolution;
            // prev keeps the OKLab point of the previous grid entry, so each step needs only one
            // new conversion.
            var prev = FromHueDegrees(CumulativeDegrees[0]);
            for (var i = 0; i < Resolution; i++)
            {
                var next=FromHueDegrees(CumulativeDegrees[i+1]);
                var isDisjoint = CumulativeDegrees[i + 1] - CumulativeDegrees[i] > step * 1.5; // 間隔がステップ幅の1.5倍を超えるならセグメント間の不連続点
                var dL = next.L - prev.L;
                var da = next.a - prev.a;
                var db = next.b - prev.b;
                // Across the jump from 219.92° to 270.14° the running distance stays flat, so no
                // distance, and therefore no seed, maps into the hues skipped between the arcs.
                // Otherwise the Euclidean OKLab step is added, which keeps the table
                // non-decreasing as the binary search needs.
                CumulativeDistances[i + 1] = CumulativeDistances[i] + (isDisjoint ? 0 : Math.Sqrt(dL * dL + da * da + db * db));
                prev = next;
            }
        }

        /// <summary>
        /// Walks the segments and subtracts each one's length in turn. For u = 200, the first 190
        /// are used up and the result is 270 + 10 = 280; anything past the total length returns
        /// 300.
        /// </summary>
        static double ArcLengthToDegrees(double u)
        {
            foreach (var (start, end) in ArcSegments)
            {
                if (u <= end - start) { return start + u; }
                u -= end - start;
            }
            return ArcSegments[^1].End;
        }

        // 色相度数 -> OKLab(L,a,b)
        static (double L, double a, double b) FromHueDegrees(double degrees)
        {
            // Samples each hue at full saturation and mid lightness, the purest color of that hue.
            return FromRgb(HslToRgb(degrees / 360, 1, 0.5));
        }

        // sRGBのチャンネル値を線形化する
        static double ToLinear(double channel)
        {
            // Channels outside [0,1] are clamped before the sRGB transfer curve, which is linear
            // up to 0.04045 and a 2.4 power above it.
            if(channel>1)
            {
                return 1.0;
            }
            if(channel<0)
            {
                return 0.0;
            }
            if (channel <= 0.04045)
            {
                return channel / 12.92;
            }
            return Math.Pow((channel + 0.055) / 1.055, 2.4);
        }

        // sRGB -> OKLab(L,a,b)
        static (double L, double a, double b) FromRgb(vec3d_t rgb)
        {
            var R = ToLinear(rgb.x);
            var G = ToLinear(rgb.y);
            var B = ToLinear(rgb.z);
            // The linearized channels go through the OKLab first matrix and a cube root, and the
            // return applies the second matrix to give L, a and b.
            var X = Math.Cbrt(0.4122214708 * R + 0.5363325363 * G + 0.0514459929 * B);
            var Y = Math.Cbrt(0.2119034982 * R + 0.6806995451 * G + 0.1073969566 * B);
            var Z = Math.Cbrt(0.0883024619 * R + 0.2817188376 * G + 0.6299787005 * B);
            return
            (
                L: 0.2104542553 * X + 0.7936177850 * Y - 0.0040720468 * Z,
                a: 1.9779984951 * X - 2.4285922050 * Y + 0.4505937099 * Z,
                b: 0.0259040371 * X + 0.7827717662 * Y - 0.8086757660 * Z
            );
        }
    }

    /// <summary>
    /// 0から1の範囲で異なっている色相値を離散的に求める (可視域の累積度数<see cref="HueTable.CumulativeDegrees"/>と色差距離<seealso cref="HueTable.CumulativeDistances"/>)
    /// </summary>
    /// <param name="seed">計算に利用される添字、seedがおなじであれば複数回実行しても同じRGBが取得できる</param>
    /// <returns>0から1の範囲の色相値（1.0 = 360°）</returns>
    public static double GetDiscreteHue(int seed)
    {
        /* 離散値"累積距離"算定 */
        var t = seed * GoldenRatioConjugate + HueOffset;
        // Takes the fractional part of seed × 0.618 + 0.895; Math.Floor keeps it in [0,1) for
        // negative seeds too. Seeds 0, 1 and 2 give 0.895, 0.513 and 0.131.
        var u = t - Math.Floor(t); // [0,1)
        var degrees = HueTable.CumulativeDegrees;
        var distances = HueTable.CumulativeDistances;
        // u becomes a target distance along the OKLab path, so equal steps in u are about equal
        // color differences rather than equal degrees.
        var d = u * distances[^1];
        var i = 0;
        var j = distances.Length - 1;
        // The binary search starts with i = 0, where the distance is 0 and d is not negative. It
        // keeps distances[i] <= d and narrows until j = i + 1, leaving the grid step that contains
        // d.
        while (j - i > 1)
        {
            int mid = (i + j) >> 1;// 中間添え字（2分検索）
            if (distances[mid] <= d)
            {
                i = mid;
            }
            else
            {
                j = mid;
            }
        }
        var dSegment = distances[j] - distances[i];
        // A zero-length step, as at the gap between the arcs, takes the lower entry's degrees
        // instead of dividing by zero.
        var fracD = dSegment == 0 ? 0.0 : (d - distances[i]) / dSegment;

        /* 累積距離から線形補間で色相度数を求める */

        var hueDegrees = degrees[i] + fracD * (degrees[j] - degrees[i]);
        // Degrees stay within 30 to 300, so the returned hue lies between about 0.083 and 0.833.
        return hueDegrees / 360.0;
    }

    /// <summary>
    /// 0から1の範囲で異なっている色相値から、彩度・輝度が指定できるRGBを求める
    /// </summary>
    /// <param name="seed">計算に利用される添字、seedがおなじであれば複数回実行しても同じRGBが取得できる</param>
    /// <param name="saturation">彩度（デフォルトは鮮やか）</param>
    /// <param name="light">輝度値（デフォルトは中）</param>
    /// <returns>色情報</returns>
    public static vec3d_t GetDiscreteRgb(int seed, double saturation=1, double light = 0.5)
    {
        // The color depends only on the seed and two fixed tables, so a repeated seed with the
        // same saturation and light gives the same color.
        return new vec3d_t(HslToRgb(GetDiscreteHue(seed), saturation, light));
    }

    /// <summary>
    /// マッピングされる色相値の範囲を限定したバージョン
    /// </summary>
    public static vec3d_t GetDiscreteRgbByBoundary(int seed, double hueBegin = 0, double hueEnd = 1, double saturation=1, double light = 0.5)
    {
        // hueEnd is passed to MathUtil.Cycle with the range hueBegin to hueBegin + 1. The value
        // from MathUtil.BinaryDividentSequence is then scaled across the span from hueBegin to
        // that result.
        var wrappedHueEnd = MathUtil.Cycle(hueEnd, hueBegin, hueBegin + 1);
        return new vec3d_t(HslToRgb((MathUtil.BinaryDividentSequence(seed) *
                                     (wrappedHueEnd - hueBegin) + hueBegin)
                                    , saturation, light));
    }

    public static vec3d_t GetDiscreteRGBWithoutPurpleAndRed(int seed, double saturation=1, double light = 0.5)
    {
        // A sequence value in [0,1] gives a hue in [1/6, 2/3], which is 60° to 240°.
        return new vec3d_t(HslToRgb((MathUtil.BinaryDividentSequence(seed) * 0.5/* 黄から青　*/ + 1.0 / 6/*　60°　黄　*/), saturation, light));
    }

    /// <summary>
    /// 今までの使用傾向と同じ傾向で離散的にRGBを算出する
    /// </summary>
    /// <returns>色情報</returns>
    static public vec3d_t GetDiscreteRGB_Env(double saturation = 1, double light = 0.5)
    {
        // The post-increment hands out the current counter and then advances it. Calls starting
        // from 0 use seeds 0, 1, 2 and give the same colors as GetDiscreteRgb with those seeds.
        return GetDiscreteRgb(envSeed++, saturation, light);
    }

    /// <summary>
    /// RGBの離散番号
    /// </summary>
    static public int EnvDiscreteRgbSeed
    {
        get => envSeed;
        // Setting this rewinds or advances the counter shared by every caller of
        // GetDiscreteRGB_Env.
        set => envSeed = value;
    }

    /// <summary>
    /// GetHashCodeから 暗めで寒色系のバリエーションを返す
    /// </summary>
    public static vec3d_t GetGloomyColor(this object seed, double hueMin = 0.5, double hueMax = 0.7) =>
        HslToRgb(MathUtil.Cycle(seed.GetHashCode() * 0.002, hueMin, hueMax), 0.2, 0.5);

    /// <summary>
    /// Hashes the 16 Guid bytes with FNV-1a in uint arithmetic, where the multiply wraps. The hue
    /// therefore comes from the Guid bytes alone, unlike the object overload, which uses
    /// GetHashCode.
    /// </summary>
    public static vec3d_t GetGloomyColor(this Guid seed, double hueMin = 0.5, double hueMax = 0.7)
    {
        // FNV-1a で Guid のバイト列をハッシュ化して色相を取得する
        const uint FnvOffsetBasis = 2166136261u;
        const uint FnvPrime = 16777619u;
        var hash = FnvOffsetBasis;
        var bytes = seed.ToByteArray();
        foreach (var b in bytes)
        {
            hash = (hash ^ b) * FnvPrime;
        }

        // Dividing by 2^32 maps the hash into [0,1). With the defaults the hue falls in [0.5,
        // 0.7), from 180° up to 252°, at a low saturation of 0.2.
        var normalized = hash / (uint.MaxValue + 1.0);
        return HslToRgb(hueMin + normalized * (hueMax - hueMin), 0.2, 0.5);
    }
    #endregion
    /// <summary>
    /// 0はHsl上の青、0.5は黄色、1.0は赤
    /// </summary>
    /// <param name="ratio"></param>
    /// <returns></returns>
    public static vec3d_t GetRgbByLinearRatio(double ratio)
    {
        // NaN cannot be clamped to a meaningful hue, so it returns the exception color.
        if (double.IsNaN(ratio))
        {
            return ExceptionRed;
        }
        ratio = Math.Clamp(ratio, 0, 1);
        // The hue is 2/3 × (1 − ratio): ratio 0 gives 240° blue, 0.5 gives 120° green, and 1 gives
        // 0° red. Infinities are clamped to the ends first.
        return HslToRgb((2.0/3) - (ratio * 2 / 3), 1, 0.5);
    }

    /// <summary>
    /// 0はHsl上の青、1.0は赤になる。erfで非線形に変換する
    /// </summary>
    /// <param name="ratio"></param>
    /// <returns></returns>
    public static vec3d_t GetRgbByNormalizedPositiveErf(double ratio)
    {
        // Dividing by erf(2) makes ratio 1 land exactly on 1. Ratio 0.5 gives about 0.843/0.995 ≈
        // 0.847, so low ratios move quickly toward the red end.
        return GetRgbByLinearRatio(MathUtil.Erf(ratio * 2) / MathUtil.Erf(2));
    }

    /// <summary>
    /// 0～1の値をerfで中央付近が急峻になる非線形性を持たせてrgbにマッピングする
    /// </summary>
    /// <param name="ratio"></param>
    /// <returns></returns>
    public static vec3d_t GetRgbByNormalizedErf(double ratio)
    {
        // Maps ratio onto [−2, 2], takes erf, scales by erf(2) and shifts into [0,1]. So 0 → 0,
        // 0.25 → about 0.077, 0.5 → 0.5 and 1 → 1.
        return GetRgbByLinearRatio((MathUtil.Erf(ratio * 4 - 2) / MathUtil.Erf(2) + 1) / 2);
    }

    /// <summary>
    /// (erf(v)+1)/2 の比率から色を求める
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    public static vec3d_t GetRgbByErf(double v)
    {
        // v is unbounded: v = 0 gives 0.5, and values of large magnitude approach the blue or red
        // end.
        return GetRgbByLinearRatio((MathUtil.Erf(v) + 1) * 0.5);
    }

    /// <summary>
    /// 閉区間 [<paramref name="floor"/>,<paramref name="ceil"/>] の値から色を求める、Erfを使って非線形性を持って変換している
    /// </summary>
    /// <param name="v"></param>
    /// <param name="floor"></param>
    /// <param name="ceil"></param>
    /// <returns></returns>
    public static vec3d_t GetRgbByPositiveErf(double v, double floor, double ceil)
    {
        // Normalizes v to [0,1], then takes erf(2v − 1), which spans erf(−1) to erf(1). The floor
        // therefore maps to about 0.079 and the ceiling to about 0.921, short of pure blue and
        // pure red.
        v = (v - floor) / (ceil - floor);
        return GetRgbByLinearRatio((MathUtil.Erf((v - 0.5) * 2) + 1) * 0.5);
    }

    /// <summary>
    /// 閉区間[0,1]の値から色を求める、Erfを使って非線形性を持って変換している
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    public static vec3d_t GetRgbByPositiveErf(double v)
    {
        return GetRgbByPositiveErf(v, 0, 1);
    }

    public static vec3d_t GetRgb(double v, RatioRgbFuncEnum funcEnum)
    {
        // Every branch clamps v to [0,1] before mapping it; an enum value with no branch falls
        // through to the exception.
        switch (funcEnum)
        {
            case RatioRgbFuncEnum.NormalizedPositiveErf:
            {
                return GetRgbByNormalizedPositiveErf(Math.Clamp(v,0,1));
            }
            case RatioRgbFuncEnum.NormalizedErf:
            {
                return GetRgbByNormalizedErf(Math.Clamp(v, 0, 1));
            }
            case RatioRgbFuncEnum.Linear:
            {
                return GetRgbByLinearRatio(Math.Clamp(v, 0, 1));
            }
        }

        throw new NotImplementedException($"{funcEnum}{ml.pu.cz()}{ml.pu.DA()}{ml.pu.bg()}");
    }

    /// <summary>
    /// RGBを16進数文字列に変換（コンパイラやWebのCSSでよく使われる形）
    /// </summary>
    /// <param name="rgb"></param>
    /// <returns></returns>
    public static string ToDualHexString(vec3d_t rgb)
    {
        // Each channel is scaled to 0–255 with Math.Round, which rounds halves to even (0.5 →
        // 127.5 → 128). The value is then clamped, formatted with ml.pu.dM() and concatenated.
        return string.Concat(rgb.Enumerate().Select(c => (int)Math.Round(c * 255)).Select(v => Math.Clamp(v, 0, 255).ToString(ml.pu.dM())));
    }

    /// <summary>
    /// 16進数文字列をRGBに変換（コンパイラやWebのCSSでよく使われる形）
    /// </summary>
    /// <exception cref="FormatException"></exception>
    public static vec3d_t FromDualHexString(string hex)
    {
        // TrimStart removes every leading '#', and the rest must be exactly six characters or a
        // FormatException is thrown.
        var trimmed = hex.TrimStart('#');
        if (trimmed.Length != 6)
        {
            throw new FormatException($"{ml.pu.Da()}{hex}{ml.pu.DB()}");
        }

        // Each pair of characters is parsed in base 16 and divided by 255, so "ff8000" gives (1,
        // about 0.502, 0). A non-hex digit makes Convert.ToInt32 throw FormatException.
        return new vec3d_t(
            Convert.ToInt32(trimmed[..2], 16) / 255.0,
            Convert.ToInt32(trimmed.Substring(2, 2), 16) / 255.0,
            Convert.ToInt32(trimmed.Substring(4, 2), 16) / 255.0);
    }
}

/// <summary>
/// 値に応じて割り当てるRGBを求めるクラス
/// </summary>
public class RangeColorRule : IMakeXmlSource, IGetRangeColorRule
{
    /// <summary>
    /// 比率からRGBへ変換する関数の種類
    /// </summary>
    public RatioRgbFuncEnum RatioRgbFuncEnum;

    /// <summary>
    /// 範囲の下限
    /// </summary>
    private double floor;

    /// <summary>
    /// 範囲の上限
    /// </summary>
    private double ceiling;

    /// <summary>
    /// Registers the XElement constructor under XName. TryAdd keeps any generator already stored
    /// for that name, so a repeated call changes nothing.
    /// </summary>
    public static void Reg(XFactory factory = null)
    {
        if (factory == null) { factory = XFactory.Default; }

        factory.Generators.TryAdd(XName, static (d, _, _, _, _) => new RangeColorRule(d));
    }

    /// <summary>
    /// The lower limit of range
    /// </summary>
    public double Floor
    {
        get => floor;
        set => floor = value;
    }

    /// <summary>
    /// The upper limit of range
    /// </summary>
    public double Ceiling
    {
        get => ceiling;
        set => ceiling = value;
    }

    public RangeColorRule()
    {
    }
    /// <summary>
    /// Initialization
    /// </summary>
    /// <param name="floor"></param>
    /// <param name="ceiling"></param>
    /// <param name="ratioRgbFuncEnum"></param>
    public RangeColorRule(double floor, double ceiling,RatioRgbFuncEnum ratioRgbFuncEnum = RatioRgbFuncEnum.NormalizedPositiveErf)
    {
        this.RatioRgbFuncEnum = ratioRgbFuncEnum;
        Floor = floor;
        Ceiling = ceiling;
    }

    public static string XName => ml.pu.dm();

    /// <summary>
    /// XML要素から復元する
    /// </summary>
    /// <param name="src"></param>
    public RangeColorRule(XElement src)
    {
        // Enum.Parse throws on a name that is not a RatioRgbFuncEnum member, and a missing element
        // throws when .Value is read.
        RatioRgbFuncEnum = (RatioRgbFuncEnum)Enum.Parse(typeof(RatioRgbFuncEnum), src.Element(ml.pu.dN()).Value);
        Floor = XmlConvert.ToDouble(src.Element(ml.pu.dn()).Value);
        // The element looked up first wins when it is present; otherwise the ceiling is read from
        // the element name that MakeXmlSource writes.
        if (src.Element(ml.pu.dO()) != null)
        {
            Ceiling = XmlConvert.ToDouble(src.Element(ml.pu.dO()).Value);
        }
        else
        {
            // 互換のため
            Ceiling = XmlConvert.ToDouble(src.Element(ml.pu.@do()).Value);
        }
    }

    public XElement MakeXmlSource(string baseDirectory, string relFile, bool exhibitionOnly)
    {
        // Writes a comment listing every enum name, followed by the function, floor and ceiling
        // elements that the XElement constructor reads back.
        return new XElement(XName,
            new XComment(ml.pu.dP() + string.Join(ml.pu.aP(), Enum.GetNames(typeof(RatioRgbFuncEnum)))),
            new XElement(ml.pu.dN(), RatioRgbFuncEnum),
            new XElement(ml.pu.dn(), Floor),
            new XElement(ml.pu.@do(), Ceiling)
        );
    }

    /// <summary>
    /// 定めたルールに基づいてソースから色を作り出す
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    public vec3d_t GetRgb(double v)
    {
        // MathUtil.GetInterpolationRatio turns v into a ratio between Floor and Ceiling.
        // ColorUtil.GetRgb then clamps that ratio to [0,1] and applies the chosen mapping.
        return ColorUtil.GetRgb(MathUtil.GetInterpolationRatio(Floor, Ceiling, v), RatioRgbFuncEnum);
    }

    public RangeColorRule GetRangeColorRule() => this;

}

/// <summary>
/// シードから色を求める
/// </summary>
public class RgbSeed : IGetRgb, IMakeXmlSource
{
    /// <summary>
    /// 外部から与えた色
    /// </summary>
    private vec3d_t? rgb;
    public static void Reg(XFactory factory = null)
    {
        if (factory == null) { factory = XFactory.Default; }

        // As in RangeColorRule.Reg, TryAdd leaves an existing generator under XName in place.
        factory.Generators.TryAdd(XName, static (d, _, _, _, _) => new RgbSeed(d));
    }
    /// <summary>
    /// 標準的なRGB値を持つクラスのときそれを提供する
    /// </summary>
    public vec3d_t? Rgb
    {
        get => rgb;
        set => rgb = value;
    }

    public RgbSeed()
    {
    }

    public RgbSeed(vec3d_t rgb)
    {
        Rgb = rgb;
    }

    public static string XName => ml.pu.dp();

    /// <summary>
    /// XML要素から復元する
    /// </summary>
    /// <param name="src"></param>
    public RgbSeed(XElement src)
    {
        // Empty or whitespace content reads back as no color. This matches MakeXmlSource, which
        // writes an empty element when Rgb is null.
        Rgb = string.IsNullOrWhiteSpace(src.Value) ? null : vec3d_t.ParseByCsv(src.Value);
    }

    public XElement MakeXmlSource(string baseDirectory, string relFile, bool exhibitionOnly)
    {
        return new XElement(XName, Rgb?.CsvText);
    }

    public bool TryGetRgb([System.Diagnostics.CodeAnalysis.MaybeNullWhen(false)] out vec3d_t rgb)
    {
        // Returns false with a default vector when no color has been set.
        if (Rgb.HasValue) { rgb = Rgb.Value; return true; }
        rgb = default;
        return false;
    }
}
