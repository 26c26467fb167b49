namespace S57FileDataBase
{
    /// <summary>
    /// One field description of the leader record: its tag and raw bytes.
    /// </summary>
    public struct DDR_Filed
    {
        public string Name;
        public byte[] Data;
    }

    /// <summary>
    /// One field of a data record: the record id, its tag and raw bytes.
    /// </summary>
    public struct DR_Filed
    {
        public int ID;
        public string Name;
        public byte[] Context;
    }

    /// <summary>
    /// Data set identity and datums, as IS57Reader.GetFileInfo reports them.
    /// </summary>
    public struct S57FileInfo
    {
        public string AgencyCode;
        public int edition_number;
        public string file_name;
        public string issue_date;
        public string update_date;
        public int update_number;
        public string HorizontalDatum;
        public string VerticalDatum;
        public int CompilationScale;
        public int FeatureNumber;
    }

    /// <summary>
    /// A vector and its position in the list it came from, for the sorted lookup tables.
    /// </summary>
    public class VectorToIndex
    {
        public Vector vector;
        public int Index;
    }
}
