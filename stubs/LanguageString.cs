// Stand-in for the maker's System.Windows.LanguageString string table, which can't be had: the two
// strings that the reader uses.
namespace System.Windows
{
    public static class LanguageString
    {
        public const string DSID = "DSID";
        public const string GEODETIC_DATUM_WGS84 = "WGS 84";
    }
}
