/*
 * Builds an in-memory chart from ISO 8211 field records: FillDataValue receives each field by name
 * and sends it to a reader that decodes fixed field positions into dataset headers, vectors,
 * features or catalogue entries. Vector and feature fields depend on state. A VRID or FRID field
 * opens a new current vector or feature, and the attribute, pointer and coordinate fields that
 * follow attach to it only when their record id matches. Coordinates are divided by the DSPM
 * multipliers, so the DSPM field has to be read before any SG2D or SG3D field. Once all fields are
 * in, FillPointerValue turns pointer and relation names into object links and into indexes into
 * vectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using Collector;
using MapLib.ConstVal;

namespace S57FileDataBase
{
    using Vectors = List<Vector>;
    using RecordCollect = List<Record>;
    using VectorToIndexs = List<VectorToIndex>;
    using AttrColl = List<FeatureAttribute>;
    using RelationColl = List<FeatureRelation>;
    using PointerColl = List<FeaturePointer>;
    using VectorAttrColl = List<VectorAttribute>;
    using VectorPointerColl = List<VectorPointer>;
    using Vector2DPoints = List<Vector2DPoint>;
    using Vector3DPoints = List<Vector3DPoint>;

    /// <summary>
    /// Holds the decoded contents of one chart file, plus the current vector and feature that
    /// incoming fields attach to; an instance is filled field by field and then linked once.
    /// </summary>
    public class ChartFileMap
    {

        /// <summary>
        /// The vector most recently opened by a VRID field; ATTV, VRPT, SG2D and SG3D fields set
        /// data on it only while their record id equals its ID.
        /// </summary>
        Vector vector;
        /// <summary>
        /// The feature most recently opened by an FRID field. ATTF, NATF, FOID, FFPT and FSPT
        /// fields attach to this feature only while their record id matches its ID.
        /// </summary>
        Feature feature;
        /// <summary>
        /// Per-type lookup tables that pair each vector with its position in the matching list,
        /// sorted by Name; FillPointerValue fills them and then clears them, so they are empty
        /// outside that call.
        /// </summary>
        VectorToIndexs ConnectedVectorRelation;
        VectorToIndexs IsolatedVectorRelation;
        VectorToIndexs EdgeVectorRelation;
        VectorToIndexs FaceVectorRelation;
        /// <summary>
        /// Vectors grouped by the record-name byte that VRID switches on; a vector whose byte is
        /// not one of the four handled values stays only the current vector and goes into none of
        /// these lists.
        /// </summary>
        public List<Vector> ConnectedVector;
        public List<Vector> IsolatedVector;
        public List<Vector> EdgeVector;
        public List<Vector> FaceVector;
        /// <summary>
        /// Builds a new list on every read, always in the order connected, isolated, edge, face;
        /// FindFeatureIndex computes positions in this combined list from that order, so reordering
        /// the AddRange calls would shift every index it returns.
        /// </summary>
        public List<Vector> vectors
        {

            get
            {
                List<Vector> r = new List<Vector>();
                r.AddRange(ConnectedVector);
                r.AddRange(IsolatedVector);
                r.AddRange(EdgeVector);
                r.AddRange(FaceVector);
                return r;
            }
        }

        /// <summary>
        /// Features in the order their FRID fields arrived; FRID adds each one before its attribute
        /// and pointer fields are read.
        /// </summary>
        public List<Feature> FeatureList;
        public List<Feature> features 
        {

            get
            {
                return FeatureList;
            }
        }

        /// <summary>
        /// CATDLst collects every catalogue entry; catalogues stays null until the first CATD field
        /// and from then on refers to this same list.
        /// </summary>
        List<S57Reader.CATD> CATDLst;
        public List<S57Reader.CATD> catalogues;

        public DSID dsid; //Data set identification field   

        public DSSI dssi; //Data set structure information
        public DSPM dspm;
        /// <summary>
        /// Bounding box over every 2D and 3D point of all vectors, with L giving the east and west
        /// edges and B the north and south edges; the first point seen sets all four edges and
        /// later points can only widen them. With no vectors, or with vectors that have no
        /// coordinates, the default AreaRect is returned.
        /// </summary>
        public AreaRect AreaRectanle
        {

            get
            {
                AreaRect r = new AreaRect();
                // Set once the box has been seeded; it spans both the 2D and the 3D loops, so a
                // chart whose vectors carry only 3D points still gets a box.
                bool first = false;

                Vector2DPoint p;
                Vector3DPoint p2;

                if (vectors.Count < 1)
                {
                    return r;
                }
                foreach (Vector v in vectors)
                {
                    if (v.SG2DData != null)
                    {
                        for (int i = 0; i < v.SG2DData.Length; i++)
                        {
                            p = v.SG2DData[i];

                            if (!first)
                            {
                                r.ToEast = r.ToWest = p.L;
                                r.ToSouth = r.ToNorth = p.B;
                                first = true;
                            }
                            else
                            {
                                // The else-if can skip the west test because, once the box is
                                // seeded, ToWest never exceeds ToEast, so a value above ToEast
                                // cannot also be below ToWest. Example: east 10 and west 5, then L
                                // = 12 moves east to 12 and leaves west at 5. The latitude pair
                                // works the same way.
                                if (p.L > r.ToEast)
                                {
                                    r.ToEast = p.L;
                                }
                                else if (p.L < r.ToWest)
                                {
                                    r.ToWest = p.L;
                                }
                                if (p.B > r.ToNorth)
                                {
                                    r.ToNorth = p.B;
                                }
                                else if (p.B < r.ToSouth)
                                {
                                    r.ToSouth = p.B;
                                }
                            }
                        }
                    }

                    // 3D points widen the same box as 2D points, using only their L and B; H plays
                    // no part.
                    for (int i = 0; v.SG3DData != null && i < v.SG3DData.Length; i++)
                    {
                        p2 = v.SG3DData[i];

                        if (!first)
                        {
                            r.ToEast = r.ToWest = p2.L;
                            r.ToSouth = r.ToNorth = p2.B;
                            first = true;
                        }
                        else
                        {
                            if (p2.L > r.ToEast)
                            {
                                r.ToEast = p2.L;
                            }
                            else if (p2.L < r.ToWest)
                            {
                                r.ToWest = p2.L;
                            }
                            if (p2.B > r.ToNorth)
                            {
                                r.ToNorth = p2.B;
                            }
                            else if (p2.B < r.ToSouth)
                            {
                                r.ToSouth = p2.B;
                            }
                        }
                    }
                }

                return r;
            }
        }//海图外接矩形，以经纬度
        /// <summary>
        /// Starts with empty collections and freshly constructed header records; catalogues is left
        /// null.
        /// </summary>
        public ChartFileMap()
        {
            vector = new Vector();
            feature = new Feature();

            ConnectedVectorRelation = new VectorToIndexs();
            IsolatedVectorRelation = new VectorToIndexs();
            EdgeVectorRelation = new VectorToIndexs();
            FaceVectorRelation = new VectorToIndexs();
            ConnectedVector = new List<Vector>();
            IsolatedVector = new List<Vector>();
            EdgeVector = new List<Vector>();
            FaceVector = new List<Vector>();
            FeatureList = new List<Feature>();

            CATDLst = new List<S57Reader.CATD>();

            dsid = new DSID();

            dssi = new DSSI();
            dspm = new DSPM();
        }
        /// <summary>
        /// Dispatches one field by its name, and names that match none of the constants are
        /// ignored. Callers must pass fields in file order, because VRID and FRID replace the
        /// current vector or feature that later fields attach to.
        /// </summary>
        public void FillDataValue(string name, RecordCollect recordCollect)
        {

            if (name == ISO8211.dspm)
            {
                ReadDSPM(recordCollect);
            }
            else if (name == ISO8211.dsid)
            {
                ReadDSID(recordCollect);
            }
            else if (name == ISO8211.dssi)
            {
                ReadDSSI(recordCollect);
            }
            else if (name == ISO8211.VRID)
            {
                VRID(recordCollect);
            }
            else if (name == ISO8211.ATTV)
            {
                ATTV(recordCollect);
            }
            else if (name == ISO8211.VRPT)
            {
                VRPT(recordCollect);
            }
            else if (name == ISO8211.SG2D)
            {
                SG2D(recordCollect);
            }
            else if (name == ISO8211.SG3D)
            {
                SG3D(recordCollect);
            }
            else if (name == ISO8211.FRID)
            {
                FRID(recordCollect);
            }
            else if (name == ISO8211.ATTF)
            {
                ATTF(recordCollect);
            }
            else if (name == ISO8211.NATF)
            {
                NATF(recordCollect);
            }
            else if (name == ISO8211.FOID)
            {
                FOID(recordCollect);
            }
            else if (name == ISO8211.FFPT)
            {
                FFPT(recordCollect);
            }
            else if (name == ISO8211.FSPT)
            {
                FSPT(recordCollect);
            }
            else if (name == ISO8211.CATD)
            {
                CATD(recordCollect);
            }
        }


        #region 数据提取
        /// <summary>
        /// Reads the parameter field from the first record only, at fixed positions starting at
        /// field 1; the COMF and SOMF read here are the divisors SG2D and SG3D apply to every
        /// coordinate.
        /// </summary>
        private void ReadDSPM(RecordCollect recordCollect)
        {

            Record record = recordCollect[0];
            dspm.RCNM = record.fields[1].Field[0];
            dspm.RCID = BitConverter.ToInt32(record.fields[2].Field, 0);
            dspm.HDAT = record.fields[3].Field[0];
            dspm.VDAT = record.fields[4].Field[0];
            dspm.SDAT = record.fields[5].Field[0];
            dspm.CSCL = BitConverter.ToInt32(record.fields[6].Field, 0);
            dspm.DUNI = record.fields[7].Field[0];
            dspm.HUNI = record.fields[8].Field[0];
            dspm.PUNI = record.fields[9].Field[0];
            dspm.COUN = record.fields[10].Field[0];
            dspm.COMF = BitConverter.ToInt32(record.fields[11].Field, 0);
            dspm.SOMF = BitConverter.ToInt32(record.fields[12].Field, 0);
            byte[] pt = record.fields[13].Field;
            dspm.COMT = Encoding.ASCII.GetString(pt, 0, pt.Length);

        }
        /// <summary>
        /// Decodes the identification field by position: single-byte codes take the first byte,
        /// numbers go through BitConverter in the machine's byte order, and text fields are read as
        /// ASCII over the whole field.
        /// </summary>
        private void ReadDSID(RecordCollect recordCollect)
        {

            Record record = recordCollect[0];
            dsid.RCNM = record.fields[1].Field[0];
            dsid.RCID = BitConverter.ToInt32(record.fields[2].Field, 0);
            dsid.EXPP = record.fields[3].Field[0];
            dsid.INTU = record.fields[4].Field[0];
            byte[] pt = record.fields[5].Field;
            dsid.DSNM = Encoding.ASCII.GetString(pt, 0, pt.Length);
            pt = record.fields[6].Field;
            dsid.EDTN = Encoding.ASCII.GetString(pt, 0, pt.Length);
            pt = record.fields[7].Field;
            dsid.UPDN = Encoding.ASCII.GetString(pt, 0, pt.Length);
            pt = record.fields[8].Field;
            dsid.UADT = Encoding.ASCII.GetString(pt, 0, pt.Length);
            pt = record.fields[9].Field;
            dsid.ISDT = Encoding.ASCII.GetString(pt, 0, pt.Length);
            pt = record.fields[10].Field;
            dsid.STED = Encoding.ASCII.GetString(pt, 0, pt.Length);
            dsid.PRSP = record.fields[11].Field[0];
            pt = record.fields[12].Field;
            dsid.PSDN = Encoding.ASCII.GetString(pt, 0, pt.Length);
            pt = record.fields[13].Field;
            dsid.PRED = Encoding.ASCII.GetString(pt, 0, pt.Length);
            dsid.PROF = record.fields[14].Field[0];
            dsid.AGEN = BitConverter.ToInt16(record.fields[15].Field, 0);
            pt = record.fields[16].Field;
            dsid.COMT = Encoding.ASCII.GetString(pt, 0, pt.Length);

        }
        /// <summary>
        /// Copies the structure codes and the record counts from fields 1 to 11 of the first
        /// record.
        /// </summary>
        private void ReadDSSI(RecordCollect recordCollect)
        {

            Record record = recordCollect[0];

            dssi.DSTR = record.fields[1].Field[0];
            dssi.AALL = record.fields[2].Field[0];
            dssi.NALL = record.fields[3].Field[0];
            dssi.NOMR = BitConverter.ToInt32(record.fields[4].Field, 0);
            dssi.NOCR = BitConverter.ToInt32(record.fields[5].Field, 0);
            dssi.NOGR = BitConverter.ToInt32(record.fields[6].Field, 0);
            dssi.NOLR = BitConverter.ToInt32(record.fields[7].Field, 0);
            dssi.NOIN = BitConverter.ToInt32(record.fields[8].Field, 0);
            dssi.NOCN = BitConverter.ToInt32(record.fields[9].Field, 0);
            dssi.NOED = BitConverter.ToInt32(record.fields[10].Field, 0);
            dssi.NOFA = BitConverter.ToInt32(record.fields[11].Field, 0);
        }
        /// <summary>
        /// Opens a new current vector and files it by its record-name byte: 110 isolated, 120
        /// connected, 130 edge, 140 face. The vector is added to its list at this point, and the
        /// ATTV, VRPT, SG2D and SG3D fields that follow set members on this current vector.
        /// </summary>
        private void VRID(RecordCollect recordCollect)
        {

            Record record = recordCollect[0];

            vector = new Vector();

            // ID comes from field 0 and is the record id every following vector field is compared
            // with; Name and RCID both take the 32-bit value of field 2, and pointers are resolved
            // against Name.
            vector.ID = BitConverter.ToInt16(record.fields[0].Field, 0);

            vector.Name = vector.RCID = BitConverter.ToInt32(record.fields[2].Field, 0);
            byte rcnm = vector.RCNM = record.fields[1].Field[0];
            vector.RVER = BitConverter.ToInt16(record.fields[3].Field, 0);
            vector.RUIN = record.fields[4].Field[0];
            // Any other byte leaves the vector out of all four lists, so it is missing from
            // vectors, from the bounding box and from pointer resolution.
            switch (rcnm)
            {
                case 110:
                    vector.Type = VectorType.Isolated;
                    IsolatedVector.Add(vector);
                    break;
                case 120:
                    vector.Type = VectorType.Connected;
                    ConnectedVector.Add(vector);
                    break;
                case 130:
                    vector.Type = VectorType.Edge;
                    EdgeVector.Add(vector);
                    break;
                case 140:
                    vector.Type = VectorType.Face;
                    FaceVector.Add(vector);
                    break;
            }
        }
        /// <summary>
        /// Decodes every attribute record, but only the id from the last record decides whether the
        /// set is kept. It replaces vector.Atrr when that id equals the current vector's ID and is
        /// dropped otherwise. With no records, vid stays 0.
        /// </summary>
        private void ATTV(RecordCollect recordCollect)
        {

            VectorAttrColl vectorAttrCollect = new VectorAttrColl();
            int vid = 0;
            foreach (Record record in recordCollect)
            {

                VectorAttribute vectorAttribute = new VectorAttribute();

                vid = BitConverter.ToInt16(record.fields[0].Field, 0);
                vectorAttribute.AtrributeCode = BitConverter.ToUInt16(record.fields[1].Field, 0);
                byte[] pt = record.fields[2].Field;
                vectorAttribute.AtrributeValue = Encoding.ASCII.GetString(pt, 0, pt.Length);

                vectorAttrCollect.Add(vectorAttribute);
            }

            if (vid == vector.ID)
                vector.Atrr = vectorAttrCollect.ToArray();

        }
        /// <summary>
        /// Each pointer's target name is the 32-bit value that starts at byte 1 of field 1, so byte
        /// 0 of that field is not read here; Ornt, Usag, Topi and Mask are the first bytes of
        /// fields 2 to 5.
        /// </summary>
        private void VRPT(RecordCollect recordCollect)
        {


            VectorPointerColl vectorPointers = new VectorPointerColl();
            int vid = 0;
            foreach (Record record in recordCollect)
            {

                VectorPointer vectorPointer = new VectorPointer();

                vid = BitConverter.ToInt16(record.fields[0].Field, 0);

                vectorPointer.Name = BitConverter.ToInt32(record.fields[1].Field, 1);
                vectorPointer.Ornt = record.fields[2].Field[0];
                vectorPointer.Usag = record.fields[3].Field[0];
                vectorPointer.Topi = record.fields[4].Field[0];
                vectorPointer.Mask = record.fields[5].Field[0];

                vectorPointers.Add(vectorPointer);
            }

            // A match replaces any earlier PointerArray; LinkIndex and LinkToVector stay unset
            // until FillPointerValue runs.
            if (vector.ID == vid)
                vector.PointerArray = vectorPointers.ToArray();

        }
        /// <summary>
        /// Builds the 2D point list, and the whole list replaces SG2DData only when the last
        /// record's id matches the current vector.
        /// </summary>
        private void SG2D(RecordCollect recordCollect)
        {


            Vector2DPoints vector2DPoints = new Vector2DPoints();

            int vid = 0;
            foreach (Record record in recordCollect)
            {


                Vector2DPoint vector2DPoint = new Vector2DPoint();

                vid = BitConverter.ToInt16(record.fields[0].Field, 0);

                // The cast to double before dividing keeps the fraction: a raw 314159265 with COMF
                // 10000000 gives 31.4159265, while integer division would give 31.
                vector2DPoint.B = (double)BitConverter.ToInt32(record.fields[1].Field, 0) / dspm.COMF;
                vector2DPoint.L = (double)BitConverter.ToInt32(record.fields[2].Field, 0) / dspm.COMF;

                vector2DPoints.Add(vector2DPoint);
            }

            if (vector.ID == vid)
                vector.SG2DData = vector2DPoints.ToArray();

        }
        /// <summary>
        /// Works like SG2D and adds H, which is divided by dspm.SOMF in float arithmetic; the list
        /// replaces SG3DData only when the last record's id matches the current vector.
        /// </summary>
        private void SG3D(RecordCollect recordCollect)
        {


            Vector3DPoints vector3DPoints = new Vector3DPoints();

            int vid = 0;
            foreach (Record record in recordCollect)
            {


                Vector3DPoint vector3DPoint = new Vector3DPoint();

                vid = BitConverter.ToInt16(record.fields[0].Field, 0);


                vector3DPoint.B = (double)BitConverter.ToInt32(record.fields[1].Field, 0) / dspm.COMF;

                vector3DPoint.L = (double)BitConverter.ToInt32(record.fields[2].Field, 0) / dspm.COMF;

                vector3DPoint.H = (float)BitConverter.ToInt32(record.fields[3].Field, 0) / dspm.SOMF;

                vector3DPoints.Add(vector3DPoint);
            }

            if (vector.ID == vid)
                vector.SG3DData = vector3DPoints.ToArray();

        }
        /// <summary>
        /// Opens a new current feature from the first record and adds it to FeatureList straight
        /// away, keeping the FRID record itself on the feature; the ATTF, NATF, FOID, FFPT and FSPT
        /// fields that follow set data on it.
        /// </summary>
        private void FRID(RecordCollect recordCollect)
        {


            feature = new Feature();


            Record frid = feature.FRIDRecord = recordCollect[0];

            feature.ID = BitConverter.ToInt16(frid.fields[0].Field, 0);

            feature.RCID = BitConverter.ToInt32(frid.fields[2].Field, 0);
            byte prim = frid.fields[3].Field[0];

            // The byte from field 3 selects the geometry: 1 point, 2 line, 3 area, and any other
            // value, 0 included, becomes Aggregation.
            switch (prim)
            {
                case 1:
                    feature.Type = FeatureType.Point;

                    break;
                case 2:
                    feature.Type = FeatureType.Line;

                    break;
                case 3:
                    feature.Type = FeatureType.Area;
                    break;
                default:
                    feature.Type = FeatureType.Aggregation;

                    break;


            }

            // group is the first byte of field 4, and code is the unsigned 16-bit value of field
            // 5.
            feature.group = frid.fields[4].Field[0];
            feature.code = BitConverter.ToUInt16(frid.fields[5].Field, 0);
            FeatureList.Add(feature);

        }
        /// <summary>
        /// Decodes each value as ASCII when all its bytes are below 128 and otherwise with
        /// Encoding.Default, whose result depends on the runtime and platform. Matched attributes
        /// go after any existing ones, so the ATTF and NATF fields of one feature add up instead of
        /// replacing each other.
        /// </summary>
        private void ATTF(RecordCollect recordCollect)
        {

            AttrColl atts = new AttrColl();
            int vid = 0;

            foreach (Record record in recordCollect)
            {

                FeatureAttribute att = new FeatureAttribute();
                vid = BitConverter.ToInt16(record.fields[0].Field, 0);
                // Code is read unsigned and then cast to short, so values above 32767 turn
                // negative: 40000 becomes -25536.
                att.Code = (short)BitConverter.ToUInt16(record.fields[1].Field, 0);
                byte[] pt = record.GetRecordField(2).Field;

                bool flag = false;
                // A single byte above 127 is enough to move the whole value off the ASCII path.
                for (int i = 0; i < pt.Length; i++)
                {
                    if (pt[i] > 127)
                    {
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    att.Value = Encoding.ASCII.GetString(pt);
                }
                else
                {
                    att.Value = Encoding.Default.GetString(record.GetRecordField(2).Field);
                }
                atts.Add(att);

            }
            if (feature.ID == vid)
            {
                if (feature.Attr == null)
                {
                    feature.Attr = atts.ToArray();
                }
                else
                {

                    AttrColl temp = new AttrColl();
                    temp.AddRange(feature.Attr);
                    temp.AddRange(atts.ToArray());
                    feature.Attr = temp.ToArray();

                }
            }


        }
        /// <summary>
        /// Decodes values as UTF-16 little-endian through Encoding.Unicode. A value with an odd
        /// byte count cannot form whole UTF-16 units and is skipped, so a 5-byte value adds no
        /// attribute while a 6-byte value gives three code units. Matched attributes are appended
        /// just as in ATTF.
        /// </summary>
        private void NATF(RecordCollect recordCollect)
        {

            AttrColl atts = new AttrColl();
            int vid = 0;

            foreach (Record record in recordCollect)
            {

                FeatureAttribute att = new FeatureAttribute();
                vid = BitConverter.ToInt16(record.fields[0].Field, 0);
                att.Code = (short)BitConverter.ToUInt16(record.fields[1].Field, 0);


                byte[] pt = record.fields[2].Field;

                if (pt.Length % 2 == 0)
                {
                    att.Value = Encoding.Unicode.GetString(record.fields[2].Field);
                    atts.Add(att);
                }

            }
            if (feature.ID == vid)
            {
                if (feature.Attr == null)
                {
                    feature.Attr = atts.ToArray();
                }
                else
                {

                    AttrColl temp = new AttrColl();
                    temp.AddRange(feature.Attr);
                    temp.AddRange(atts.ToArray());
                    feature.Attr = temp.ToArray();

                }
            }

        }
        /// <summary>
        /// Builds the feature's Name from fields 1 to 3 of the first record. Each field becomes
        /// BitConverter hex text with hyphens between bytes, so bytes 0x01 and 0x2A give "01-2A",
        /// and the three parts are joined by Symbol.heng.
        /// </summary>
        private void FOID(RecordCollect recordCollect)
        {



            Record record = recordCollect[0];
            int vid = BitConverter.ToInt16(record.fields[0].Field, 0);


            string a = BitConverter.ToString(record.fields[1].Field);
            string b = BitConverter.ToString(record.fields[2].Field);
            string c = BitConverter.ToString(record.fields[3].Field);

            string value = a
            + MapLib.ConstVal.Symbol.heng
            + b
            + MapLib.ConstVal.Symbol.heng
            + c;

            if (feature.ID == vid)
            {
                feature.Name = value;
            }

        }
        /// <summary>
        /// Each relation keeps field 1 as hex text in Name, the byte from field 2 mapped to a
        /// Relation value, and field 3 as hex text in Comment; the whole array replaces
        /// RelationArray when the last record's id matches the current feature.
        /// </summary>
        private void FFPT(RecordCollect recordCollect)
        {

            RelationColl rel = new RelationColl();
            int vid = 0;

            foreach (Record record in recordCollect)
            {

                FeatureRelation re = new FeatureRelation();
                vid = BitConverter.ToInt16(record.fields[0].Field, 0);
                // Uses the same hex formatting as FOID, so FindFeature can match a relation by
                // string equality with a feature's Name.
                re.Name = BitConverter.ToString(record.fields[1].Field);
                byte rind = record.fields[2].Field[0];
                re.Comment = BitConverter.ToString(record.fields[3].Field);
                switch (rind)
                {
                    case 1:
                        re.relation = Relation.Forward; break;
                    case 2:
                        re.relation = Relation.Master; break;
                    case 3:
                        re.relation = Relation.Reverse; break;
                    // RIND values other than 1 to 3 are kept as relations marked None.
                    default:
                        re.relation = Relation.None;
                        break;
                }
                rel.Add(re);

            }
            if (feature.ID == vid)
                feature.RelationArray = rel.ToArray();
        }
        /// <summary>
        /// Field 1 of each pointer holds a type byte at offset 0 and a 32-bit name from offset 1;
        /// FindFeatureIndex later uses the type byte to choose which vector table to search for
        /// that name.
        /// </summary>
        private void FSPT(RecordCollect recordCollect)
        {

            PointerColl ptr = new PointerColl();
            int vid = 0;

            foreach (Record record in recordCollect)
            {

                FeaturePointer p = new FeaturePointer();
                vid = BitConverter.ToInt16(record.fields[0].Field, 0);
                p.Type = record.fields[1].Field[0];
                p.Name = BitConverter.ToInt32(record.fields[1].Field, 1);
                p.Ornt = record.fields[2].Field[0];
                p.Usag = record.fields[3].Field[0];
                p.Mask = record.fields[4].Field[0];
                ptr.Add(p);
            }
            // The array replaces any earlier PointerArray only when the last record's id matches;
            // LinkIndex and LinkToVector are filled in later by FillPointerValue.
            if (feature.ID == vid)
                feature.PointerArray = ptr.ToArray();
        }
        /// <summary>
        /// Reads one catalogue entry from the first record, with every field decoded as ASCII. RCID
        /// goes through int.Parse, so a non-numeric or empty value throws FormatException, while
        /// empty bounding coordinates are replaced by "0" and read as 0.
        /// </summary>
        private void CATD(RecordCollect recordCollect)
        {

            Record record = recordCollect[0];
            S57Reader.CATD cat = new S57Reader.CATD();
            cat.RCNM = ascii(record.fields[1].Field);
            cat.RCID = int.Parse(ascii(record.fields[2].Field));
            cat.FILE = ascii(record.fields[3].Field);
            cat.LFIL = ascii(record.fields[4].Field);
            cat.VOLM = ascii(record.fields[5].Field);
            cat.IMPL = ascii(record.fields[6].Field);
            cat.CRCS = ascii(record.fields[11].Field);
            cat.COMT = ascii(record.fields[12].Field);

            string slat = ascii(record.fields[7].Field);
            string wlon = ascii(record.fields[8].Field);
            string nlat = ascii(record.fields[9].Field);
            string elon = ascii(record.fields[10].Field);

            if (string.IsNullOrEmpty(slat))
            {
                slat = "0";
            }
            if (string.IsNullOrEmpty(wlon))
            {
                wlon = "0";
            }
            if (string.IsNullOrEmpty(nlat))
            {
                nlat = "0";
            }
            if (string.IsNullOrEmpty(elon))
            {
                elon = "0";
            }

            // The values are written with a '.' decimal point, whatever the current culture.
            cat.SLAT = double.Parse(slat, CultureInfo.InvariantCulture);
            cat.WLON = double.Parse(wlon, CultureInfo.InvariantCulture);
            cat.NLAT = double.Parse(nlat, CultureInfo.InvariantCulture);
            cat.ELON = double.Parse(elon, CultureInfo.InvariantCulture);

            CATDLst.Add(cat);
            // Reassigned on every entry, but always to the same CATDLst instance.
            catalogues = CATDLst;
        }

        /// <summary>
        /// Decodes the whole array as ASCII, so any byte above 127 comes out as '?'.
        /// </summary>
        private String ascii(byte[] a)
        {
            return Encoding.ASCII.GetString(a, 0, a.Length);
        }
        #endregion
        #region 关联关系处理
        /// <summary>
        /// Links pointers and relations after all fields are read. It builds the four name-sorted
        /// tables, resolves edge and face vector pointers against connected vectors, then resolves
        /// each feature's relations by Name and its pointers by type and name. The tables are
        /// cleared at the end, so each call rebuilds them from the current lists.
        /// </summary>
        public void FillPointerValue()
        {

            WriteRelationList(ConnectedVector, ref ConnectedVectorRelation);
            WriteRelationList(IsolatedVector, ref IsolatedVectorRelation);
            WriteRelationList(EdgeVector, ref EdgeVectorRelation);
            WriteRelationList(FaceVector, ref FaceVectorRelation);

            // Edge and face pointers are looked up only among connected vectors. LinkIndex becomes
            // the position in ConnectedVector, which is also the position in vectors, or -1 when
            // there is no match, and in that case LinkToVector is left unchanged.
            foreach (Vector v in EdgeVector)
            {

                if (v.PointerArray != null)
                {
                    foreach (VectorPointer p in v.PointerArray)
                    {

                        p.LinkIndex = FindVectorIndex(p.Name, ref p.LinkToVector);

                    }
                }
            }

            foreach (Vector v in FaceVector)
            {

                if (v.PointerArray != null)
                {
                    foreach (VectorPointer p in v.PointerArray)
                    {

                        p.LinkIndex = FindVectorIndex(p.Name, ref p.LinkToVector);

                    }
                }
            }

            foreach (Feature f in FeatureList)
            {

                if (f.RelationArray != null)
                {
                    foreach (FeatureRelation fr in f.RelationArray)
                    {

                        // FindFeature returns the first feature with an equal Name, or null when
                        // none matches.
                        fr.LinkToFeature = FindFeature(fr.Name);

                    }
                }

                if (f.PointerArray != null)
                {
                    foreach (FeaturePointer fp in f.PointerArray)
                    {

                        fp.LinkIndex = FindFeatureIndex(fp.Type, fp.Name, ref fp.LinkToVector);

                    }
                }

            }

            // WriteRelationList appends instead of replacing, so clearing here keeps a second call
            // from doubling the tables.
            ConnectedVectorRelation.Clear();
            IsolatedVectorRelation.Clear();
            EdgeVectorRelation.Clear();
            FaceVectorRelation.Clear();

        }
        #endregion

        /// <summary>
        /// Searches only the connected table. On a hit it sets v to that vector and returns its
        /// ConnectedVector position; otherwise it returns -1 and leaves v untouched.
        /// </summary>
        private int FindVectorIndex(int Name, ref Vector v)
        {
            int l = FindVectorIndex(ConnectedVectorRelation, Name);
            if (l != -1)
            {
                v = ConnectedVector[ConnectedVectorRelation[l].Index];
                return ConnectedVectorRelation[l].Index;
            }

            return -1;
        }

        /// <summary>
        /// Maps a pointer's type byte to a vector table and returns the target's position in the
        /// combined vectors list by adding the sizes of the lists that come before it. Example:
        /// with 4 connected, 2 isolated and 5 edge vectors, an edge at EdgeVector index 3 gives 3 +
        /// 2 + 4 = 9.
        /// </summary>
        private int FindFeatureIndex(byte Type, int Name, ref Vector v)
        {
            int index;
            // Type 120, any other byte, and a name missing from the chosen table all fall through
            // to the connected search at the end.
            switch (Type)
            {
                case 110:

                    index = FindVectorIndex(IsolatedVectorRelation, Name);
                    if (index != -1)
                    {
                        v = IsolatedVector[IsolatedVectorRelation[index].Index];
                        return IsolatedVectorRelation[index].Index + ConnectedVector.Count;
                    }
                    break;
                case 130:

                    index = FindVectorIndex(EdgeVectorRelation, Name);
                    if (index != -1)
                    {
                        v = EdgeVector[EdgeVectorRelation[index].Index];
                        return EdgeVectorRelation[index].Index + IsolatedVector.Count + ConnectedVector.Count;
                    }
                    break;
                case 140:

                    index = FindVectorIndex(FaceVectorRelation, Name);

                    if (index != -1)
                    {
                        v = FaceVector[FaceVectorRelation[index].Index];
                        return FaceVectorRelation[index].Index
                            + IsolatedVector.Count + EdgeVector.Count + ConnectedVector.Count;
                    }
                    break;
            }

            // Fallback: a connected vector found here is returned at its own position, which is
            // the same in ConnectedVector and in vectors.
            return FindVectorIndex(Name, ref v);
        }

        /// <summary>
        /// Appends one entry per vector, holding the vector and its list position, then sorts all
        /// entries by Name in ascending order; the stored Index keeps the original position after
        /// sorting.
        /// </summary>
        private void WriteRelationList(List<Vector> vectorList, ref List<VectorToIndex> write)
        {
            for (int i = 0; i < vectorList.Count; i++)
            {
                VectorToIndex vf = new VectorToIndex();
                vf.vector = vectorList[i];
                vf.Index = i;
                write.Add(vf);
            }
            write.Sort(new Comparison<VectorToIndex>(ComparisonName));
        }

        /// <summary>
        /// Orders two entries ascending by vector Name.
        /// </summary>
        int ComparisonName(VectorToIndex a, VectorToIndex b)
        {
            return a.vector.Name - b.vector.Name;
        }

        /// <summary>
        /// Searches a name-sorted table downward, starting at index min(Name, Count) - 1, and
        /// starts from the end when Name is negative; a Name of 0 checks nothing and returns -1.
        /// When names are distinct positive integers sorted ascending, the entry named n cannot sit
        /// above index n - 1, so the skipped higher entries cannot hold it.
        /// </summary>
        int FindVectorIndex(List<VectorToIndex> find, int Name)
        {
            int begin = (Name < find.Count) ? Name : find.Count;
            if (begin < 0)
            {
                begin = find.Count;
            }

            // Example: names 3, 5, 9 and Name 5 give begin 3, so index 2 (name 9) is checked, then
            // index 1 (name 5) matches and 1 is returned.
            for (int i = begin - 1; i >= 0; i--)
            {
                if (Name == find[i].vector.Name)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Matches by exact string equality against Name, which FOID sets as hex text.
        /// </summary>
        Feature FindFeature(string name)
        {
            return FeatureList.Find(delegate (Feature f)
            {
                return f.Name == name;
            });
        }

    }

}
