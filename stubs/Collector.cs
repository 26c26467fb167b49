// Stand-in for the maker's Collector library, which can't be had: the chart data types that the
// reader fills and the SENC writer reads, with only the members this project uses.
namespace Collector
{
    public class Vector2DPoint
    {
        public double B;
        public double L;
    }

    public class Vector3DPoint
    {
        public double B;
        public double L;
        public float H;
        public StationInfo Station;
    }

    public class StationInfo
    {
        public int region;
        public double StationMileage;
    }

    public class FeatureAttribute
    {
        public short Code;
        public string Value;
    }

    /// <summary>
    /// Update instruction of a pointer or coordinate control field: 1 insert, 2 delete, 3 modify.
    /// </summary>
    public struct PointerControl
    {
        public byte Type;
        public int Index;
        public int Number;
    }

    public class AreaRect
    {
        public double ToEast;
        public double ToWest;
        public double ToNorth;
        public double ToSouth;
    }

    public class DSID
    {
        public const string TypeName = "DSID";

        public byte RCNM;
        public int RCID;
        public byte EXPP;
        public byte INTU;
        public string DSNM;
        public string EDTN;
        public string UPDN;
        public string UADT;
        public string ISDT;
        public string STED;
        public byte PRSP;
        public string PSDN;
        public string PRED;
        public byte PROF;
        public short AGEN;
        public string COMT;
    }

    public class DSSI
    {
        public const string TypeName = "DSSI";

        public byte DSTR;
        public byte AALL;
        public byte NALL;
        public int NOMR;
        public int NOCR;
        public int NOGR;
        public int NOLR;
        public int NOIN;
        public int NOCN;
        public int NOED;
        public int NOFA;
    }

    public class DSPM
    {
        public byte RCNM;
        public int RCID;
        public byte HDAT;
        public byte VDAT;
        public byte SDAT;
        public int CSCL;
        public byte DUNI;
        public byte HUNI;
        public byte PUNI;
        public byte COUN;
        public int COMF;
        public int SOMF;
        public string COMT;
    }

    /// <summary>
    /// Geometric primitive of a feature (FRID PRIM 1, 2, 3, anything else).
    /// </summary>
    public enum FeatureType
    {
        Point,
        Line,
        Area,
        Aggregation
    }

    public enum VectorType
    {
        Isolated,
        Connected,
        Edge,
        Face
    }

    /// <summary>
    /// Relationship indicator (RIND) of a feature to feature pointer.
    /// </summary>
    public enum Relation : byte
    {
        None = 0,
        Forward = 1,
        Master = 2,
        Reverse = 3
    }

    /// <summary>
    /// 1 shown at all scales, 2 shown at standard scales, 3 text marked OTHER.
    /// </summary>
    public enum DisplayMode
    {
        AllScales = 1,
        Standard = 2,
        Other = 3
    }
}
