/*
 * Plain data holders for vector records: each Vector keeps its identity fields, an array of
 * VectorPointer entries that reference other vectors, attribute code and value pairs, 2D and 3D
 * coordinate arrays, and two pointer-control values.
 */
using System;

using Collector;

namespace S57FileDataBase
{
    public class VectorPointer
    {
        public VectorPointer()
        {
            // LinkIndex starts at -1 rather than the default 0, so a pointer that has not been
            // linked can be told apart from one that points at index 0.
            LinkIndex = -1;
        }

        public Vector LinkToVector;
        public int LinkIndex;

        public Int32 Ornt;

        public Int32 Usag;

        public Int32 Topi;

        public Int32 Mask;

        /// <summary>
        /// Object name
        /// </summary>
        public Int32 Name;
    }

    public class VectorAttribute
    {
        public int AtrributeCode;
        public string AtrributeValue;

        public VectorAttribute()
        {
            // The value starts as an empty string rather than null.
            AtrributeValue = "";
        }
    }


    public class Vector
    {
        public int ID;
        public VectorType Type;
        public int Name;

        /// <summary>
        /// External ptoins
        /// </summary>
        public VectorPointer[] PointerArray;

        public VectorAttribute[] Atrr;

        public Vector2DPoint[] SG2DData;
        public Vector3DPoint[] SG3DData;

        /// <summary>
        /// 10 =vector node
        /// 20 =Chain Node
        /// 30 =Planar node
        /// </summary>
        public byte RCNM;

        /// <summary>
        /// 7.n BI24
        /// </summary>
        public Int32 RCID;

        /// <summary>
        /// 5.n BI16
        /// </summary>
        public Int32 RVER;

        /// <summary>
        /// 6.n B11
        /// </summary>
        public byte RUIN;

        public PointerControl VRPC;
        public PointerControl SGCC;

        /// <summary>
        /// All array fields stay null here, so code must assign PointerArray, Atrr, SG2DData and
        /// SG3DData before reading them.
        /// </summary>
        public Vector()
        {
        }

    }
}
