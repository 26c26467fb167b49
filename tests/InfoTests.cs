/*
 * Checks the data set identity, datums, scale and feature count that GetFileInfo reports, before
 * and after one update, and the directory records read from the sample CATALOG.031.
 */
using System.Globalization;
using System.Linq;
using S57FileDataBase;
using Xunit;

public class InfoTests
{
    [Fact]
    public void FileInfoReportsIdentityAndDatums()
    {
        IS57Reader reader = new IS57Reader();
        Assert.True(reader.Load(Samples.Path("TEST0001.000")));
        Assert.True(reader.GetFileInfo(out S57FileInfo info));

        Assert.Equal(new object[] { "540", 2, "TEST0001.000", "20260102", "20260101", 0, "WGS 84", "Natural contour datum", 22000, 5 },
            new object[] { info.AgencyCode, info.edition_number, info.file_name, info.issue_date, info.update_date, info.update_number,
                info.HorizontalDatum, info.VerticalDatum, info.CompilationScale, info.FeatureNumber });

        // Only update_number is checked after the update; it goes from 0 to 1.
        Assert.True(reader.Update(Samples.Path("TEST0001.001")));
        Assert.True(reader.GetFileInfo(out info));
        Assert.Equal(1, info.update_number);
    }

    [Fact]
    public void CatalogueGivesItsDirectoryRecords()
    {
        IS57Reader reader = new IS57Reader();
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        // Under this culture, culture-dependent parsing would read 30.95 as 3095, so the expected
        // 30.95 shows that the catalogue's numbers do not depend on the current culture.
        CultureInfo.CurrentCulture = comma;
        try
        {
            Assert.True(reader.Load(Samples.Path("CATALOG.031")));
        }
        finally
        {
            // Restored in finally, so a failing Load still leaves this thread on its original
            // culture.
            CultureInfo.CurrentCulture = culture;
        }
        S57Reader.CATD[] catalogue = reader.GetCatalogueInfo();

        Assert.Equal(new[] { "CD|1|TEST0001.000|TEST0001.000|V01X01|BIN|30.95|121|31.2|121.5|1A2B3C4D|base cell",
                "CD|2|TEST0001.001|TEST0001.001|V01X01|BIN|0|0|0|0|5E6F7A8B|update 1" },
            catalogue.Select(c => string.Join("|", c.RCNM, c.RCID, c.FILE, c.LFIL, c.VOLM, c.IMPL, c.SLAT, c.WLON, c.NLAT, c.ELON, c.CRCS, c.COMT)));
    }
}
