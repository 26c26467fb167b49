/*
 * Checks what Load and GetFileData make of the sample base cell: vectors by kind with their
 * coordinates, and features with their codes, FOID names, attributes, relations, pointers, scale
 * and depths. The rest of the file drives Table directly, parsing a format list and splitting a
 * repeated field into records. It also checks Load and Update on read-only files and on bytes that
 * are not ISO 8211.
 */
using System.IO;
using System.Linq;
using Collector;
using S57FileDataBase;
using Xunit;

public class LoadTests
{
    [Fact]
    public void LoadGivesTheVectorsAndFeaturesOfTheBaseCell()
    {
        IS57Reader reader = new IS57Reader();
        Assert.True(reader.Load(Samples.Path("TEST0001.000")));
        ChartFileMap map = reader.GetFileData(new Library.LookupTable());

        Assert.Equal(new[] { 1, 2, 3 }, map.ConnectedVector.Select(v => v.RCID));
        Assert.Equal(new[] { new[] { 31.0, 121.0 } }, Samples.Points(map.ConnectedVector[0]));
        Assert.Equal(new[] { new[] { 31.0, 121.2 } }, Samples.Points(map.ConnectedVector[1]));
        Assert.Equal(new[] { new[] { 31.1, 121.1 } }, Samples.Points(map.ConnectedVector[2]));

        Assert.Equal(new[] { 1, 2 }, map.IsolatedVector.Select(v => v.RCID));
        Assert.Equal(new[] { new[] { 31.2, 121.5 } }, Samples.Points(map.IsolatedVector[0]));
        // Isolated node 2 carries three SG3D soundings; H is a float, hence the float literals.
        Assert.Equal(new[] { 31.10, 31.11, 31.12 }, map.IsolatedVector[1].SG3DData.Select(p => p.B));
        Assert.Equal(new[] { 121.30, 121.31, 121.32 }, map.IsolatedVector[1].SG3DData.Select(p => p.L));
        Assert.Equal(new[] { 12.5f, 7.3f, 3.1f }, map.IsolatedVector[1].SG3DData.Select(p => p.H));

        Assert.Equal(new[] { 1, 2, 3 }, map.EdgeVector.Select(v => v.RCID));
        Assert.Equal(new[] { new[] { 30.95, 121.05 }, new[] { 30.94, 121.1 }, new[] { 30.95, 121.15 } }, Samples.Points(map.EdgeVector[0]));
        Assert.Equal(new[] { new[] { 31.05, 121.18 } }, Samples.Points(map.EdgeVector[1]));
        Assert.Equal(new[] { new[] { 31.05, 121.02 } }, Samples.Points(map.EdgeVector[2]));

        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, map.features.Select(f => f.RCID));
        // These are the codes that DisplayTests labels LIGHTS, SOUNDG, DEPCNT, DEPARE and C_AGGR.
        Assert.Equal(new[] { 75, 129, 43, 42, 400 }, map.features.Select(f => f.code));
        Assert.Equal(new[] { FeatureType.Point, FeatureType.Point, FeatureType.Line, FeatureType.Area, FeatureType.Aggregation },
            map.features.Select(f => f.Type));
    }
}

public class LoadRulesTests
{
    [Fact]
    public void FeaturesCarryTheirFoidNameAndAttributes()
    {
        ChartFileMap map = Samples.Map();
        Feature lights = Samples.Rcid(map, 1);

        // These are the eight FOID bytes as BitConverter.ToString writes them; the leading 1C-02
        // is 540 little-endian, the agency code that InfoTests expects.
        Assert.Equal("1C-02-E9-03-00-00-01-00", lights.Name);
        Assert.Equal("1C-02-ED-03-00-00-01-00", Samples.Rcid(map, 5).Name);
        Assert.Equal(new[] { "75=1", "116=North Light", "133=50000", "301=北灯" }, lights.Attr.Select(a => a.Code + "=" + a.Value));
        Assert.Equal("北灯", lights.Caption);
        // A feature with no attributes gives null, not an empty array.
        Assert.Null(Samples.Rcid(map, 2).Attr);
    }

    [Fact]
    public void RelationsAndPointersLinkToTheirRecords()
    {
        ChartFileMap map = Samples.Map();

        FeatureRelation[] relations = Samples.Rcid(map, 5).RelationArray;
        // The aggregation points to the light and the contour, each as Master.
        Assert.Equal(new[] { 1, 3 }, relations.Select(r => r.LinkToFeature.RCID));
        Assert.All(relations, r => Assert.Equal(Relation.Master, r.relation));

        VectorPointer[] nodes = map.EdgeVector[1].PointerArray;
        // LinkIndex counts in map.vectors, so 1 and 2 are the connected nodes with RCID 2 and 3.
        Assert.Equal(new[] { 1, 2 }, nodes.Select(p => p.LinkIndex));
        Assert.Same(map.ConnectedVector[2], nodes[1].LinkToVector);

        // vectors: connected nodes 0-2, isolated nodes 3-4, edges 5-7.
        Assert.Equal(new[] { 3 }, Samples.Rcid(map, 1).PointerArray.Select(p => p.LinkIndex));
        // The sounding points to the second isolated node, at index 4.
        Assert.Equal(new[] { 4 }, Samples.Rcid(map, 2).PointerArray.Select(p => p.LinkIndex));
        Assert.Equal(new[] { 5, 6, 7 }, Samples.Rcid(map, 4).PointerArray.Select(p => p.LinkIndex));
        // Each LinkToVector is the very object found at LinkIndex in map.vectors.
        Assert.All(Samples.Rcid(map, 4).PointerArray, p => Assert.Same(map.vectors[p.LinkIndex], p.LinkToVector));
        Assert.Same(map.IsolatedVector[0], Samples.Rcid(map, 1).PointerArray[0].LinkToVector);

        // On this hand-built map, FillPointerValue resolves a pointer of Type 120 and Name 1 to
        // the connected node named 1 and adds no face vector.
        ChartFileMap linked = new ChartFileMap();
        Vector node = new Vector { Name = 1 };
        linked.ConnectedVector.Add(node);
        FeaturePointer pointer = new FeaturePointer { Type = 120, Name = 1 };
        linked.FeatureList.Add(new Feature { PointerArray = new[] { pointer } });
        linked.FillPointerValue();
        Assert.Same(node, linked.vectors[pointer.LinkIndex]);
        Assert.Empty(linked.FaceVector);
    }

    [Fact]
    public void ScaleAndDepthsComeFromTheirAttributes()
    {
        ChartFileMap map = Samples.Map();

        // 50000 is the light's attribute 133; the contour has none, so its ShowScale is
        // int.MaxValue.
        Assert.Equal(50000, Samples.Rcid(map, 1).ShowScale);
        Assert.Equal(int.MaxValue, Samples.Rcid(map, 3).ShowScale);
        Assert.Equal(10, Samples.Rcid(map, 3).Depth);
        // The area has no single Depth; its two values go to DepthRange, whose Min of 5 agrees
        // with the 87=5 match in DisplayTests.
        Assert.Equal(0, Samples.Rcid(map, 4).Depth);
        MapLib.Range range = Samples.Rcid(map, 4).DepthRange;
        Assert.Equal(new[] { 5.0, 10.0 }, new[] { range.Min, range.Max });
    }

    static bool Create(Table table, string header)
    {
        return table.CreateTable("TEST", System.Text.Encoding.Latin1.GetBytes(header));
    }

    [Fact]
    public void CreateTableReadsTheFormatList()
    {
        Table table = new Table();
        // A(2) gives type C of 2 bytes, 2B(32) two FLOAT subfields of 4 bytes each, and b12 type
        // b1 of 2 bytes.
        Assert.True(Create(table, "NAMA!NAMB!NAMC!NAMD\x1f(A(2),2B(32),b12)"));
        var records = new System.Collections.Generic.List<S57FileDataBase.Record>();
        // The two id bytes become a leading ID field; the 12 data bytes split as 2 + 4 + 4 + 2.
        Assert.True(table.AddRecord(new byte[] { 7, 0 }, new byte[12], "TEST", ref records));

        RecordField[] fields = records.Single().fields.ToArray();
        Assert.Equal(new[] { "ID", "NAMA", "NAMB", "NAMC", "NAMD" }, fields.Select(f => f.Attr.Name));
        Assert.Equal(new[] { "C", "C", "FLOAT", "FLOAT", "b1" }, fields.Select(f => f.Attr.DataType));
        Assert.Equal(new[] { 2, 2, 4, 4, 2 }, fields.Select(f => f.Field.Length));
        Assert.Same(fields[0], records.Single().GetRecordField(0));

        // These headers are refused: B with 12 bits, the unknown type X, and a repeat count before
        // A.
        Assert.False(Create(table, "NAMA!NAMB\x1f(A(2),B(12))"));
        Assert.False(Create(table, "NAMA!NAMB\x1f(A(2),X(2))"));
        Assert.False(Create(table, "NAMA\x1f(2A(2))"));
        Assert.Equal("TEST", table.Name);
    }

    [Fact]
    public void AddRecordRepeatsAStarredField()
    {
        Table table = new Table();
        // The star marks ATTL!ATVL as a repeating group; an A with no length is read up to the
        // unit separator 31, which is left out.
        Assert.True(Create(table, "*ATTL!ATVL\x1f(b12,A)"));
        var records = new System.Collections.Generic.List<S57FileDataBase.Record>();
        byte[] data = { 75, 0, (byte)'1', 31, 116, 0, (byte)'N', (byte)'L', 31 };
        // Each repetition becomes its own record, with ID at fields[0], ATTL at 1 and ATVL at 2.
        Assert.True(table.AddRecord(new byte[] { 1, 0 }, data, "ATTF", ref records));

        Assert.Equal(new[] { "75:1", "116:NL" }, records.Select(r =>
            System.BitConverter.ToInt16(r.fields[1].Field, 0) + ":" + System.Text.Encoding.ASCII.GetString(r.fields[2].Field)));
    }

    [Fact]
    public void LoadAndUpdateReadReadOnlyFiles()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        foreach (string name in new[] { "TEST0001.000", "TEST0001.001" })
        {
            File.Copy(Samples.Path(name), System.IO.Path.Combine(dir, name));
            // The copies are read-only, so Load and Update must succeed without write access to
            // the files.
            File.SetAttributes(System.IO.Path.Combine(dir, name), FileAttributes.ReadOnly);
        }

        IS57Reader reader = new IS57Reader();
        Assert.True(reader.Load(System.IO.Path.Combine(dir, "TEST0001.000")));
        Assert.True(reader.Update(System.IO.Path.Combine(dir, "TEST0001.001")));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void LoadRefusesAFileThatIsNotIso8211()
    {
        IS57Reader reader = new IS57Reader();
        // Load also accepts bytes; text with no ISO 8211 leader gives false.
        Assert.False(reader.Load(System.Text.Encoding.ASCII.GetBytes("not a chart file at all")));
    }
}
