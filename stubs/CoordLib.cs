// Stand-in for the maker's CoordLib field-tag classes, which can't be had: each names the ISO 8211
// field tag that ChartMapUpdater matches.
namespace CoordLib
{
    public class VRID { public const string TypeName = "VRID"; }
    public class ATTV { public const string TypeName = "ATTV"; }
    public class VRPC { public const string TypeName = "VRPC"; }
    public class VRPT { public const string TypeName = "VRPT"; }
    public class SGCC { public const string TypeName = "SGCC"; }
    public class SG2D { public const string TypeName = "SG2D"; }
    public class SG3D { public const string TypeName = "SG3D"; }
    public class FRID { public const string TypeName = "FRID"; }
    public class FOID { public const string TypeName = "FOID"; }
    public class ATTF { public const string TypeName = "ATTF"; }
    public class NATF { public const string TypeName = "NATF"; }
    public class FFPC { public const string TypeName = "FFPC"; }
    public class FSPC { public const string TypeName = "FSPC"; }
    public class FFPT { public const string TypeName = "FFPT"; }
    public class FSPT { public const string TypeName = "FSPT"; }
}
