/*
 * Checks ChartMapConvert.ConvertToWGS84 on the sample map. A seven-parameter shift from another
 * ellipsoid must move points to known values. The WGS84 ellipsoid with default parameters must
 * leave 2D coordinates and 3D depths unchanged. A null map must make the call return false.
 */
using System.Linq;
using S57FileDataBase;
using Xunit;

public class Wgs84Tests
{
    /// <summary>
    /// Flattens every vector's 2D points into B, L values, skipping vectors whose SG2DData is null.
    /// </summary>
    static System.Collections.Generic.IEnumerable<double> Coordinates(ChartFileMap map)
    {
        return map.vectors.Where(v => v.SG2DData != null).SelectMany(v => v.SG2DData.SelectMany(p => new[] { p.B, p.L }));
    }

    [Fact]
    public void SevenParameterShiftMovesPointsToWgs84()
    {
        ChartFileMap map = Samples.Map();
        // The ellipsoid's semi-major axis and inverse flattening come first, then the seven shift
        // values.
        Assert.True(new ChartMapConvert().ConvertToWGS84(ref map, 6378245, 298.3, -12.646, 130.209, 81.219, 0.8, -1.2, 3.5, -2.1));

        // Each shifted coordinate must match to within 1e-8 degrees.
        Assert.Equal(31.200114288, map.IsolatedVector[0].SG2DData[0].B, 1e-8);
        Assert.Equal(121.500612317, map.IsolatedVector[0].SG2DData[0].L, 1e-8);
        Assert.Equal(31.000119907, map.ConnectedVector[0].SG2DData[0].B, 1e-8);
        Assert.Equal(121.000622363, map.ConnectedVector[0].SG2DData[0].L, 1e-8);
    }

    [Fact]
    public void Wgs84WithoutShiftKeepsPointsAndDepths()
    {
        ChartFileMap map = Samples.Map();
        double[] before = Coordinates(map).ToArray();
        Assert.True(new ChartMapConvert().ConvertToWGS84(ref map, 6378137.0, 298.257223563, default(QUADATIA.CoordLib.QUADATIASevenPar)));

        // Every coordinate must stay within 1e-9 of its value before conversion.
        Assert.Equal(before, Coordinates(map), (a, b) => System.Math.Abs(a - b) < 1e-9);
        Assert.Equal(121.32, map.IsolatedVector[1].SG3DData[2].L, 1e-9);
        // The H depths are compared exactly as floats.
        Assert.Equal(new[] { 12.5f, 7.3f, 3.1f }, map.IsolatedVector[1].SG3DData.Select(p => p.H));

        // The map is passed by ref, and a null map makes the call return false.
        map = null;
        Assert.False(new ChartMapConvert().ConvertToWGS84(ref map, 6378137.0, 298.257223563, default(QUADATIA.CoordLib.QUADATIASevenPar)));
    }
}
