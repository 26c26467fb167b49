// Loads a base cell, applies its updates in order, prints the data set and its features, and
// writes the chart as a SENC file.
// Usage: dotnet run --project example -- OUT.senc BASE.000 [UPDATE.001 ...]
using System;
using Collector;
using Library;
using S57FileDataBase;

class Program
{
    static void Main(string[] args)
    {
        IS57Reader reader = new IS57Reader();
        Console.WriteLine("load " + args[1] + ": " + reader.Load(args[1]));
        for (int i = 2; i < args.Length; i++)
        {
            Console.WriteLine("update " + args[i] + ": " + reader.Update(args[i]));
        }

        reader.GetFileInfo(out S57FileInfo info);
        Console.WriteLine("agency " + info.AgencyCode + ", edition " + info.edition_number + ", file " + info.file_name
            + ", issued " + info.issue_date + ", updated " + info.update_date + ", update " + info.update_number);
        Console.WriteLine("datums " + info.HorizontalDatum + " / " + info.VerticalDatum + ", scale 1:" + info.CompilationScale
            + ", features " + info.FeatureNumber);

        // A small S-52 lookup table: lights in both point tables, depth areas and contours.
        LookupTable table = new LookupTable();
        table.Items.Add(new FeatureItem { code = 75, style = ShowStyle.PAPER_CHART, displayMode = DisplayMode.Standard, priority = 8 });
        table.Items.Add(new FeatureItem { code = 75, style = ShowStyle.SIMPLIFIED, displayMode = DisplayMode.Standard, priority = 8 });
        table.Items.Add(new FeatureItem { code = 43, style = ShowStyle.LINES, displayMode = DisplayMode.Other, priority = 5 });
        table.Items.Add(new FeatureItem { code = 42, style = ShowStyle.SYMBOLIZED_BOUNDARIES, displayMode = DisplayMode.AllScales, priority = 1 });
        table.Items.Add(new FeatureItem { code = 42, style = ShowStyle.PLAIN_BOUNDARIES, displayMode = DisplayMode.AllScales, priority = 1 });

        ChartFileMap map = reader.GetFileData(table);
        foreach (Feature feature in map.features)
        {
            Vector2DPoint center = feature.CenterPoint;
            Console.WriteLine(feature.Type + " " + feature.code + " " + feature.Name + " '" + feature.Caption + "' mode "
                + feature.displayMode1 + " at (" + center.B + ", " + center.L + ")");
        }

        Console.WriteLine("SENC " + args[0] + " written: " + new ChartMapConvert().ConvertToSENC(map, args[0], "EXAMPLE-HW-ID"));
    }
}
