/*
 * Checks how GetFileData matches the sample base cell's five features against an S-52 lookup
 * table, and the centre points and bounding rectangles that the features and the whole chart
 * report. The first test reads, for each feature, its two lookup indexes, two display modes and
 * priority. The second test uses an empty table and compares coordinates in degrees.
 */
using System.Linq;
using Collector;
using Library;
using S57FileDataBase;
using Xunit;

public class DisplayTests
{
    /// <summary>
    /// With no conditions given, params yields an empty array, which the lookup counts as zero
    /// conditions that always hold.
    /// </summary>
    static FeatureItem Item(int code, ShowStyle style, DisplayMode mode, int priority, params FeatureAttribute[] conditions)
    {
        return new FeatureItem { code = code, style = style, displayMode = mode, priority = priority, attributes = conditions };
    }

    [Fact]
    public void LookupTableGivesModesIndexesAndPriorities()
    {
        LookupTable table = new LookupTable();
        table.Items.Add(Item(75, ShowStyle.PAPER_CHART, DisplayMode.Standard, 3));
        table.Items.Add(Item(75, ShowStyle.SIMPLIFIED, DisplayMode.AllScales, 7));
        table.Items.Add(Item(42, ShowStyle.SYMBOLIZED_BOUNDARIES, DisplayMode.Other, 1));
        table.Items.Add(Item(42, ShowStyle.SYMBOLIZED_BOUNDARIES, DisplayMode.Standard, 4, new FeatureAttribute { Code = 87, Value = "5" }));
        table.Items.Add(Item(42, ShowStyle.SYMBOLIZED_BOUNDARIES, DisplayMode.AllScales, 9,
            new FeatureAttribute { Code = 87, Value = "6" }, new FeatureAttribute { Code = 88, Value = "" }));
        table.Items.Add(Item(42, ShowStyle.PLAIN_BOUNDARIES, DisplayMode.Other, 2, new FeatureAttribute { Code = 88, Value = "" }));

        IS57Reader reader = new IS57Reader();
        Assert.True(reader.Load(Samples.Path("TEST0001.000")));
        ChartFileMap map = reader.GetFileData(table);
        // Each string is index1 index2 mode1 mode2 priority; -1 with mode 0 means no entry
        // matched.
        string[] got = map.features.Select(f => string.Join(" ", f.lookupTableIndex1, f.lookupTableIndex2,
            (int)f.displayMode1, (int)f.displayMode2, f.priority)).ToArray();

        Assert.Equal("0 1 2 1 7", got[0]);      // LIGHTS: both point tables, the higher priority
        Assert.Equal("-1 -1 0 0 0", got[1]);    // SOUNDG: no entry
        Assert.Equal("-1 -1 0 0 0", got[2]);    // DEPCNT: no line entry
        // In the symbolized table, entry 2 has no condition, entry 3's one condition 87=5 holds
        // and entry 4 fails on 87. The plain table gives entry 5, since attribute 88 is present.
        Assert.Equal("3 5 2 3 4", got[3]);      // DEPARE: the entry whose conditions hold, most of them
        Assert.Equal("-1 -1 0 0 0", got[4]);    // C_AGGR: aggregation
    }

    [Fact]
    public void FeaturesGiveTheirCentreAndRectangle()
    {
        ChartFileMap map = Samples.Map();
        Feature[] f = map.features.ToArray();

        Assert.Equal(new[] { 31.2, 121.5 }, new[] { f[0].CenterPoint.B, f[0].CenterPoint.L });
        Assert.Equal(new[] { 30.94, 121.1 }, new[] { f[2].CenterPoint.B, f[2].CenterPoint.L });
        // The points of the three edges and their nodes come in mirror pairs about L 121.1, so L
        // is exact; B is checked to nine places.
        Assert.Equal(31.013809524, f[3].CenterPoint.B, 9);
        Assert.Equal(121.1, f[3].CenterPoint.L, 9);

        AreaRect area = f[3].AreaRect;
        // South 30.94 is edge 1's middle point, north 31.1 the third connected node, and west and
        // east the first two nodes.
        Assert.Equal(new[] { 30.94, 31.1, 121.0, 121.2 }, new[] { area.ToSouth, area.ToNorth, area.ToWest, area.ToEast });
        AreaRect chart = map.AreaRectanle;
        Assert.Equal(new[] { 30.94, 31.2, 121.0, 121.5 }, new[] { chart.ToSouth, chart.ToNorth, chart.ToWest, chart.ToEast });
    }
}
