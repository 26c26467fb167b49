namespace S57Reader
{
    /// <summary>
    /// One catalogue directory record of an exchange set's CATALOG.031.
    /// </summary>
    public class CATD
    {
        public string RCNM;
        public int RCID;
        public string FILE;
        public string LFIL;
        public string VOLM;
        public string IMPL;
        public double SLAT;
        public double WLON;
        public double NLAT;
        public double ELON;
        public string CRCS;
        public string COMT;
    }
}
