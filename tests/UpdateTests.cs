/*
 * Checks that applying chart update files to a loaded base chart changes its vectors, features,
 * attributes and links as expected, and that an update applied out of sequence is rejected and
 * leaves the map untouched. Each test builds a ChartFileMap through the Samples helpers and
 * compares RCIDs, coordinates and link targets.
 */
using System.Linq;
using Collector;
using S57FileDataBase;
using Xunit;

public class UpdateTests
{
    [Fact]
    public void FirstUpdateMovesInsertsAndDeletes()
    {
        // The map reflects the .001 update file passed to Samples.Map.
        ChartFileMap map = Samples.Map("TEST0001.001");

        Assert.Equal(new[] { 1, 3 }, map.IsolatedVector.Select(v => v.RCID));
        Assert.Equal(new[] { new[] { 31.25, 121.55 } }, Samples.Points(map.IsolatedVector[0]));
        Assert.Equal(new[] { new[] { 31.3, 121.6 } }, Samples.Points(map.IsolatedVector[1]));
        Assert.Equal("402=4", string.Join(",", map.IsolatedVector[1].Atrr.Select(a => a.AtrributeCode + "=" + a.AtrributeValue)));

        Assert.Equal(new[] { 1, 3, 4, 5, 6 }, map.features.Select(f => f.RCID));
        Assert.Equal(new[] { "75=1", "116=North Light Tower", "301=北灯塔" }, Samples.Rcid(map, 1).Attr.Select(a => a.Code + "=" + a.Value));

        Feature south = Samples.Rcid(map, 6);
        Assert.Equal("1C-02-EE-03-00-00-01-00", south.Name);
        Assert.Equal("South Light", south.Caption);
        // Assert.Same requires the pointer to resolve to the very vector object held in the map,
        // not an equal copy.
        Assert.Same(map.IsolatedVector[1], south.PointerArray.Single().LinkToVector);
        // Feature 5 relates to 1, 3 and 6 here; the second test checks that 1 is gone after .002.
        Assert.Equal(new[] { 1, 3, 6 }, Samples.Rcid(map, 5).RelationArray.Select(r => r.LinkToFeature.RCID));
    }

    [Fact]
    public void SecondUpdateDeletesFromOneBasedIndexes()
    {
        ChartFileMap map = Samples.Map("TEST0001.001", "TEST0001.002");

        Assert.Equal(new[] { new[] { 30.94, 121.1 }, new[] { 30.95, 121.15 } }, Samples.Points(map.EdgeVector[0]));
        Assert.Equal(new[] { new[] { 31.05, 121.18 }, new[] { 31.06, 121.15 } }, Samples.Points(map.EdgeVector[1]));
        // Feature 4's pointers must reference exactly the first two edge vectors, in order.
        Assert.Equal(new[] { map.EdgeVector[0], map.EdgeVector[1] }, Samples.Rcid(map, 4).PointerArray.Select(p => p.LinkToVector));
        Assert.Equal(new[] { 3, 6 }, Samples.Rcid(map, 5).RelationArray.Select(r => r.LinkToFeature.RCID));
    }

    [Fact]
    public void AnUpdateOutOfTurnChangesNothing()
    {
        // Only the base file is loaded, so applying .002 skips .001.
        IS57Reader reader = new IS57Reader();
        Assert.True(reader.Load(Samples.Path("TEST0001.000")));
        ChartFileMap map = reader.GetFileData(new Library.LookupTable());
        // Edge coordinates are snapshotted so the rejected update can be shown to leave them
        // unchanged.
        double[][] edge = Samples.Points(map.EdgeVector[0]);

        Assert.False(reader.Update(Samples.Path("TEST0001.002")));

        // The update number stays 0 and feature 4 keeps all three pointers.
        reader.GetFileInfo(out S57FileInfo info);
        Assert.Equal(0, info.update_number);
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, map.features.Select(f => f.RCID));
        Assert.Equal(3, Samples.Rcid(map, 4).PointerArray.Length);
        Assert.Equal(edge, Samples.Points(map.EdgeVector[0]));
    }
}
