/*
 * Checks ResourceUtil text lookup. Text comes from CultureText attributes found by walking up
 * culture parents, with the DisplayName or the type name split into words as the last fallback.
 * Per-culture overrides set through SetTextOverride take precedence, text sources resolve
 * attribute Keys, and GetStringOrDefault falls back on the resource name. Overrides live in
 * ResourceUtil itself, so one test removes its override again and another uses a key found nowhere
 * else.
 */
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using MinoVel;

namespace Tests;

public class ResourceUtilTests
{
    /// <summary>
    /// Attribute texts for en and en-US, plus a French text registered under an explicit Key
    /// instead of the type's name.
    /// </summary>
    [CultureText("en", "pump en")]
    [CultureText("en-US", "pump US")]
    [CultureText("fr", "pompe", Key = "MinoPumpKey-4c1")]
    public class MinoTestPump
    {
        [DisplayName("Mino Flow Rate")]
        [CultureText("de", "Durchfluss")]
        public int Flow { get; set; }
    }

    [CultureText("en", "gauge en")]
    [CultureText("en-US", "gauge US")]
    public class MinoTestGauge
    {
    }

    /// <summary>
    /// en-GB has no attribute text of its own and so resolves through its parent en; ja-JP has no
    /// text in any of its cultures.
    /// </summary>
    private static readonly CultureInfo EnGb = new("en-GB"), EnUs = new("en-US"), Ja = new("ja-JP");

    /// <summary>
    /// The overridden GetString returns "Save" for "save", null for any other name, and throws for
    /// "boom", so both fallback paths of GetStringOrDefault can be seen.
    /// </summary>
    private sealed class TableResources() : ResourceManager("Tests.None", typeof(TableResources).Assembly)
    {
        public override string GetString(string name, CultureInfo culture)
            => name == "boom" ? throw new MissingManifestResourceException() : name == "save" ? "Save" : null;
    }

    [Fact]
    public void GetText_FindsAttributeTextThroughTheCultureParents()
    {
        Assert.Equal("pump en", ResourceUtil.GetText(typeof(MinoTestPump), EnGb));
        Assert.Equal("pump US", ResourceUtil.GetText(typeof(MinoTestPump), EnUs));
        // No Japanese text exists, so the type name is split at capitals into "Mino Test Pump".
        Assert.Equal("Mino Test Pump", ResourceUtil.GetText(typeof(MinoTestPump), Ja));
        var flow = typeof(MinoTestPump).GetProperty(nameof(MinoTestPump.Flow))!;
        // de-AT has no text and falls back to its parent culture de.
        Assert.Equal("Durchfluss", ResourceUtil.GetText(flow, new CultureInfo("de-AT")));
        Assert.Equal("Mino Flow Rate", ResourceUtil.GetText(flow, Ja));
    }

    [Fact]
    public void SetTextOverride_BeatsAttributeTextOfItsOwnCultureOnly_UntilRemoved()
    {
        // The override is keyed by the gauge's default text. Set under "EN" and removed under
        // "en", it shows that culture names match regardless of case. en-GB picks it up through
        // en, but en-US keeps its own attribute text.
        ResourceUtil.SetTextOverride("EN", "Mino Test Gauge", "gauge override");
        Assert.Equal("gauge override", ResourceUtil.GetText(typeof(MinoTestGauge), EnGb));
        Assert.Equal("gauge US", ResourceUtil.GetText(typeof(MinoTestGauge), EnUs));
        ResourceUtil.SetTextOverride("en", "Mino Test Gauge", null);
        Assert.Equal("gauge en", ResourceUtil.GetText(typeof(MinoTestGauge), EnGb));
        Assert.Throws<ArgumentException>(() => ResourceUtil.SetTextOverride("", "k", "t"));
        Assert.Throws<ArgumentException>(() => ResourceUtil.SetTextOverride("en", null, "t"));
    }

    [Fact]
    public void GenTextSource_ResolvesKeysWithLaterOverridesAndFallsBackToTheKey()
    {
        // The fr-CA source finds "pompe" through the parent culture fr under the attribute's Key.
        var source = ResourceUtil.GenTextSource(new CultureInfo("fr-CA"), typeof(MinoTestPump), null);
        Assert.Equal("pompe", source["MinoPumpKey-4c1"]);
        // A key with no text anywhere returns the key itself.
        Assert.Equal("MinoLateKey-4c1", source["MinoLateKey-4c1"]);
        ResourceUtil.SetTextOverride("fr-CA", "MinoLateKey-4c1", "tard");
        // The source looks up each key when indexed, so an override set after it was created is
        // still seen.
        Assert.Equal("tard", source["MinoLateKey-4c1"]);
        Assert.Null(source[null]);
    }

    [Fact]
    public void GetStringOrDefault_FallsBackToTheName_ButTheCultureOverloadLetsFailuresThrough()
    {
        var resources = new TableResources();
        Assert.Equal("Save", resources.GetStringOrDefault("save"));
        Assert.Equal("open", resources.GetStringOrDefault("open"));
        // The name-only overload turns the MissingManifestResourceException into the name, while
        // the culture overload lets it propagate.
        Assert.Equal("boom", resources.GetStringOrDefault("boom"));
        Assert.Equal("open", resources.GetStringOrDefault("open", Ja));
        Assert.Throws<MissingManifestResourceException>(() => resources.GetStringOrDefault("boom", Ja));
    }
}
