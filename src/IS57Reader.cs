/*
 * Parses a chart file made of records that each start with a five-digit ASCII length into a
 * ChartFileMap that the reader keeps for its whole life, and applies update files to that map.
 * Load and Update both begin the same way. They read the descriptive record, turn each field
 * description in it into a Table in a fresh DataBase, then walk the data records and decode each
 * directory entry into a field whose bytes the matching Table turns into Record objects. Load
 * hands those records straight to the map. Update collects them in a ChartMapUpdater and then
 * merges its insert, delete and modify lists into the map, accepting only the next update number
 * of the same dataset and edition. Callers load the base file, apply updates in number order, and
 * then call GetFileData, which resolves pointers and sets each feature's display modes and
 * priority from a LookupTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Collector;
using Library;
using System.Windows;

namespace S57FileDataBase
{
    /// <summary>
    /// Holds one ChartFileMap across calls: Load fills it, Update merges into it, and the getters
    /// read it, so one reader instance stands for one chart and its updates.
    /// </summary>
    public class IS57Reader
    {
        /// <summary>
        /// Created once in the constructor and not reassigned anywhere in this class, so repeated
        /// Load calls feed the same map rather than starting afresh.
        /// </summary>
        private ChartFileMap _ChartFileMap;

        public IS57Reader()
        {
            _ChartFileMap = new ChartFileMap();
        }

        /// <summary>
        /// Reads the whole file into memory with a single Read call and parses the bytes with
        /// Load(byte[]). Exceptions from opening or reading the file are not caught here and reach
        /// the caller; only failures during parsing become a false result.
        /// </summary>
        public bool Load(string filepath)
        {
            FileStream fs = null;
            byte[] stream = null;

            fs = new FileStream(filepath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            stream = new byte[fs.Length];
            fs.Read(stream, 0, (int)fs.Length);
            fs.Close();

            return Load(stream);
        }

        /// <summary>
        /// Same file handling as Load(string), but the bytes go to Update(byte[]). The update is
        /// checked against the dataset identity already in the map, so the base file is loaded
        /// first.
        /// </summary>
        public bool Update(string filepath)
        {
            FileStream fs = null;
            byte[] stream = null;

            fs = new FileStream(filepath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            stream = new byte[fs.Length];
            fs.Read(stream, 0, (int)fs.Length);
            fs.Close();

            return Update(stream);
        }

        /// <summary>
        /// Returns true once every record has been parsed and passed to the map. Returns false at
        /// the first field a Table rejects or on any exception. Both exits close the reader and the
        /// stream, but records already given to FillDataValue before a failure stay in the map.
        /// </summary>
        public bool Load(byte[] stream)
        {
            MemoryStream lStream = null;
            BinaryReader br = null;
            Table Tab = null;
            int offset = 0;
            byte[] temp = null;

            lStream = new MemoryStream(stream);
            br = new BinaryReader(lStream);

            try
            {

                //DDR区段管理信息
                byte[] DDRLong = br.ReadBytes(5);
                // The record starts with its total length as five ASCII digits; for example, the
                // bytes 00241 give DDRSize 241. Text that is not a number makes Convert throw,
                // which lands in the catch and returns false.
                int DDRSize = Convert.ToInt32(System.Text.Encoding.ASCII.GetString(DDRLong, 0, DDRLong.Length));

                byte[] DDRData = new byte[DDRSize];

                // The buffer is sized to the whole record and filled from index 5, so offsets
                // inside DDRData equal offsets in the record. Indices 0 to 4 stay zero because the
                // length digits were already consumed.
                br.Read(DDRData, 5, DDRSize - 5);

                // Each returned item carries a field name and that field's raw bytes, with the
                // first two directory entries already dropped by GetDDR_Filed.
                List<DDR_Filed> DDRList = GetDDR_Filed(DDRData);

                // A new DataBase is built on each call, so the tables describing one file are not
                // reused for the next one.
                DataBase dataBase = new DataBase();

                foreach (DDR_Filed field in DDRList)
                {
                    Tab = new Table();

                    // Keeps the bytes after the first byte of value 31 and drops the final byte.
                    // For a 20-byte field with 31 at index 9, temp has 20 - 9 - 2 = 9 bytes,
                    // copied from indices 10 to 18. When no 31 is present, IndexOf gives -1 and
                    // temp is every byte except the last.
                    offset = Array.IndexOf(field.Data, (byte)31);
                    temp = new byte[field.Data.Length - offset - 2];
                    Array.Copy(field.Data, offset + 1, temp, 0, temp.Length);

                    // A field description that CreateTable does not accept gets no table, so data
                    // fields with that name are skipped later rather than failing the load.
                    if (Tab.CreateTable(field.Name, temp))
                    {
                        dataBase.AddTable(Tab);
                    }
                }

                //S57真实数据
                while (lStream.Position < lStream.Length)
                {
                    // Each data record is read like the descriptive one: five ASCII length digits,
                    // then the rest of the record into a buffer indexed by record offset.
                    byte[] DRLong = br.ReadBytes(5);
                    int DRSize = Convert.ToInt32(System.Text.Encoding.ASCII.GetString(DRLong, 0, DRLong.Length));
                    byte[] DRData = new byte[DRSize];
                    br.Read(DRData, 5, DRSize - 5);

                    // FFSC and FFMBC are single digits giving the widths of the size part and the
                    // position part of each directory entry, as the decoding below uses them.
                    // BaseAddress, five digits at offset 12, is where the field area begins.
                    int FFSC = Convert.ToInt32(System.Text.Encoding.ASCII.GetString(DRData, 20, 1));
                    int FFMBC = Convert.ToInt32(System.Text.Encoding.ASCII.GetString(DRData, 21, 1));
                    int BaseAddress = Convert.ToInt32(System.Text.Encoding.ASCII.GetString(DRData, 12, 5));

                    // Each directory entry is 4 + FFSC + FFMBC bytes: a four-character name, a
                    // size and a position. With BaseAddress 100, FFSC 3 and FFMBC 4,
                    // DirectoryLength is 75 and entries are 11 bytes long, so 75 / 11 = 6 and the
                    // loop below visits i = 1 to 5.
                    int DirectoryLength = BaseAddress - 25;

                    int DirectoryStart = 24;

                    int DatastartPosition = BaseAddress;

                    // Entry i starts at 24 + i * (4 + FFSC + FFMBC). Entry 0 is not looked up as a
                    // table; its data, at the start of the field area, supplies the ID instead.
                    for (int i = 1; i < DirectoryLength / (4 + FFSC + FFMBC); i++)
                    {

                        DR_Filed TempField;

                        // The first two bytes of the field area are read in machine byte order, so
                        // every field of this record gets the same ID.
                        TempField.ID = BitConverter.ToInt16(DRData, DatastartPosition);

                        TempField.Name = System.Text.Encoding.ASCII.GetString(DRData, DirectoryStart + (4 + FFSC + FFMBC) * i, 4);
                        // Size and Pos are ASCII numbers of FFSC and FFMBC digits. Pos is relative
                        // to the field area, so the field's bytes start at BaseAddress + Pos.
                        int Size = Convert.ToInt32(System.Text.Encoding.ASCII.GetString(DRData, DirectoryStart + (4 + FFSC + FFMBC) * i + 4, FFSC));
                        int Pos = Convert.ToInt32(System.Text.Encoding.ASCII.GetString(DRData, DirectoryStart + (4 + FFSC + FFMBC) * i + 4 + FFSC, FFMBC));

                        TempField.Context = new byte[Size];

                        // A Pos or Size that reaches past the end of the record makes Array.Copy
                        // throw, and the load returns false.
                        Array.Copy(DRData, DatastartPosition + Pos, TempField.Context, 0, Size);

                        // The short ID is turned back into two bytes in machine byte order, the
                        // form AddRecord receives.
                        byte[] ID = BitConverter.GetBytes((short)TempField.ID);

                        // A null table means the field is skipped below without affecting the
                        // result.
                        Table temp_Tab = dataBase.GetTable(TempField.Name);

                        byte[] data;

                        // Fields named LanguageString.DSID keep all their bytes, and every other
                        // field loses its last byte. A non-DSID field of size 0 would need a
                        // length of -1, which throws and gives false.
                        if (TempField.Name == System.Windows.LanguageString.DSID)
                        {
                            data = new byte[TempField.Context.Length];
                        }
                        else
                        {
                            data = new byte[TempField.Context.Length - 1];
                        }

                        Array.Copy(TempField.Context, 0, data, 0, data.Length);

                        if (temp_Tab != null)
                        {
                            List<Record> list = new List<Record>();
                            // AddRecord fills list with the decoded records. On success they go to
                            // the map under the field name; a rejected field ends the load at
                            // once.
                            if (temp_Tab.AddRecord(ID, data, TempField.Name, ref list))
                            {
                                _ChartFileMap.FillDataValue(TempField.Name, list);
                            }
                            else
                            {
                                br.Close();
                                lStream.Close();
                                return false;
                            }
                            // The list is cleared right after FillDataValue has used it, so
                            // anything the map keeps from it must be copied rather than held as
                            // this list.
                            list.Clear();
                        }
                    }
                }

                lStream.Flush();
                br.Close();
                lStream.Close();
                return true;
            }
            catch
            {
                // Any exception during parsing, such as bad digit text or an offset outside a
                // buffer, closes both objects and reports false. The exception itself is
                // discarded.
                br.Close();
                lStream.Close();
                return false;
            }
        }

        /// <summary>
        /// Walks the records exactly as Load(byte[]) does, but the decoded records go to a
        /// ChartMapUpdater instead of FillDataValue. The map's lists and dsid are changed by
        /// UpdateFeatures, which runs only after the whole update file has parsed.
        /// </summary>
        public bool Update(byte[] stream)
        {
            MemoryStream lStream = null;
            BinaryReader br = null;
            Table Tab = null;

            int offset = 0;
            byte[] temp = null;

            // The map is created in the constructor, so this check passes for any reader built
            // through it.
            if (_ChartFileMap == null)
            {
                return false;
            }
            else
            {
                lStream = new MemoryStream(stream);
                br = new BinaryReader(lStream);
            }

            try
            {

                //DDR区段管理信息
                byte[] DDRLong = br.ReadBytes(5);
                int DDRSize = Convert.ToInt32(System.Text.Encoding.ASCII.GetString(DDRLong, 0, DDRLong.Length));

                byte[] DDRData = new byte[DDRSize];

                br.Read(DDRData, 5, DDRSize - 5);

                List<DDR_Filed> DDRList = GetDDR_Filed(DDRData);

                DataBase dataBase = new DataBase();
                // The updater is built from the base map's dspm before any update record is read,
                // so the loaded base's parameters are available to it while it is filled.
                ChartMapUpdater MapUpdater = new ChartMapUpdater(_ChartFileMap.dspm);

                foreach (DDR_Filed field in DDRList)
                {
                    Tab = new Table();

                    offset = Array.IndexOf(field.Data, (byte)31);
                    temp = new byte[field.Data.Length - offset - 2];
                    Array.Copy(field.Data, offset + 1, temp, 0, temp.Length);

                    if (Tab.CreateTable(field.Name, temp))
                    {
                        dataBase.AddTable(Tab);
                    }
                }

                //S57真实数据
                while (lStream.Position < lStream.Length)
                {
                    byte[] DRLong = br.ReadBytes(5);
                    int DRSize = Convert.ToInt32(System.Text.Encoding.ASCII.GetString(DRLong, 0, DRLong.Length));
                    byte[] DRData = new byte[DRSize];
                    br.Read(DRData, 5, DRSize - 5);

                    int FFSC = Convert.ToInt32(System.Text.Encoding.ASCII.GetString(DRData, 20, 1));
                    int FFMBC = Convert.ToInt32(System.Text.Encoding.ASCII.GetString(DRData, 21, 1));
                    int BaseAddress = Convert.ToInt32(System.Text.Encoding.ASCII.GetString(DRData, 12, 5));

                    int DirectoryLength = BaseAddress - 25;

                    int DirectoryStart = 24;

                    int DatastartPosition = BaseAddress;

                    for (int i = 1; i < DirectoryLength / (4 + FFSC + FFMBC); i++)
                    {

                        DR_Filed TempField;

                        TempField.ID = BitConverter.ToInt16(DRData, DatastartPosition);

                        TempField.Name = System.Text.Encoding.ASCII.GetString(DRData, DirectoryStart + (4 + FFSC + FFMBC) * i, 4);
                        int Size = Convert.ToInt32(System.Text.Encoding.ASCII.GetString(DRData, DirectoryStart + (4 + FFSC + FFMBC) * i + 4, FFSC));
                        int Pos = Convert.ToInt32(System.Text.Encoding.ASCII.GetString(DRData, DirectoryStart + (4 + FFSC + FFMBC) * i + 4 + FFSC, FFMBC));

                        TempField.Context = new byte[Size];

                        Array.Copy(DRData, DatastartPosition + Pos, TempField.Context, 0, Size);

                        byte[] ID = BitConverter.GetBytes((short)TempField.ID);

                        Table temp_Tab = dataBase.GetTable(TempField.Name);

                        byte[] data;

                        if (TempField.Name == System.Windows.LanguageString.DSID)
                        {
                            data = new byte[TempField.Context.Length];
                        }
                        else
                        {
                            data = new byte[TempField.Context.Length - 1];
                        }

                        Array.Copy(TempField.Context, 0, data, 0, data.Length);

                        if (temp_Tab != null)
                        {
                            List<Record> list = new List<Record>();
                            if (temp_Tab.AddRecord(ID, data, TempField.Name, ref list))
                            {
                                MapUpdater.FillData(TempField.Name, list);
                            }
                            else
                            {
                                br.Close();
                                lStream.Close();
                                return false;
                            }

                            list.Clear();
                        }
                    }
                }

                lStream.Flush();
                br.Close();
                lStream.Close();

                // The merge result becomes the return value, so false here can mean a dataset or
                // update-number mismatch rather than a parse error.
                return UpdateFeatures(MapUpdater);
            }
            catch
            {
                // Exceptions thrown inside UpdateFeatures also land here, after whatever changes
                // it has already made to the map.
                br.Close();
                lStream.Close();
                return false;
            }
        }

        /// <summary>
        /// Copies dataset identity and parameters from the map into Info. Info is set to its
        /// default first, so the out value is defined even when a missing or non-numeric value
        /// throws and false is returned. In that case, fields set before the failure keep their
        /// values.
        /// </summary>
        public bool GetFileInfo(out S57FileInfo Info)
        {
            Info = default(S57FileInfo);
            try
            {
                Info.AgencyCode = _ChartFileMap.dsid.AGEN.ToString();
                Info.edition_number = Convert.ToInt32(_ChartFileMap.dsid.EDTN);

                Info.file_name = _ChartFileMap.dsid.DSNM;
                Info.issue_date = _ChartFileMap.dsid.ISDT;
                Info.update_date = _ChartFileMap.dsid.UADT;
                Info.update_number = Convert.ToInt32(_ChartFileMap.dsid.UPDN);

                // An HDAT of 2 selects LanguageString.GEODETIC_DATUM_WGS84 and any other value
                // selects the approximate resource string. An SDAT of 101 likewise picks between
                // the two contour-datum texts.
                Info.HorizontalDatum = _ChartFileMap.dspm.HDAT == 2 ? LanguageString.GEODETIC_DATUM_WGS84 : S57Reader.Properties.Resources.GEODETIC_DATUM_WGS84_APPROX;
                Info.VerticalDatum = _ChartFileMap.dspm.SDAT == 101 ? S57Reader.Properties.Resources.NATURAL_CONTOUR_DATUM_MSL : S57Reader.Properties.Resources.NATURAL_CONTOUR_DATUM;
                Info.CompilationScale = (int)_ChartFileMap.dspm.CSCL;
                Info.FeatureNumber = _ChartFileMap.dssi.NOGR;

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Resolves pointer values and then assigns lookup-table display data, on every call. It
        /// returns the very map instance the reader keeps, so changes the caller makes to it show
        /// up in later calls and updates.
        /// </summary>
        public ChartFileMap GetFileData(LookupTable lookupTable)
        {
            if (_ChartFileMap == null) return null;
            _ChartFileMap.FillPointerValue();
            InitialDisplayMode(lookupTable);

            return _ChartFileMap;
        }

        /// <summary>
        /// ToArray gives a new array, so adding or removing entries in it does not alter the map's
        /// catalogue list.
        /// </summary>
        public S57Reader.CATD[] GetCatalogueInfo()
        {
            if (_ChartFileMap == null) return null;
            return _ChartFileMap.catalogues.ToArray();
        }

        /// <summary>
        /// Accepts an update only when the first eight characters of DSNM match, the editions
        /// match, and the update number is exactly one higher. For a base at UPDN 3, only an update
        /// with UPDN 4 is applied; 5 or another 3 returns false without touching the map. A name
        /// shorter than eight characters or a non-numeric UPDN throws inside the try and also gives
        /// false.
        /// </summary>
        private bool UpdateFeatures(ChartMapUpdater updater)
        {
            try
            {
                if (_ChartFileMap.dsid.DSNM.Substring(0, 8) != updater.dsid.DSNM.Substring(0, 8))
                {
                    return false;
                }

                if (_ChartFileMap.dsid.EDTN != updater.dsid.EDTN)
                {
                    return false;
                }

                int updateNumber = int.Parse(_ChartFileMap.dsid.UPDN);
                if (updateNumber + 1 != int.Parse(updater.dsid.UPDN))
                {
                    return false;
                }

                // UPDN is copied inside the try, after all three checks, so the map's update
                // number advances only for an accepted update.
                _ChartFileMap.dsid.UPDN = updater.dsid.UPDN;
            }
            catch
            {
                return false;
            }

            // From here on the map is changed in place with no further checks. Vectors are
            // inserted, deleted and modified, then features are inserted, deleted and modified, in
            // that order.
            _ChartFileMap.dsid.ISDT = updater.dsid.ISDT;

            // Each inserted vector goes to the list matching its Type; any type other than
            // Connected, Isolated or Edge goes to FaceVector.
            foreach (Vector insertVector in updater.InsertVectors)
            {
                if (insertVector.Type == VectorType.Connected)
                {
                    _ChartFileMap.ConnectedVector.Add(insertVector);
                }
                else if (insertVector.Type == VectorType.Isolated)
                {
                    _ChartFileMap.IsolatedVector.Add(insertVector);
                }
                else if (insertVector.Type == VectorType.Edge)
                {
                    _ChartFileMap.EdgeVector.Add(insertVector);
                }
                else
                {
                    _ChartFileMap.FaceVector.Add(insertVector);
                }
            }

            // Deletes match by Name and remove only the first match in the list; a name that is
            // not found is ignored.
            foreach (Vector deleteVector in updater.DeleteVectors)
            {
                if (deleteVector.Type == VectorType.Connected)
                {
                    int index = FindVectorIndex(_ChartFileMap.ConnectedVector, deleteVector);
                    if (index != -1)
                    {
                        _ChartFileMap.ConnectedVector.RemoveAt(index);
                    }
                }
                else if (deleteVector.Type == VectorType.Isolated)
                {
                    int index = FindVectorIndex(_ChartFileMap.IsolatedVector, deleteVector);
                    if (index != -1)
                    {
                        _ChartFileMap.IsolatedVector.RemoveAt(index);
                    }
                }
                else if (deleteVector.Type == VectorType.Edge)
                {
                    int index = FindVectorIndex(_ChartFileMap.EdgeVector, deleteVector);
                    if (index != -1)
                    {
                        _ChartFileMap.EdgeVector.RemoveAt(index);
                    }
                }
                else
                {
                    int index = FindVectorIndex(_ChartFileMap.FaceVector, deleteVector);
                    if (index != -1)
                    {
                        _ChartFileMap.FaceVector.RemoveAt(index);
                    }
                }
            }

            // Modifications match by Name in the list for the vector's Type; a vector that is not
            // found is skipped without error.
            foreach (Vector modifyVector in updater.ModifyVectors)
            {
                Vector vector;

                if (modifyVector.Type == VectorType.Connected)
                {
                    vector = FindVector(_ChartFileMap.ConnectedVector, modifyVector);
                }
                else if (modifyVector.Type == VectorType.Isolated)
                {
                    vector = FindVector(_ChartFileMap.IsolatedVector, modifyVector);
                }
                else if (modifyVector.Type == VectorType.Edge)
                {
                    vector = FindVector(_ChartFileMap.EdgeVector, modifyVector);
                }
                else
                {
                    vector = FindVector(_ChartFileMap.FaceVector, modifyVector);
                }

                if (vector == null)
                {
                    continue;
                }

                // An existing attribute with an incoming empty value is removed, and a non-empty
                // value overwrites it. An unknown code with a non-empty value is appended, and an
                // unknown code with an empty value is ignored. Example: existing {A=1, B=2} with
                // incoming {A=empty, B=5, C=7, D=empty} gives {B=5, C=7}.
                if (modifyVector.Atrr != null)
                {
                    if (vector.Atrr != null)
                    {
                        VectorAttribute[] atrr = modifyVector.Atrr;
                        for (int i = 0; i < atrr.Length; i++)
                        {
                            VectorAttribute vectorAttribute = atrr[i];
                            VectorAttribute existAttribute = FindVectorAttribute(vector.Atrr, vectorAttribute);

                            if (existAttribute != null)
                            {
                                if (vectorAttribute.AtrributeValue == "")
                                {
                                    List<VectorAttribute> list = new List<VectorAttribute>();
                                    list.AddRange(vector.Atrr);
                                    list.Remove(existAttribute);
                                    vector.Atrr = list.ToArray();
                                }
                                else
                                {
                                    // Writes onto the attribute object held in vector.Atrr, so no
                                    // array rebuild is needed for a plain value change.
                                    existAttribute.AtrributeValue = vectorAttribute.AtrributeValue;
                                }
                            }
                            else if (vectorAttribute.AtrributeValue != "")
                            {
                                List<VectorAttribute> list = new List<VectorAttribute>();
                                list.AddRange(vector.Atrr);
                                list.Add(vectorAttribute);
                                vector.Atrr = list.ToArray();
                            }
                        }
                    }
                    else
                    {
                        // With no existing attributes, the incoming array is taken whole,
                        // including entries with empty values that the merge above would have
                        // ignored.
                        vector.Atrr = modifyVector.Atrr;
                    }
                }

                // After the attributes, pointers follow the VRPC control and both the 2D and 3D
                // coordinate arrays follow the same SGCC control.
                InsertAndDeletePointerArray(ref vector.PointerArray, modifyVector.PointerArray, modifyVector.VRPC);
                InsertAndDeleteSG2DData(ref vector.SG2DData, modifyVector.SG2DData, modifyVector.SGCC);
                InsertAndDeleteSG3DData(ref vector.SG3DData, modifyVector.SG3DData, modifyVector.SGCC);
            }

            // Features are appended without checking for an existing RCID, so a duplicate RCID
            // sits beside the older feature, and later RCID lookups find whichever comes first.
            foreach (Feature insertFeature in updater.InsertFeatures)
            {
                _ChartFileMap.FeatureList.Add(insertFeature);
            }

            // Deletes and modifications match features by RCID, first match only; unknown RCIDs
            // are ignored.
            foreach (Feature deleteFeature in updater.DeleteFeatures)
            {
                int index = FindFeatureIndex(_ChartFileMap.FeatureList, deleteFeature);
                if (index != -1)
                {
                    _ChartFileMap.FeatureList.RemoveAt(index);
                }
            }

            foreach (Feature modifyFeature in updater.ModifyFeatures)
            {
                Feature feature = FindFeature(_ChartFileMap.FeatureList, modifyFeature);

                if (feature == null)
                {
                    continue;
                }

                // Same attribute rules as for vectors, keyed on Code and using Value.
                if (modifyFeature.Attr != null)
                {
                    if (feature.Attr != null)
                    {
                        Collector.FeatureAttribute[] attr = modifyFeature.Attr;
                        for (int i = 0; i < attr.Length; i++)
                        {
                            Collector.FeatureAttribute featureAttribute = attr[i];
                            Collector.FeatureAttribute existAttribute = FindFeatureAttribute(feature.Attr, featureAttribute);

                            if (existAttribute != null)
                            {
                                if (featureAttribute.Value == "")
                                {
                                    List<Collector.FeatureAttribute> list = new List<Collector.FeatureAttribute>();
                                    list.AddRange(feature.Attr);
                                    list.Remove(existAttribute);
                                    feature.Attr = list.ToArray();
                                }
                                else
                                {
                                    existAttribute.Value = featureAttribute.Value;
                                }
                            }
                            else if (featureAttribute.Value != "")
                            {
                                List<Collector.FeatureAttribute> list = new List<Collector.FeatureAttribute>();
                                list.AddRange(feature.Attr);
                                list.Add(featureAttribute);
                                feature.Attr = list.ToArray();
                            }
                        }
                    }
                    else
                    {
                        feature.Attr = modifyFeature.Attr;
                    }
                }

                // FFPC controls the relation array and FSPC controls the pointer array, each
                // through the matching overload.
                InsertAndDeleteRelationArray(ref feature.RelationArray, modifyFeature.RelationArray, modifyFeature.FFPC);
                InsertAndDeletePointerArray(ref feature.PointerArray, modifyFeature.PointerArray, modifyFeature.FSPC);
            }

            return true;
        }

        /// <summary>
        /// Applies one control to an array. Type 0 leaves it alone, 1 inserts the source before the
        /// 1-based Index, 2 deletes Number items from Index, and 3 replaces Number items from
        /// Index, or deletes them when there is no source. A null destArray takes the source array
        /// itself for types 1 and 3 and stays null for type 2. Any other Type rebuilds the same
        /// contents into a new array.
        /// </summary>
        private void InsertAndDeletePointerArray(ref VectorPointer[] destArray, VectorPointer[] sourceArray, PointerControl PC)
        {
            if (PC.Type == 0)
            {
                return;
            }

            if (destArray == null)
            {
                if (PC.Type == 1 || PC.Type == 3)
                {
                    destArray = sourceArray;
                }
                return;
            }

            List<VectorPointer> list = new List<VectorPointer>();
            list.AddRange(destArray);

            switch (PC.Type)
            {
                case 1:
                    if (sourceArray != null)
                    {
                        // Index 1 inserts at the front and Index Count + 1 at the end; [a, b, c]
                        // with Index 2 and source [x] becomes [a, x, b, c]. An Index of 0 or
                        // beyond Count + 1 makes InsertRange throw ArgumentOutOfRangeException.
                        list.InsertRange(PC.Index - 1, sourceArray);
                    }
                    break;

                case 2:
                    // Removal also treats Index as 1-based. A count that runs past the end is cut
                    // down to the items that remain. For example, Index 3 and Number 5 on 6 items
                    // removes items 2 to 5.
                    if (PC.Index - 1 + PC.Number <= list.Count)
                    {
                        list.RemoveRange(PC.Index - 1, PC.Number);
                    }
                    else
                    {
                        list.RemoveRange(PC.Index - 1, list.Count - PC.Index + 1);
                    }
                    break;

                case 3:
                    if (sourceArray == null)
                    {
                        if (PC.Index - 1 + PC.Number <= list.Count)
                        {
                            list.RemoveRange(PC.Index - 1, PC.Number);
                        }
                        else
                        {
                            list.RemoveRange(PC.Index - 1, list.Count - PC.Index + 1);
                        }
                    }
                    else
                    {
                        // Replacement writes over existing slots and appends once it passes the
                        // end: [a, b, c] with Index 2, Number 3 and source [x, y, z] becomes [a,
                        // x, y, z]. The source must hold at least Number items, or indexing it
                        // throws.
                        for (int i = 0; i < PC.Number; i++)
                        {
                            if (PC.Index + i - 1 < list.Count)
                            {
                                list[PC.Index + i - 1] = sourceArray[i];
                            }
                            else
                            {
                                list.Add(sourceArray[i]);
                            }
                        }
                    }
                    break;
            }

            // The caller's field is replaced through the ref parameter by a new array, not edited
            // in place.
            destArray = list.ToArray();
        }

        /// <summary>
        /// Same control rules as the VectorPointer overload, applied to 2D coordinate points.
        /// </summary>
        private void InsertAndDeleteSG2DData(ref Collector.Vector2DPoint[] destArray, Collector.Vector2DPoint[] sourceArray, PointerControl PC)
        {
            if (PC.Type == 0)
            {
                return;
            }

            if (destArray == null)
            {
                if (PC.Type == 1 || PC.Type == 3)
                {
                    destArray = sourceArray;
                }
                return;
            }

            List<Collector.Vector2DPoint> list = new List<Collector.Vector2DPoint>();
            list.AddRange(destArray);

            switch (PC.Type)
            {
                case 1:
                    if (sourceArray != null)
                    {
                        list.InsertRange(PC.Index - 1, sourceArray);
                    }
                    break;

                case 2:
                    if (PC.Index - 1 + PC.Number <= list.Count)
                    {
                        list.RemoveRange(PC.Index - 1, PC.Number);
                    }
                    else
                    {
                        list.RemoveRange(PC.Index - 1, list.Count - PC.Index + 1);
                    }
                    break;

                case 3:
                    if (sourceArray == null)
                    {
                        if (PC.Index - 1 + PC.Number <= list.Count)
                        {
                            list.RemoveRange(PC.Index - 1, PC.Number);
                        }
                        else
                        {
                            list.RemoveRange(PC.Index - 1, list.Count - PC.Index + 1);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < PC.Number; i++)
                        {
                            if (PC.Index + i - 1 < list.Count)
                            {
                                list[PC.Index + i - 1] = sourceArray[i];
                            }
                            else
                            {
                                list.Add(sourceArray[i]);
                            }
                        }
                    }
                    break;
            }

            destArray = list.ToArray();
        }

        /// <summary>
        /// Same control rules, applied to 3D coordinate points; UpdateFeatures passes it the same
        /// SGCC control as the 2D call.
        /// </summary>
        private void InsertAndDeleteSG3DData(ref Collector.Vector3DPoint[] destArray, Collector.Vector3DPoint[] sourceArray, PointerControl PC)
        {
            if (PC.Type == 0)
            {
                return;
            }

            if (destArray == null)
            {
                if (PC.Type == 1 || PC.Type == 3)
                {
                    destArray = sourceArray;
                }
                return;
            }

            List<Collector.Vector3DPoint> list = new List<Collector.Vector3DPoint>();
            list.AddRange(destArray);

            switch (PC.Type)
            {
                case 1:
                    if (sourceArray != null)
                    {
                        list.InsertRange(PC.Index - 1, sourceArray);
                    }
                    break;

                case 2:
                    if (PC.Index - 1 + PC.Number <= list.Count)
                    {
                        list.RemoveRange(PC.Index - 1, PC.Number);
                    }
                    else
                    {
                        list.RemoveRange(PC.Index - 1, list.Count - PC.Index + 1);
                    }
                    break;

                case 3:
                    if (sourceArray == null)
                    {
                        if (PC.Index - 1 + PC.Number <= list.Count)
                        {
                            list.RemoveRange(PC.Index - 1, PC.Number);
                        }
                        else
                        {
                            list.RemoveRange(PC.Index - 1, list.Count - PC.Index + 1);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < PC.Number; i++)
                        {
                            if (PC.Index + i - 1 < list.Count)
                            {
                                list[PC.Index + i - 1] = sourceArray[i];
                            }
                            else
                            {
                                list.Add(sourceArray[i]);
                            }
                        }
                    }
                    break;
            }

            destArray = list.ToArray();
        }

        /// <summary>
        /// Same control rules, applied to a feature's relation array.
        /// </summary>
        private void InsertAndDeleteRelationArray(ref FeatureRelation[] destArray, FeatureRelation[] sourceArray, PointerControl PC)
        {
            if (PC.Type == 0)
            {
                return;
            }

            if (destArray == null)
            {
                if (PC.Type == 1 || PC.Type == 3)
                {
                    destArray = sourceArray;
                }
                return;
            }

            List<FeatureRelation> list = new List<FeatureRelation>();
            list.AddRange(destArray);

            switch (PC.Type)
            {
                case 1:
                    if (sourceArray != null)
                    {
                        list.InsertRange(PC.Index - 1, sourceArray);
                    }
                    break;

                case 2:
                    if (PC.Index - 1 + PC.Number <= list.Count)
                    {
                        list.RemoveRange(PC.Index - 1, PC.Number);
                    }
                    else
                    {
                        list.RemoveRange(PC.Index - 1, list.Count - PC.Index + 1);
                    }
                    break;

                case 3:
                    if (sourceArray == null)
                    {
                        if (PC.Index - 1 + PC.Number <= list.Count)
                        {
                            list.RemoveRange(PC.Index - 1, PC.Number);
                        }
                        else
                        {
                            list.RemoveRange(PC.Index - 1, list.Count - PC.Index + 1);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < PC.Number; i++)
                        {
                            if (PC.Index + i - 1 < list.Count)
                            {
                                list[PC.Index + i - 1] = sourceArray[i];
                            }
                            else
                            {
                                list.Add(sourceArray[i]);
                            }
                        }
                    }
                    break;
            }

            destArray = list.ToArray();
        }

        /// <summary>
        /// Same control rules, applied to a feature's pointer array.
        /// </summary>
        private void InsertAndDeletePointerArray(ref FeaturePointer[] destArray, FeaturePointer[] sourceArray, PointerControl PC)
        {
            if (PC.Type == 0)
            {
                return;
            }

            if (destArray == null)
            {
                if (PC.Type == 1 || PC.Type == 3)
                {
                    destArray = sourceArray;
                }
                return;
            }

            List<FeaturePointer> list = new List<FeaturePointer>();
            list.AddRange(destArray);

            switch (PC.Type)
            {
                case 1:
                    if (sourceArray != null)
                    {
                        list.InsertRange(PC.Index - 1, sourceArray);
                    }
                    break;

                case 2:
                    if (PC.Index - 1 + PC.Number <= list.Count)
                    {
                        list.RemoveRange(PC.Index - 1, PC.Number);
                    }
                    else
                    {
                        list.RemoveRange(PC.Index - 1, list.Count - PC.Index + 1);
                    }
                    break;

                case 3:
                    if (sourceArray == null)
                    {
                        if (PC.Index - 1 + PC.Number <= list.Count)
                        {
                            list.RemoveRange(PC.Index - 1, PC.Number);
                        }
                        else
                        {
                            list.RemoveRange(PC.Index - 1, list.Count - PC.Index + 1);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < PC.Number; i++)
                        {
                            if (PC.Index + i - 1 < list.Count)
                            {
                                list[PC.Index + i - 1] = sourceArray[i];
                            }
                            else
                            {
                                list.Add(sourceArray[i]);
                            }
                        }
                    }
                    break;
            }

            destArray = list.ToArray();
        }

        /// <summary>
        /// Returns the first attribute with the same Code, or null when none matches. Array.Find
        /// throws on a null array, which UpdateFeatures rules out by checking Attr before calling.
        /// </summary>
        private Collector.FeatureAttribute FindFeatureAttribute(Collector.FeatureAttribute[] attributes, Collector.FeatureAttribute attribute)
        {
            return Array.Find<Collector.FeatureAttribute>(attributes, item => item.Code == attribute.Code);
        }

        /// <summary>
        /// Same lookup, keyed on AtrributeCode.
        /// </summary>
        private VectorAttribute FindVectorAttribute(VectorAttribute[] attributes, VectorAttribute attribute)
        {
            return Array.Find<VectorAttribute>(attributes, item => item.AtrributeCode == attribute.AtrributeCode);
        }

        /// <summary>
        /// Vectors are identified by Name alone; when several share a name, the first one in the
        /// list wins.
        /// </summary>
        private Vector FindVector(List<Vector> vectors, Vector vector)
        {
            return vectors.Find(item => item.Name == vector.Name);
        }

        private int FindVectorIndex(List<Vector> vectors, Vector vector)
        {
            return vectors.FindIndex(item => item.Name == vector.Name);
        }

        /// <summary>
        /// Features are identified by RCID; -1 means none matched, which the delete loop treats as
        /// nothing to remove.
        /// </summary>
        private int FindFeatureIndex(List<Feature> features, Feature feature)
        {
            return features.FindIndex(item => item.RCID == feature.RCID);
        }

        private Feature FindFeature(List<Feature> features, Feature feature)
        {
            return features.Find(item => item.RCID == feature.RCID);
        }

        /// <summary>
        /// Splits the descriptive record into named fields using its directory. The directory runs
        /// from offset 24 up to the base address read at offset 12 and includes one trailing byte,
        /// which the entry count leaves out. With base address 123 and 11-byte entries, (99 - 1) /
        /// 11 gives 8 entries. Each field's bytes start at the base address plus the entry's
        /// position.
        /// </summary>
        private List<DDR_Filed> GetDDR_Filed(byte[] data)
        {
            int FILELENGTH = data.Length;
            int FFSC = Convert.ToInt32(Encoding.ASCII.GetString(data, 20, 1));
            int FFMBC = Convert.ToInt32(Encoding.ASCII.GetString(data, 21, 1));
            int DirectoryLength = Convert.ToInt32(Encoding.ASCII.GetString(data, 12, 5)) - 24;    //目录的长度

            byte[] Directory = new byte[DirectoryLength];
            Array.Copy(data, 24, Directory, 0, DirectoryLength);

            int DatastartPosition = Convert.ToInt32(Encoding.ASCII.GetString(data, 28, FFSC));
            byte[] DatastartRecord = new byte[DatastartPosition];

            Array.Copy(data, DirectoryLength + 24, DatastartRecord, 0, DatastartPosition);

            int DataRecordLength = FILELENGTH - DirectoryLength - DatastartPosition - 24;
            byte[] ds = new byte[DataRecordLength];

            Array.Copy(data, DirectoryLength + DatastartPosition + 24, ds, 0, DataRecordLength);


            List<DDR_Filed> list = new List<DDR_Filed>();
            for (int i = 0; i < (DirectoryLength - 1) / (4 + FFSC + FFMBC); i++)
            {
                DDR_Filed df;

                df.Name = Encoding.ASCII.GetString(Directory, (4 + FFSC + FFMBC) * i, 4);
                df.Data = new byte[Convert.ToInt32(Encoding.ASCII.GetString(Directory, (4 + FFSC + FFMBC) * i + 4, FFSC))];
                Array.Copy(data, DirectoryLength + 24 + Convert.ToInt32(Encoding.ASCII.GetString(Directory, (4 + FFSC + FFMBC) * i + 4 + FFSC, FFMBC)), df.Data, 0, df.Data.Length);

                list.Add(df);
            }

            // Only the field descriptions after the first two entries are returned; a directory
            // with fewer than two entries throws here and the caller returns false.
            list.RemoveRange(0, 2);

            return list;

        }

        /// <summary>
        /// Sets two lookup-table indices, two display modes and one priority on every feature in
        /// features. Points use the paper-chart and simplified styles, areas use the symbolized and
        /// plain boundary styles, and lines use one LINES lookup shared by both slots. Any other
        /// type is cleared to zero modes, zero priority and -1 indices.
        /// </summary>
        private void InitialDisplayMode(LookupTable LUT)
        {
            FeatureItem ltr1, ltr2;

            foreach (Feature item in _ChartFileMap.features)
            {
                switch (item.Type)
                {
                    case FeatureType.Point:
                        {
                            item.lookupTableIndex1 = LUT.GetLookupTableItemIndex(item.code, item.Attr, ShowStyle.PAPER_CHART);
                            item.lookupTableIndex2 = LUT.GetLookupTableItemIndex(item.code, item.Attr, ShowStyle.SIMPLIFIED);

                            ltr1 = (FeatureItem)LUT.GetLookupTableItem(item.lookupTableIndex1);
                            ltr2 = (FeatureItem)LUT.GetLookupTableItem(item.lookupTableIndex2);

                            // Priority ends as the larger of the two matched items' priorities, or
                            // 0 when neither matched. For example, priorities 3 and 5 give 5, and
                            // a missing first item with a second item of 2 gives 2. A missing item
                            // gives display mode 0 for its slot.
                            item.priority = 0;

                            if (ltr1 != null)
                            {
                                item.displayMode1 = ltr1.displayMode;
                                item.priority = ltr1.priority;
                            }
                            else
                            {
                                item.displayMode1 = 0;
                            }

                            if (ltr2 != null)
                            {
                                item.displayMode2 = ltr2.displayMode;
                                if (ltr2.priority > item.priority)
                                {
                                    item.priority = ltr2.priority;
                                }
                            }
                            else
                            {
                                item.displayMode2 = 0;
                            }
                            break;
                        }
                    case FeatureType.Line:
                        {
                            item.lookupTableIndex1 = LUT.GetLookupTableItemIndex(item.code, item.Attr, ShowStyle.LINES);
                            item.lookupTableIndex2 = item.lookupTableIndex1;

                            ltr1 = (FeatureItem)LUT.GetLookupTableItem(item.lookupTableIndex1);

                            if (ltr1 != null)
                            {
                                item.displayMode1 = ltr1.displayMode;
                                item.displayMode2 = ltr1.displayMode;
                                item.priority = ltr1.priority;
                            }
                            else
                            {
                                item.displayMode1 = 0;
                                item.displayMode2 = 0;
                                item.priority = 0;
                            }
                            break;
                        }
                    case FeatureType.Area:
                        {
                            item.lookupTableIndex1 = LUT.GetLookupTableItemIndex(item.code, item.Attr, ShowStyle.SYMBOLIZED_BOUNDARIES);
                            item.lookupTableIndex2 = LUT.GetLookupTableItemIndex(item.code, item.Attr, ShowStyle.PLAIN_BOUNDARIES);

                            ltr1 = (FeatureItem)LUT.GetLookupTableItem(item.lookupTableIndex1);
                            ltr2 = (FeatureItem)LUT.GetLookupTableItem(item.lookupTableIndex2);

                            // Same priority rule as for points: the higher of the two matched
                            // priorities, otherwise 0.
                            item.priority = 0;

                            if (ltr1 != null)
                            {
                                item.displayMode1 = ltr1.displayMode;
                                item.priority = ltr1.priority;
                            }
                            else
                            {
                                item.displayMode1 = 0;
                            }

                            if (ltr2 != null)
                            {
                                item.displayMode2 = ltr2.displayMode;
                                if (ltr2.priority > item.priority)
                                {
                                    item.priority = ltr2.priority;
                                }
                            }
                            else
                            {
                                item.displayMode2 = 0;
                            }
                            break;
                        }
                    default:
                        {
                            item.displayMode1 = 0;
                            item.displayMode2 = 0;
                            item.priority = 0;
                            item.lookupTableIndex1 = item.lookupTableIndex2 = -1;
                            break;
                        }
                }
            }
        }


        /// <summary> 
        /// 优先级从小到大排序
        /// </summary>
        private void SortByPriority()
        {
            _ChartFileMap.features.Sort(new Comparison<Feature>(CompareByPriority));
        }

        private int CompareByPriority(Feature f1, Feature f2)
        {
            // Features with equal priority compare as 0, and List.Sort is not stable, so their
            // relative order is not kept after sorting.
            return f1.priority - f2.priority;
        }
    }
}
