/*
 * Turns parsed records into in-memory objects. FillData gets a field name with its records and
 * sends them to the fill method for that name; names that match none are ignored. DSIDFill and
 * DSSIFill fill the single dsid and dssi objects. VRIDFill and FRID_Fill each start a new current
 * vec or fea and file it in an insert, delete or modify list according to a code byte. The other
 * vector and feature fill methods write into whichever vec or fea was started last, so a VRID or
 * FRID name must arrive before the names that belong to it. Coordinates are scaled by the dspm
 * passed to the constructor.
 */
using Collector;
using CoordLib;
using System;
using System.Collections.Generic;
using System.Text;

namespace S57FileDataBase
{
    public class ChartMapUpdater
    {
        /// <summary>
        /// VRIDFill fills these three lists by the RUIN byte: 1 goes here, 2 goes to DeleteVectors
        /// and 3 goes to ModifyVectors. A vector with any other value goes into no list.
        /// </summary>
        public List<Vector> InsertVectors;
        public List<Vector> DeleteVectors;
        public List<Vector> ModifyVectors;
        /// <summary>
        /// FRID_Fill fills these three lists the same way, using byte 0 of field 7 with the codes
        /// 1, 2 and 3.
        /// </summary>
        public List<Feature> InsertFeatures;
        public List<Feature> DeleteFeatures;
        public List<Feature> ModifyFeatures;
        /// <summary>
        /// These hold the current vector and feature that the child fill methods write into. Until
        /// the first VRID or FRID name arrives they are these initial objects, which are in no
        /// list.
        /// </summary>
        Vector vec = new Vector();
        Feature fea = new Feature();
        public DSID dsid;
        public DSSI dssi;
        public DSPM dspm;
        /// <summary>
        /// Dspm is kept and read for every SG2D and SG3D record. It must be non-null, with COMF and
        /// SOMF set, before those names are passed.
        /// </summary>
        public ChartMapUpdater(DSPM Dspm)
        {
            dsid = new DSID();
            dssi = new DSSI();
            dspm = Dspm;
            InsertVectors = new List<Vector>();
            DeleteVectors = new List<Vector>();
            ModifyVectors = new List<Vector>();
            InsertFeatures = new List<Feature>();
            DeleteFeatures = new List<Feature>();
            ModifyFeatures = new List<Feature>();
        }
        /// <summary>
        /// Compares name with each type's TypeName in order and calls only the first match. The
        /// fill methods index records and fields by fixed position with no bounds checks. Methods
        /// that read a[0] need a non-empty list, while the looping methods accept an empty one.
        /// </summary>
        public void FillData(string name, List<Record> recordCollect)
        {
            if (name == DSID.TypeName)
            {
                DSIDFill(recordCollect);
            }
            else if (name == DSSI.TypeName)
            {
                DSSIFill(recordCollect);
            }
            else if (name == VRID.TypeName)
            {
                VRIDFill(recordCollect);
            }
            else if (name == ATTV.TypeName)
            {
                ATTVFill(recordCollect);
            }
            else if (name == VRPC.TypeName)
            {
                VRPCFill(recordCollect);
            }
            else if (name == VRPT.TypeName)
            {
                VRPTFill(recordCollect);
            }
            else if (name == SGCC.TypeName)
            {
                SGCCFill(recordCollect);
            }
            else if (name == SG2D.TypeName)
            {
                SG2DFill(recordCollect);
            }
            else if (name == SG3D.TypeName)
            {
                SG3DFill(recordCollect);
            }
            else if (name == FRID.TypeName)
            {
                FRID_Fill(recordCollect);
            }
            else if (name == FOID.TypeName)
            {
                FOID_Fill(recordCollect);
            }
            else if (name == ATTF.TypeName)
            {
                ATTF_Fill(recordCollect);
            }
            else if (name == NATF.TypeName)
            {
                NATF_Fill(recordCollect);
            }
            else if (name == FFPC.TypeName)
            {
                FFPCFill(recordCollect);
            }
            else if (name == FFPT.TypeName)
            {
                FFPT_Fill(recordCollect);
            }
            else if (name == FSPC.TypeName)
            {
                FSPCFill(recordCollect);
            }
            else if (name == FSPT.TypeName)
            {
                FSPT_Fill(recordCollect);
            }
        }

        /// <summary>
        /// Reads only the first record. Fields 1 to 16 map to the members by position, so the
        /// record needs at least 17 fields. One-byte members take the first byte, numbers come from
        /// BitConverter in host byte order, and text members decode the whole byte array as ASCII.
        /// </summary>
        private void DSIDFill(List<Record> a)
        {
            Record r = a[0];
            dsid.RCNM = r.fields[1].Field[0];
            dsid.RCID = BitConverter.ToInt32(r.fields[2].Field,0);
            dsid.EXPP = r.fields[3].Field[0];
            dsid.INTU = r.fields[4].Field[0];
            byte[] Bytes = r.fields[5].Field;
            dsid.DSNM = Encoding.ASCII.GetString(Bytes, 0, Bytes.Length);
            Bytes = r.fields[6].Field;
            dsid.EDTN = Encoding.ASCII.GetString(Bytes, 0, Bytes.Length); 
            Bytes= r.fields[7].Field;
            dsid.UPDN = Encoding.ASCII.GetString(Bytes, 0, Bytes.Length);
            Bytes = r.fields[8].Field;
            dsid.UADT = Encoding.ASCII.GetString(Bytes, 0, Bytes.Length); 
            Bytes = r.fields[9].Field;
            dsid.ISDT = Encoding.ASCII.GetString(Bytes, 0, Bytes.Length); 
            Bytes = r.fields[10].Field;
            dsid.STED = Encoding.ASCII.GetString(Bytes, 0, Bytes.Length); 
            dsid.PRSP = r.fields[11].Field[0];
            Bytes= r.fields[12].Field;
            dsid.PSDN = Encoding.ASCII.GetString(Bytes, 0, Bytes.Length); 
            Bytes= r.fields[13].Field;
            dsid.PRED = Encoding.ASCII.GetString(Bytes, 0, Bytes.Length);
            dsid.PROF = r.fields[14].Field[0];
            dsid.AGEN = BitConverter.ToInt16(r.fields[15].Field, 0);
            Bytes = r.fields[16].Field;
            dsid.COMT = Encoding.ASCII.GetString(Bytes, 0, Bytes.Length);
        }
        /// <summary>
        /// Uses the same positional scheme as DSIDFill. Fields 1 to 3 give single bytes, and fields
        /// 4 to 11 each give a 32-bit count, so each of those fields needs at least 4 bytes.
        /// </summary>
        private void DSSIFill(List<Record> a)
        {
            Record r = a[0];
            dssi.DSTR = r.fields[1].Field[0];
            dssi.AALL = r.fields[2].Field[0];
            dssi.NALL = r.fields[3].Field[0];
            dssi.NOMR = BitConverter.ToInt32(r.fields[4].Field, 0); 
            dssi.NOCR = BitConverter.ToInt32(r.fields[5].Field, 0); 
            dssi.NOGR = BitConverter.ToInt32(r.fields[6].Field, 0); 
            dssi.NOLR = BitConverter.ToInt32(r.fields[7].Field, 0); 
            dssi.NOIN = BitConverter.ToInt32(r.fields[8].Field, 0); 
            dssi.NOCN = BitConverter.ToInt32(r.fields[9].Field, 0);
            dssi.NOED = BitConverter.ToInt32(r.fields[10].Field, 0);
            dssi.NOFA = BitConverter.ToInt32(r.fields[11].Field, 0);
        }
        private void VRIDFill(List<Record> a)
        {
            Record r = a[0];
            // The current vector is replaced even when RUIN later matches no list. Any child names
            // that follow then attach to a vector that is held in no list.
            vec = new Vector();
            // Field 0 is read as a 16-bit value and widened to int. The child fill methods compare
            // their own field 0 against this ID.
            vec.ID = BitConverter.ToInt16(r.fields[0].Field, 0);
            vec.Name = vec.RCID = BitConverter.ToInt32(r.fields[2].Field, 0);
            byte recordType = vec.RCNM = r.fields[1].Field[0];
            vec.RVER = BitConverter.ToInt16(r.fields[3].Field, 0);
            vec.RUIN = r.fields[4].Field[0];
            // Record types 110, 120, 130 and 140 select the vector type. Any other value leaves
            // Type as the Vector constructor set it.
            switch (recordType)
            {
                case 110:
                    vec.Type = VectorType.Isolated;
                    break;
                case 120:
                    vec.Type = VectorType.Connected;
                    break;
                case 130:
                    vec.Type = VectorType.Edge;
                    break;
                case 140:
                    vec.Type = VectorType.Face;
                    break;
            }
            if(vec.RUIN==1)
            {
                InsertVectors.Add(vec);
            }
            else if(vec.RUIN == 2)
            {
                DeleteVectors.Add(vec);
            }
            else if(vec.RUIN == 3)
            {
                ModifyVectors.Add(vec);
            }
        }
        /// <summary>
        /// Builds one attribute per record and replaces vec.Atrr as a whole. A second ATTV name for
        /// the same vector therefore discards the first, unlike ATTF and NATF, which append.
        /// </summary>
        private void ATTVFill(List<Record> a)
        {
            List<VectorAttribute> attrs = new List<VectorAttribute>();
            int ID = 0;
            foreach (Record r in a)
            {
                VectorAttribute attr = new VectorAttribute();
                ID = BitConverter.ToInt16(r.fields[0].Field, 0);
                attr.AtrributeCode = BitConverter.ToUInt16(r.fields[1].Field, 0);
                byte[] Bytes = r.fields[2].Field;
                // Only a value of exactly one byte equal to 127 is stored as an empty string. A
                // longer value that contains 127 is decoded unchanged.
                if (((r.fields[2].Field.Length == 1) && (r.fields[2].Field[0] == 127)))
                {
                    attr.AtrributeValue = "";
                }
                else
                {
                    attr.AtrributeValue = Encoding.ASCII.GetString(Bytes, 0, Bytes.Length);
                }
                attrs.Add(attr);
            }
            // Only the ID of the last record is compared. For example, records with IDs 5, 5 and 7
            // while vec.ID is 7 still assign all three attributes. With an empty list ID stays 0,
            // so an empty array is stored only when vec.ID is 0.
            if (ID==vec.ID)
            {
                vec.Atrr = attrs.ToArray();
            }
        }
        private void VRPCFill(List<Record> a)
        {
            Record r = a[0];
            // Reads only the first record and never reads its field 0, so these values go to the
            // current vector whatever its ID.
            vec.VRPC.Type = r.fields[1].Field[0];
            vec.VRPC.Index = BitConverter.ToInt16(r.fields[2].Field, 0);
            vec.VRPC.Number = BitConverter.ToInt16(r.fields[3].Field, 0);
        }
        private void VRPTFill(List<Record> a)
        {
            List<VectorPointer> VRPTs = new List<VectorPointer>();
            int ID = 0;
            foreach (Record r in a)
            {
                VectorPointer VRPT = new VectorPointer();
                ID = BitConverter.ToInt16(r.fields[0].Field, 0);
                // The name is read from offset 1 of field 1, so that field must hold at least 5
                // bytes. Byte 0 is skipped here, while FSPT keeps it as Type.
                VRPT.Name = BitConverter.ToInt32(r.fields[1].Field, 1);
                VRPT.Ornt = r.fields[2].Field[0];
                VRPT.Usag = r.fields[3].Field[0];
                VRPT.Topi = r.fields[4].Field[0];
                VRPT.Mask = r.fields[5].Field[0];
                VRPTs.Add(VRPT);
            }
            // As in ATTVFill, the last record's ID decides whether the collected pointers replace
            // vec.PointerArray.
            if(vec.ID==ID)
            {
                vec.PointerArray = VRPTs.ToArray();
            }
        }
        private void FFPCFill(List<Record> a)
        {
            Record r = a[0];
            // Works like VRPCFill but writes into the current feature, again without comparing any
            // ID.
            fea.FFPC.Type = r.fields[1].Field[0];
            fea.FFPC.Index = BitConverter.ToInt16(r.fields[2].Field, 0);
            fea.FFPC.Number = BitConverter.ToInt16(r.fields[3].Field, 0);
        }
        private void SGCCFill(List<Record> a)
        {
            Record r = a[0];
            // Uses the same three-field layout as VRPCFill and writes into the current vector's
            // SGCC.
            vec.SGCC.Type = r.fields[1].Field[0];
            vec.SGCC.Index = BitConverter.ToInt16(r.fields[2].Field, 0);
            vec.SGCC.Number = BitConverter.ToInt16(r.fields[3].Field, 0);
        }
        private void SG2DFill(List<Record> a)
        {
            List<Vector2DPoint> P2s = new List<Vector2DPoint>();
            int ID = 0;
            foreach (Record r in a)
            {
                Vector2DPoint POINT2D = new Vector2DPoint();
                ID = BitConverter.ToInt16(r.fields[0].Field, 0);
                // Raw 32-bit integers are divided by COMF to give the coordinate. For example, a
                // raw 512345678 with COMF 10000000 gives 51.2345678. The cast to double before the
                // division keeps the fraction that integer division would drop.
                POINT2D.B = (double)BitConverter.ToInt32(r.fields[1].Field, 0) / dspm.COMF;
                POINT2D.L = (double)BitConverter.ToInt32(r.fields[2].Field, 0) / dspm.COMF;
                P2s.Add(POINT2D);
            }
            if (vec.ID == ID)
            {
                vec.SG2DData = P2s.ToArray();
            }
        }
        private void SG3DFill(List<Record> a)
        {
            List<Vector3DPoint> P3s = new List<Vector3DPoint>();
            int ID = 0;
            foreach (Record r in a)
            {
                Vector3DPoint POINT3D = new Vector3DPoint();
                ID = BitConverter.ToInt16(r.fields[0].Field, 0);
                POINT3D.B = (double)BitConverter.ToInt32(r.fields[1].Field, 0) / dspm.COMF;
                POINT3D.L = (double)BitConverter.ToInt32(r.fields[2].Field, 0) / dspm.COMF;
                // Height is scaled by SOMF instead of COMF. For example, a raw 125 with SOMF 10
                // gives 12.5.
                POINT3D.H= (float)BitConverter.ToInt32(r.fields[3].Field, 0) / dspm.SOMF;
                P3s.Add(POINT3D);
            }
            if (vec.ID == ID)
            {
                vec.SG3DData = P3s.ToArray();
            }
        }

        private void FRID_Fill(List<Record> a)
        {
            // Starts a new current feature. FOID, ATTF, NATF, FFPC, FFPT, FSPC and FSPT then write
            // into this object.
            fea = new Feature();
            Record r = a[0];
            // The raw record is kept alongside the decoded members.
            fea.FRIDRecord = r;
            fea.ID = BitConverter.ToInt16(r.fields[0].Field, 0);
            fea.RCID = BitConverter.ToInt32(r.fields[2].Field, 0);
            byte prim = r.fields[3].Field[0];
            // PRIM values 1, 2 and 3 are mapped here. Every other value, including 255, becomes
            // Aggregation.
            switch (prim)
            {
                case 1:
                    fea.Type = FeatureType.Point;
                    break;
                case 2:
                    fea.Type = FeatureType.Line;
                    break;
                case 3:
                    fea.Type = FeatureType.Area;
                    break;
                default:
                    fea.Type = FeatureType.Aggregation;
                    break;
            }
            fea.group = r.fields[4].Field[0];
            fea.code = BitConverter.ToUInt16(r.fields[5].Field, 0);
            // The filing code is read from byte 0 of field 7. A value other than 1, 2 or 3 leaves
            // the feature in no list, but it stays current.
            if (r.fields[7].Field[0]== 1)
            {
                this.InsertFeatures.Add(fea);
            }
            else if(r.fields[7].Field[0] == 2)
            {
                this.DeleteFeatures.Add(fea);
            }
            else if(r.fields[7].Field[0] == 3)
            {
                this.ModifyFeatures.Add(fea);
            }
        }
        private void FOID_Fill(List<Record> a)
        {
            Record r = a[0];
            int id = BitConverter.ToInt16(r.fields[0].Field, 0);
            // Each field becomes its hex dump with dashes, and the three dumps are joined with
            // dashes too. For example, bytes 22 00, 1A 2B 3C 4D and 01 00 give
            // "22-00-1A-2B-3C-4D-01-00", so the boundaries between fields can't be seen in the
            // result.
            string ID1 = BitConverter.ToString(r.fields[1].Field);
            string ID2 = BitConverter.ToString(r.fields[2].Field);
            string ID3 = BitConverter.ToString(r.fields[3].Field);
            string name = ID1 + "-" + ID2 + "-" + ID3;
            // The name is assigned only when field 0 of the first record matches the current
            // feature's ID; otherwise the record has no effect.
            if (fea.ID == id)
            {
                fea.Name = name;
            }
        }
        private void ATTF_Fill(List<Record> a)
        {
            List<FeatureAttribute> attrs = new List<FeatureAttribute>();
            int ID = 0;
            foreach (Record r in a)
            {
                FeatureAttribute attr = new FeatureAttribute();
                // ID is overwritten on each pass, so only the last record's ID reaches the match
                // below.
                ID = BitConverter.ToInt16(r.fields[0].Field, 0);
                attr.Code = (short)BitConverter.ToUInt16(r.fields[1].Field, 0);
                byte[] Bytes = r.fields[2].Field;
                if(((r.fields[2].Field.Length == 1) && (r.fields[2].Field[0] == 127)))
                {
                    attr.Value = "";
                }
                else
                {
                    attr.Value = Encoding.ASCII.GetString(Bytes, 0, Bytes.Length);
                }
                attrs.Add(attr);
            }
            // New attributes are appended to any already on the feature, so ATTF and NATF names
            // for one feature accumulate in arrival order. For example, 3 ATTF attributes followed
            // by 2 NATF attributes give an array of 5.
            if (fea.ID==ID)
            {
                if(fea.Attr==null)
                {
                    fea.Attr = attrs.ToArray();
                }
                else
                {
                    List<FeatureAttribute> list = new List<FeatureAttribute>();
                    list.AddRange(fea.Attr);
                    list.AddRange(attrs.ToArray());
                    fea.Attr = list.ToArray();
                }
            }
        }
        private void NATF_Fill(List<Record> a)
        {
            List<FeatureAttribute> attrs = new List<FeatureAttribute>();
            int ID = 0;
            foreach (Record r in a)
            {
                FeatureAttribute attr = new FeatureAttribute();
                ID = BitConverter.ToInt16(r.fields[0].Field, 0);
                attr.Code = (short)BitConverter.ToUInt16(r.fields[1].Field, 0);
                byte[] Bytes = r.fields[2].Field;
                if (((r.fields[2].Field.Length == 1) && (r.fields[2].Field[0] == 127)))
                {
                    attr.Value = "";
                }
                else
                {
                    // UTF-16 text needs whole byte pairs, so an odd-length value is dropped. ID is
                    // already set before the continue, so a dropped last record still decides the
                    // ID match below.
                    if(Bytes.Length%2!=0)
                    {
                        continue;
                    }
                    // Encoding.Unicode decodes the bytes as UTF-16 little-endian, so each pair of
                    // bytes gives one character.
                    attr.Value = Encoding.Unicode.GetString(Bytes, 0, Bytes.Length);
                }
                attrs.Add(attr);
            }
            // Merges in the same way as ATTF_Fill, so the two kinds of attributes share one array
            // on the feature.
            if (fea.ID == ID)
            {
                if (fea.Attr == null)
                {
                    fea.Attr = attrs.ToArray();
                }
                else
                {
                    List<FeatureAttribute> list = new List<FeatureAttribute>();
                    list.AddRange(fea.Attr);
                    list.AddRange(attrs.ToArray());
                    fea.Attr = list.ToArray();
                }
            }
        }
        private void FSPCFill(List<Record> a)
        {
            Record r = a[0];
            // Reads the first record into the current feature's FSPC by the same layout as
            // FFPCFill.
            fea.FSPC.Type = r.fields[1].Field[0];
            fea.FSPC.Index = BitConverter.ToInt16(r.fields[2].Field, 0);
            fea.FSPC.Number = BitConverter.ToInt16(r.fields[3].Field, 0);
        }
        /// <summary>
        /// Name and Comment keep their hex form, for example "4E-01". Relation types 1 to 3 are
        /// mapped, and every other value becomes None.
        /// </summary>
        private void FFPT_Fill(List<Record> a)
        {
            List<FeatureRelation> rels = new List<FeatureRelation>();
            int id = 0;
            foreach (Record r in a)
            {
                FeatureRelation rel = new FeatureRelation();
                id = BitConverter.ToInt16(r.fields[0].Field, 0);
                rel.Name = BitConverter.ToString(r.fields[1].Field);
                byte rind= r.fields[2].Field[0];
                rel.Comment =BitConverter.ToString(r.fields[3].Field);
                switch (rind)
                {
                    case 1:
                        rel.relation = Relation.Forward;
                        break;
                    case 2:
                        rel.relation =Relation.Master;
                        break;
                    case 3:
                        rel.relation = Relation.Reverse;
                        break;
                    default:
                        rel.relation = Relation.None;
                        break;
                }
                rels.Add(rel);
            }
            // When the last record's ID matches, the whole relation array is replaced rather than
            // extended.
            if(fea.ID==id)
            {
                fea.RelationArray = rels.ToArray();
            }
        }
        
        private void FSPT_Fill(List<Record> a)
        {
            List<FeaturePointer> FSPTs = new List<FeaturePointer>();
            int ID = 0;
            foreach (Record r in a)
            {
                FeaturePointer FSPT = new FeaturePointer();
                ID = BitConverter.ToInt16(r.fields[0].Field, 0);
                // Type and Name come from the same field: byte 0 is Type and bytes 1 to 4 are
                // Name, so the field needs at least 5 bytes.
                FSPT.Type = r.fields[1].Field[0];
                FSPT.Name = BitConverter.ToInt32(r.fields[1].Field, 1);
                FSPT.Ornt = r.fields[2].Field[0];
                FSPT.Usag = r.fields[3].Field[0];
                // Mask is read from field 4, whereas VRPTFill reads Topi there and Mask from field
                // 5.
                FSPT.Mask = r.fields[4].Field[0];
                FSPTs.Add(FSPT);
            }
            if (fea.ID == ID)
            {
                fea.PointerArray = FSPTs.ToArray();
            }
        }
    }
}
