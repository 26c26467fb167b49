//------------------------------------------------------------------------------
// Strongly-typed access to the labels in Resources.resx.
//------------------------------------------------------------------------------

namespace S57Reader.Properties
{
    using System.Globalization;
    using System.Resources;

    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("S57Reader.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string GEODETIC_DATUM_WGS84_APPROX
        {
            get { return ResourceManager.GetString("GEODETIC_DATUM_WGS84_APPROX", Culture); }
        }

        internal static string NATURAL_CONTOUR_DATUM
        {
            get { return ResourceManager.GetString("NATURAL_CONTOUR_DATUM", Culture); }
        }

        internal static string NATURAL_CONTOUR_DATUM_MSL
        {
            get { return ResourceManager.GetString("NATURAL_CONTOUR_DATUM_MSL", Culture); }
        }
    }
}
