// Stand-in for the maker's MapLib library, which can't be had: a value range, the area centroid of
// a ring, the string encoding of the SENC writer, and a plain stand-in for the waterway mileage
// model (TransferTools.GetMileage), which is not rebuilt here.
using System.Text;
using Collector;

namespace MapLib
{
    public class Range
    {
        public double Min;
        public double Max;
    }

    public static class AreaClip
    {
        /// <summary>
        /// Area centroid of the ring through the points, taking L as x and B as y.
        /// </summary>
        public static Vector2DPoint PolygonCenterPt(Vector2DPoint[] points)
        {
            double area = 0, x = 0, y = 0;
            for (int i = 0; i < points.Length; i++)
            {
                Vector2DPoint p = points[i], q = points[(i + 1) % points.Length];
                double cross = p.L * q.B - q.L * p.B;
                area += cross;
                x += (p.L + q.L) * cross;
                y += (p.B + q.B) * cross;
            }
            return new Vector2DPoint { B = y / (3 * area), L = x / (3 * area) };
        }
    }

    public static class TransferTools
    {
        /// <summary>
        /// Plain stand-in: no waterway mileage model is at hand, so every point is in region 0 at
        /// mileage 0.
        /// </summary>
        public static StationInfo GetMileage(double L, double B)
        {
            return new StationInfo();
        }
    }

    public static class StringStream
    {
        public static byte[] GetBytes(string text)
        {
            return Encoding.Default.GetBytes(text);
        }
    }
}

namespace MapLib.ConstVal
{
    public static class Symbol
    {
        public const string heng = "-";
    }

    /// <summary>
    /// ISO 8211 field tags of an S-57 file.
    /// </summary>
    public static class ISO8211
    {
        public const string dspm = "DSPM";
        public const string dsid = "DSID";
        public const string dssi = "DSSI";
        public const string VRID = "VRID";
        public const string ATTV = "ATTV";
        public const string VRPT = "VRPT";
        public const string SG2D = "SG2D";
        public const string SG3D = "SG3D";
        public const string FRID = "FRID";
        public const string FOID = "FOID";
        public const string ATTF = "ATTF";
        public const string NATF = "NATF";
        public const string FFPT = "FFPT";
        public const string FSPT = "FSPT";
        public const string CATD = "CATD";
    }
}
