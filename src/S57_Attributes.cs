using System;
using System.Linq;

using Collector;

namespace S57FileDataBase
{
    /// <summary>
    /// Display priority for one chart acronym; Code tells lines, text and figures apart.
    /// </summary>
    public class FeaturePriority
    {
        public FeaturePriority()
        {
        }

        /// <summary>
        /// Acronym  values
        /// </summary>
        public string Acronym;

        /// <summary>
        /// Class values
        /// 0=Line (if Acronym begin with P)
        /// -1=Text (if Acronym begin with T)
        /// 1=Figure (if Acronym begin with A)
        /// </summary>
        public int Code;

        /// <summary>
        /// 0-10 Dispaly as an integer from  0-10
        /// </summary>
        public int Priority;

    }


    /// <summary>
    /// Link from a feature to a vector; LinkIndex and LinkToVector are left unset by the
    /// constructor.
    /// </summary>
    public class FeaturePointer
    {
        public FeaturePointer()
        {
        }
        public Vector LinkToVector;

        public int Name;
        public byte Type;
        public int LinkIndex;

        public Int32 Ornt;

        public Int32 Usag;

        public Int32 Mask;
    }

    /// <summary>
    /// Link from one feature to another, with the relation kind and an optional comment.
    /// </summary>
    public class FeatureRelation
    {
        public FeatureRelation()
        {
        }
        public Feature LinkToFeature;

        public Relation relation;
        public String Name;
        public int LinkIndex;
        public String Comment;
    }
}
