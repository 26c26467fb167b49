using System;
using System.IO;
using System.Linq;
using Library;
using S57FileDataBase;

/// <summary>
/// Reads the sample exchange set in data/ through IS57Reader.
/// </summary>
static class Samples
{
    public static string Path(string name)
    {
        return System.IO.Path.Combine(AppContext.BaseDirectory, "data", name);
    }

    /// <summary>
    /// Loads the base cell, applies the given updates in order and links the records.
    /// </summary>
    public static ChartFileMap Map(params string[] updates)
    {
        IS57Reader reader = new IS57Reader();
        if (!reader.Load(Path("TEST0001.000"))) throw new InvalidDataException("base cell");
        foreach (string update in updates)
        {
            if (!reader.Update(Path(update))) throw new InvalidDataException(update);
        }
        return reader.GetFileData(new LookupTable());
    }

    public static Feature Rcid(ChartFileMap map, int rcid)
    {
        return map.features.Single(f => f.RCID == rcid);
    }

    public static double[][] Points(Vector v)
    {
        return v.SG2DData.Select(p => new[] { p.B, p.L }).ToArray();
    }
}
