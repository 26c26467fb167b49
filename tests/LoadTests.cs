using System.Linq;
using Collector;
using S57FileDataBase;
using Xunit;

public class LoadTests
{
    static double[][] Points(Vector v)
    {
        return v.SG2DData.Select(p => new[] { p.B, p.L }).ToArray();
    }

    [Fact]
    public void LoadGivesTheVectorsAndFeaturesOfTheBaseCell()
    {
        IS57Reader reader = new IS57Reader();
        Assert.True(reader.Load(Samples.Path("TEST0001.000")));
        ChartFileMap map = reader.GetFileData(new Library.LookupTable());

        Assert.Equal(new[] { 1, 2, 3 }, map.ConnectedVector.Select(v => v.RCID));
        Assert.Equal(new[] { new[] { 31.0, 121.0 } }, Points(map.ConnectedVector[0]));
        Assert.Equal(new[] { new[] { 31.0, 121.2 } }, Points(map.ConnectedVector[1]));
        Assert.Equal(new[] { new[] { 31.1, 121.1 } }, Points(map.ConnectedVector[2]));

        Assert.Equal(new[] { 1, 2 }, map.IsolatedVector.Select(v => v.RCID));
        Assert.Equal(new[] { new[] { 31.2, 121.5 } }, Points(map.IsolatedVector[0]));
        Assert.Equal(new[] { 31.10, 31.11, 31.12 }, map.IsolatedVector[1].SG3DData.Select(p => p.B));
        Assert.Equal(new[] { 121.30, 121.31, 121.32 }, map.IsolatedVector[1].SG3DData.Select(p => p.L));
        Assert.Equal(new[] { 12.5f, 7.3f, 3.1f }, map.IsolatedVector[1].SG3DData.Select(p => p.H));

        Assert.Equal(new[] { 1, 2, 3 }, map.EdgeVector.Select(v => v.RCID));
        Assert.Equal(new[] { new[] { 30.95, 121.05 }, new[] { 30.94, 121.1 }, new[] { 30.95, 121.15 } }, Points(map.EdgeVector[0]));
        Assert.Equal(new[] { new[] { 31.05, 121.18 } }, Points(map.EdgeVector[1]));
        Assert.Equal(new[] { new[] { 31.05, 121.02 } }, Points(map.EdgeVector[2]));

        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, map.features.Select(f => f.RCID));
        Assert.Equal(new[] { 75, 129, 43, 42, 400 }, map.features.Select(f => f.code));
        Assert.Equal(new[] { FeatureType.Point, FeatureType.Point, FeatureType.Line, FeatureType.Area, FeatureType.Aggregation },
            map.features.Select(f => f.Type));
    }
}
