/*
 * Checks the SENC bytes that ChartMapConvert writes for the sample chart: the lead bytes and
 * length, the hardware id, the fixed and length-prefixed header fields, the offset table to the
 * vector and feature data, the per-feature index and the trailing CRC-32. It also checks that
 * writing to a stream gives the same bytes as the file.
 */
using System;
using System.IO;
using System.Linq;
using S57FileDataBase;
using Xunit;

public class SencTests
{
    // CRC-32 as zlib computes it (reflected polynomial 0xEDB88320).
    static int Crc32(byte[] data, int length)
    {
        uint crc = 0xFFFFFFFF;
        for (int i = 0; i < length; i++)
        {
            crc ^= data[i];
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
        }
        // Casting the complement to int keeps its bits, so it matches BitConverter.ToInt32 of the
        // four trailing bytes.
        return (int)~crc;
    }

    static byte[] Write(ChartFileMap map, string hwId)
    {
        // Neither the GUID folder nor the chart folder exists yet, so reading the file back shows
        // that the writer creates the path.
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "chart", "TEST0001.senc");
        Assert.True(new ChartMapConvert().ConvertToSENC(map, path, hwId));
        return File.ReadAllBytes(path);
    }

    [Fact]
    public void SencFileHoldsHeaderRecordsDataAndCrc()
    {
        ChartFileMap map = Samples.Map();
        byte[] senc = Write(map, "HW-1");
        int end = senc.Length - 4;

        Assert.Equal(new byte[] { 76, 1 }, senc.Take(2));
        // The length counts the bytes from offset 8 up to the CRC.
        Assert.Equal(end - 8, BitConverter.ToInt32(senc, 2));
        Assert.Equal(new byte[] { 51, 1, 4, (byte)'H', (byte)'W', (byte)'-', (byte)'1', 0 }, senc.Skip(6).Take(8));
        Assert.Equal(Crc32(senc, end), BitConverter.ToInt32(senc, end));

        // Hardware id field, chart rectangle and date, then the DSID, DSSI and DSPM fields.
        int p = 8 + 200 + 32 + 9;
        p += 2 + BitConverter.ToInt16(senc, p);
        // 35 matches the DSSI: three byte fields plus eight Int32 counts, 3 + 32.
        Assert.Equal(35, BitConverter.ToInt16(senc, p));
        p += 2 + 35;
        p += 2 + BitConverter.ToInt16(senc, p);

        int vectorData = p + BitConverter.ToInt32(senc, p);
        int featureData = p + BitConverter.ToInt32(senc, p + 4);
        // There are 8 vectors: three connected nodes, two isolated nodes and three edges.
        Assert.Equal(8, BitConverter.ToInt32(senc, p + 8));
        int features = p + 12 + 8 * 12;
        Assert.Equal(5, BitConverter.ToInt32(senc, features));

        Assert.Equal(1, BitConverter.ToInt32(senc, vectorData));
        Assert.Equal(new[] { 31.0, 121.0 }, new[] { BitConverter.ToDouble(senc, vectorData + 4), BitConverter.ToDouble(senc, vectorData + 12) });
        Assert.Equal(new[] { 31.2, 121.5 }, new[] { BitConverter.ToDouble(senc, featureData), BitConverter.ToDouble(senc, featureData + 8) });

        // Index entries are 44 bytes, each starting with its record's offset from featureData; end
        // closes the last record.
        int[] starts = Enumerable.Range(0, 5).Select(i => featureData + BitConverter.ToInt32(senc, features + 4 + 44 * i))
            .Concat(new[] { end }).ToArray();
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal(map.features[i].Name, BitConverter.ToString(senc, starts[i + 1] - 8, 8));
        }
    }

    [Fact]
    public void StreamGetsTheSameBytesAsTheFile()
    {
        ChartFileMap map = Samples.Map("TEST0001.001", "TEST0001.002");
        MemoryStream stream = new MemoryStream();
        Assert.True(new ChartMapConvert().ConverToSENC(map, stream));

        // The stream overload takes no hardware id and matches a file written with an empty one.
        Assert.Equal(Write(map, ""), stream.ToArray());
    }
}
