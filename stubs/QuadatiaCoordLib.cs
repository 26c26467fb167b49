// Stand-in for the maker's QUADATIA.CoordLib, which can't be had: geodetic and geocentric
// conversions on an ellipsoid and the seven-parameter Bursa-Wolf shift.
using System;

namespace QUADATIA.CoordLib
{
    /// <summary>
    /// Shifts in metres, rotations in arc-seconds, scale K in ppm.
    /// </summary>
    public struct QUADATIASevenPar
    {
        public double DX;
        public double DY;
        public double DZ;
        public double sWX;
        public double sWY;
        public double sWZ;
        public double K;
    }

    public static class Coord
    {
        /// <summary>
        /// Geodetic B, L (radians) and H (metres) on the ellipsoid (a, 1/f) to geocentric X, Y, Z.
        /// </summary>
        public static void BtoX(double a, double invF, double B, double L, double H, ref double X, ref double Y, ref double Z)
        {
            double e2 = E2(invF);
            double N = a / Math.Sqrt(1 - e2 * Math.Sin(B) * Math.Sin(B));
            X = (N + H) * Math.Cos(B) * Math.Cos(L);
            Y = (N + H) * Math.Cos(B) * Math.Sin(L);
            Z = (N * (1 - e2) + H) * Math.Sin(B);
        }

        /// <summary>
        /// Geocentric X, Y, Z to geodetic B, L (radians) and H (metres), iterating the latitude
        /// until it no longer changes.
        /// </summary>
        public static void XtoB(double a, double invF, double X, double Y, double Z, ref double B, ref double L, ref double H)
        {
            double e2 = E2(invF);
            double p = Math.Sqrt(X * X + Y * Y);
            L = Math.Atan2(Y, X);
            B = Math.Atan2(Z, p * (1 - e2));
            for (int i = 0; i < 100; i++)
            {
                double N = a / Math.Sqrt(1 - e2 * Math.Sin(B) * Math.Sin(B));
                H = p / Math.Cos(B) - N;
                double next = Math.Atan2(Z, p * (1 - e2 * N / (N + H)));
                bool done = Math.Abs(next - B) < 1e-15;
                B = next;
                if (done) break;
            }
        }

        /// <summary>
        /// Seven-parameter Bursa-Wolf shift in its position-vector form.
        /// </summary>
        public static void XtoX_Bursa_False(QUADATIASevenPar par, ref double X, ref double Y, ref double Z)
        {
            double toRad = Math.PI / 180 / 3600;
            double rx = par.sWX * toRad, ry = par.sWY * toRad, rz = par.sWZ * toRad;
            double m = 1 + par.K * 1e-6;
            double x = X, y = Y, z = Z;
            X = par.DX + m * (x - rz * y + ry * z);
            Y = par.DY + m * (rz * x + y - rx * z);
            Z = par.DZ + m * (-ry * x + rx * y + z);
        }

        private static double E2(double invF)
        {
            double f = 1 / invF;
            return f * (2 - f);
        }
    }
}
