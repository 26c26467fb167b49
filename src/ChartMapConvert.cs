/*
 * Converts a parsed chart map in two ways. It moves every vector point's latitude and longitude
 * from a local ellipsoid to WGS84 with a seven-parameter transform, and it serializes the map into
 * one SENC byte block written to a file or stream. On the coordinate path, ConvertToWGS84 walks
 * each vector's 3D and 2D point arrays and hands each point to ConvertPointToWGS84, which chains
 * the Coord library's geodetic-to-Cartesian, Bursa and Cartesian-to-geodetic steps. On the SENC
 * path, WriteSENC builds a header, two index tables and two data blobs in memory, links them with
 * byte offsets counted along the way, then writes the block followed by its CRC32. The SENC entry
 * points report failure by returning false rather than throwing. WriteSENC writes whatever
 * coordinates the map holds when it is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Collector;
using MapLib;
using System.IO;
using QUADATIA.CoordLib;
namespace S57FileDataBase
{

	/// <summary>
	/// Holds no fields; each call works only on its arguments.
	/// </summary>
	public class ChartMapConvert
	{
		/// <summary>
		/// Returns false only for a null map; otherwise it returns true, since ConvertPointToWGS84
		/// has no failure result. a is the source ellipsoid's semi-major axis and f1 is passed on
		/// as its inverse flattening. The map reference itself is never reassigned.
		/// </summary>
		public bool ConvertToWGS84(ref ChartFileMap map, double a, double f1, QUADATIASevenPar par)
		{
            Vector2DPoint wgs84_point;
            Vector3DPoint wgs84_point3d;

			if (map == null)
			{
				return false;
			}
			// A null vectors list makes foreach throw NullReferenceException, which this method
			// does not catch.
			foreach (Vector vector in map.vectors)
			{
                if (vector.SG3DData != null)
				{
					for(int i = 0;i< vector.SG3DData.Length;i++)
					{
						wgs84_point3d = vector.SG3DData[i];
						// B is treated as latitude and L as longitude, both in degrees, and the
						// helper rewrites both through ref. The point's height is not passed and
						// is left unchanged.
						this.ConvertPointToWGS84(a, f1, par, ref wgs84_point3d.B, ref wgs84_point3d.L);
					}
                }

                if (vector.SG2DData != null)
                {
                    for (int i = 0; i < vector.SG2DData.Length; i++)
                    {
                        wgs84_point = vector.SG2DData[i];
                        this.ConvertPointToWGS84(a, f1, par, ref wgs84_point.B, ref wgs84_point.L);
                    }
                }
			}
			return true;
		}

		/// <summary>
		/// This overload only packs the seven loose parameters into a QUADATIASevenPar and delegates
		/// to the overload above.
		/// </summary>
		public bool ConvertToWGS84(ref ChartFileMap map, double a, double f1, double dx, double dy, double dz, double wx, double wy, double wz, double k)
		{
			// default(QUADATIASevenPar) starts every field at zero before the seven values are
			// copied in; the rotations wx, wy, wz go into the fields named sWX, sWY, sWZ.
			QUADATIASevenPar par = default(QUADATIASevenPar);
			par.DX = dx;
			par.DY = dy;
			par.DZ = dz;
			par.sWX = wx;
			par.sWY = wy;
			par.sWZ = wz;
			par.K = k;
			return this.ConvertToWGS84(ref map, a, f1, par);
		}

        /// <summary>
        /// Creates the file, and its folder where it is missing, and writes the SENC bytes into it.
        /// </summary>
        public bool ConvertToSENC(ChartFileMap src_map, string dst_filepath,string hw_id)
        {
            try
            {
                // GetFullPath resolves a relative path against the current directory first, so a
                // bare file name still yields a folder for GetDirectoryName.
                DirectoryInfo dirInfo = new DirectoryInfo(Path.GetDirectoryName(Path.GetFullPath(dst_filepath)));
                if (!dirInfo.Exists)
                    Directory.CreateDirectory(dirInfo.FullName);

                //写出文件
                using (FileStream sencFS = new FileStream(dst_filepath, FileMode.Create))
                {
                    // FileMode.Create replaces any existing file. If WriteSENC returns false, the
                    // new file stays behind, empty when the failure came before its writes.
                    return WriteSENC(src_map, sencFS, hw_id);
                }
            }
            catch
            {
                // A bad path, a missing permission or a failed open all end here as false, with no
                // detail kept.
                return false;
            }
        }

        /// <summary>
        /// Writes the same SENC bytes into the stream, with an empty hardware id.
        /// </summary>
        public bool ConverToSENC(ChartFileMap src_map, Stream dst_stream)
        {
            // StrSizeLim16 turns the empty id into a single zero length byte, so the header's
            // 200-byte hardware-id area comes out all zeros.
            return WriteSENC(src_map, dst_stream, "");
        }

        /// <summary>
        /// Output order is the header, two 4-byte offsets, the vector index, the feature index, the
        /// vector data, the feature data and finally a CRC32. All multi-byte values come from
        /// BitConverter, so byte order follows the machine (little-endian on usual hardware).
        /// </summary>
        private bool WriteSENC(ChartFileMap src_map, Stream sencFS, string hw_id)
        {
            bool result;
            try
            {
                // Indexes and data are kept in separate lists so that the index tables can be
                // placed before the variable-length data, even though the offsets they hold are
                // only known while the data is being built.
                List<byte> vector_record = new List<byte>();
                List<byte> feature_record = new List<byte>();
                List<byte> vector_data = new List<byte>();
                List<byte> feature_data = new List<byte>();
                // A fixed value rather than the current time, so every output carries the same
                // date string.
                DateTime manualDate = new DateTime(2012, 1, 1);

                // The count comes first so that a reader knows how many index entries follow.
                vector_record.AddRange(BitConverter.GetBytes(src_map.vectors.Count));
                int vector_offset = 0;

                foreach (Vector vector in src_map.vectors)
                {
                    // vector_offset grows with each append to vector_data, so the value recorded
                    // here, before this vector's data is added, marks where that data begins.
                    vector_record.AddRange(BitConverter.GetBytes(vector_offset));
                    if (vector.PointerArray == null)
                    {
                        // Two -1 links mark a vector without pointers.
                        vector_record.AddRange(BitConverter.GetBytes(-1));
                        vector_record.AddRange(BitConverter.GetBytes(-1));
                    }
                    else if (vector.PointerArray[0].Topi == 1 && vector.PointerArray[1].Topi == 2)
                    {
                        // Whichever order the pointers are stored in, the link whose Topi is 1 is
                        // written first and the one whose Topi is 2 second.
                        vector_record.AddRange(BitConverter.GetBytes(vector.PointerArray[0].LinkIndex));
                        vector_record.AddRange(BitConverter.GetBytes(vector.PointerArray[1].LinkIndex));
                    }
                    else if (vector.PointerArray[0].Topi == 2 && vector.PointerArray[1].Topi == 1)
                    {
                        vector_record.AddRange(BitConverter.GetBytes(vector.PointerArray[1].LinkIndex));
                        vector_record.AddRange(BitConverter.GetBytes(vector.PointerArray[0].LinkIndex));
                    }

                    if (vector.SG2DData == null)
                    {
                        // A missing array is written as a count of 0, so a reader always finds a
                        // count in this position.
                        vector_data.AddRange(BitConverter.GetBytes(0));
                        vector_offset += 4;
                    }
                    else
                    {
                        vector_data.AddRange(BitConverter.GetBytes(vector.SG2DData.Length));
                        vector_offset += 4;

                        foreach (Vector2DPoint p in vector.SG2DData)
                        {
                            // Each 2D point is stored as latitude then longitude, two 8-byte
                            // doubles, hence the 16 added per point.
                            vector_data.AddRange(BitConverter.GetBytes(p.B));
                            vector_data.AddRange(BitConverter.GetBytes(p.L));

                            vector_offset += 8 + 8;
                        }
                    }

                    if (vector.SG3DData == null)
                    {
                        vector_data.AddRange(BitConverter.GetBytes(0));
                        vector_offset += 4;
                    }
                    else
                    {
                        vector_data.AddRange(BitConverter.GetBytes(vector.SG3DData.Length));
                        vector_offset += 4;

                        for (int i = 0; i < vector.SG3DData.Length; i++)
                        {
                            Vector3DPoint p = vector.SG3DData[i];
                            vector_data.AddRange(BitConverter.GetBytes(p.B));
                            vector_data.AddRange(BitConverter.GetBytes(p.L));
                            vector_data.AddRange(BitConverter.GetBytes(p.H));
                            // Station is computed here from the point's position, longitude first.
                            // Only its region, narrowed to one byte, and its mileage, narrowed to
                            // a 4-byte float, reach the output.
                            p.Station = TransferTools.GetMileage(p.L, p.B);
                            vector_data.Add((byte)p.Station.region);
                            vector_data.AddRange(BitConverter.GetBytes((float)p.Station.StationMileage));

                            vector_offset += 8 + 8 + 4 + 1 + 4;
                        }
                    }

                    if (vector.Atrr == null)
                    {
                        vector_data.AddRange(BitConverter.GetBytes(0));
                        vector_offset += 4;
                    }
                    else
                    {
                        // Vector attributes use a 4-byte count. Each value gets a single length
                        // byte before its encoded bytes.
                        vector_data.AddRange(BitConverter.GetBytes(vector.Atrr.Length));
                        vector_offset += 4;

                        foreach (VectorAttribute attr in vector.Atrr)
                        {
                            vector_data.AddRange(BitConverter.GetBytes(attr.AtrributeCode));
                            byte[] attr_szChars = StringStream.GetBytes(attr.AtrributeValue);
                            vector_data.Add((byte)attr_szChars.Length);
                            vector_data.AddRange(attr_szChars);

                            vector_offset += 4 + 1 + attr_szChars.Length;
                        }
                    }

                    // The 8 is the byte count of the RCNM, RCID, RVER and RUIN fields after it,
                    // which the offset sums as 1+4+2+1. The offset also adds 2 for this short
                    // prefix.
                    vector_data.AddRange(BitConverter.GetBytes((short)8));
                    vector_data.Add(vector.RCNM);
                    vector_data.AddRange(BitConverter.GetBytes(vector.RCID));
                    vector_data.AddRange(BitConverter.GetBytes((short)vector.RVER));
                    vector_data.Add(vector.RUIN);
                    vector_offset += 2 + 1 + 4 + 2 + 1;
                }

                // feature_offset plays the same role for feature_data. Each feature index entry
                // also carries the lookup indices, ShowScale and bounding rectangle, so these can
                // be read without touching the data blob.
                int feature_offset = 0;
                feature_record.AddRange(BitConverter.GetBytes(src_map.features.Count));
                foreach (Feature iFeature in src_map.features)
                {
                    feature_record.AddRange(BitConverter.GetBytes(feature_offset));
                    // Both lookup indices are narrowed to 2 bytes.
                    feature_record.AddRange(BitConverter.GetBytes((short)iFeature.lookupTableIndex1));
                    feature_record.AddRange(BitConverter.GetBytes((short)iFeature.lookupTableIndex2));
                    feature_record.AddRange(BitConverter.GetBytes(iFeature.ShowScale));

                    AreaRect feature_rect = iFeature.AreaRect;
                    // Rectangle sides go south, west, north, east, the same order the header uses
                    // for the map rectangle.
                    feature_record.AddRange(BitConverter.GetBytes(feature_rect.ToSouth));
                    feature_record.AddRange(BitConverter.GetBytes(feature_rect.ToWest));
                    feature_record.AddRange(BitConverter.GetBytes(feature_rect.ToNorth));
                    feature_record.AddRange(BitConverter.GetBytes(feature_rect.ToEast));

                    Vector2DPoint center_point = iFeature.CenterPoint;
                    feature_data.AddRange(BitConverter.GetBytes(center_point.B));
                    feature_data.AddRange(BitConverter.GetBytes(center_point.L));
                    feature_offset += 8 + 8;

                    //属性
                    if (iFeature.Attr == null)
                    {
                        feature_data.AddRange(BitConverter.GetBytes((short)0));
                        feature_offset += 2;
                    }
                    else
                    {
                        // Feature attribute counts and codes are 2 bytes wide, unlike the 4-byte
                        // count used for vector attributes.
                        feature_data.AddRange(BitConverter.GetBytes((short)iFeature.Attr.Length));
                        feature_offset += 2;
                        foreach (FeatureAttribute att in iFeature.Attr)
                        {
                            feature_data.AddRange(BitConverter.GetBytes((short)att.Code));
                            feature_offset += 2;

                            string attValue = att.Value;
                            if (attValue.Length > 255)
                            {
                                // Cutting the value to 255 characters keeps the one-byte length
                                // valid when every character encodes to a single byte.
                                attValue = attValue.Substring(0, 255);
                            }
                            byte[] valueChars = StringStream.GetBytes(attValue);
                            feature_data.Add((byte)valueChars.Length);
                            feature_data.AddRange(valueChars);

                            feature_offset += 1 + valueChars.Length;
                        }
                    }

                    if (iFeature.RelationArray == null)
                    {
                        feature_data.AddRange(BitConverter.GetBytes(0));
                        feature_offset += 4;
                    }
                    else
                    {
                        feature_data.AddRange(BitConverter.GetBytes(iFeature.RelationArray.Length));
                        feature_offset += 4;
                        foreach (FeatureRelation fr in iFeature.RelationArray)
                        {
                            feature_data.AddRange(BitConverter.GetBytes(fr.LinkIndex));
                            feature_data.Add((byte)fr.relation);

                            // StrSizeLim16 already includes its own length byte, so the offset
                            // adds the comment's full returned length.
                            byte[] CommentChars = StrSizeLim16(fr.Comment);
                            feature_data.AddRange(CommentChars);
                            feature_offset += 4 + 1 + CommentChars.Length;
                        }
                    }

                    if (iFeature.PointerArray == null)
                    {
                        feature_data.AddRange(BitConverter.GetBytes(0));
                        feature_offset += 4;
                    }
                    else
                    {
                        feature_data.AddRange(BitConverter.GetBytes(iFeature.PointerArray.Length));
                        feature_offset += 4;
                        foreach (FeaturePointer fp in iFeature.PointerArray)
                        {
                            feature_data.AddRange(BitConverter.GetBytes(fp.LinkIndex));
                            // Ornt, Usag and Mask are each narrowed to one byte, giving the
                            // 4+1+1+1 bytes counted per pointer.
                            feature_data.Add((byte)fp.Ornt);
                            feature_data.Add((byte)fp.Usag);
                            feature_data.Add((byte)fp.Mask);

                            feature_offset += 4 + 1 + 1 + 1;
                        }
                    }

                    // The 12 is the byte size of FRID fields 1 through 7, copied raw with field 0
                    // skipped. The offset adds 12 no matter what those fields hold, so together
                    // they must total 12 bytes to keep later offsets aligned.
                    feature_data.AddRange(BitConverter.GetBytes((short)12));
                    for (int i = 1; i < 8; i++)
                    {
                        feature_data.AddRange(iFeature.FRIDRecord.fields[i].Field);
                    }
                    feature_offset += 2 + 12;

                    feature_data.AddRange(BitConverter.GetBytes((short)8));
                    // The name is read as a hex string with its '-' separators removed, and every
                    // two hex digits become one byte. For example, "0A-1B" becomes 0x0A, 0x1B. An
                    // odd trailing digit is dropped. The fixed 8 in the prefix and the offset
                    // assumes 16 hex digits.
                    String name = iFeature.Name.Replace("-", "");
                    byte[] name_chs = new byte[name.Length / 2];
                    for (int i = 0; i < name_chs.Length; i++)
                    {
                        // Convert.ToByte with base 16 throws FormatException on any non-hex
                        // character, and the outer catch turns that into a false result.
                        name_chs[i] = Convert.ToByte(name.Substring(i * 2, 2), 16);
                    }
                    feature_data.AddRange(name_chs);
                    feature_offset += 2 + 8;
                }

                //SENC-DSID
                List<byte> dsidBytes = new List<byte>();
                // The header opens with two fixed bytes, then a 4-byte length placeholder at byte
                // positions 2 to 5 that is patched at the end, then two more fixed bytes.
                dsidBytes.Add(76); dsidBytes.Add(1);
                dsidBytes.AddRange(BitConverter.GetBytes(0));//Length
                dsidBytes.Add(51); dsidBytes.Add(1);
                byte[] hw_id_bytes = StrSizeLim16(hw_id);
                dsidBytes.AddRange(hw_id_bytes);
                // Pads the hardware id, length byte included, to 200 bytes; a 9-character ASCII id
                // gives 10 bytes plus 190 zeros. An id that encodes to more than 199 bytes makes
                // the size negative, which throws OverflowException and ends in false.
                dsidBytes.AddRange(new byte[200 - hw_id_bytes.Length]);
                AreaRect rect = src_map.AreaRectanle;
                dsidBytes.AddRange(BitConverter.GetBytes(rect.ToSouth));
                dsidBytes.AddRange(BitConverter.GetBytes(rect.ToWest));
                dsidBytes.AddRange(BitConverter.GetBytes(rect.ToNorth));
                dsidBytes.AddRange(BitConverter.GetBytes(rect.ToEast));
                // Formatted as eight digits, year, month and day, then written with a length byte
                // in front.
                string m = manualDate.Year.ToString("0000") + manualDate.Month.ToString("00") + manualDate.Day.ToString("00");
                dsidBytes.AddRange(StrSizeLim16(m));
                // DSID fields are collected in their own list so that their total byte count can
                // be written as a 2-byte prefix ahead of them.
                List<byte> dsidFieldBytes = new List<byte>();
                dsidFieldBytes.Add(src_map.dsid.RCNM);//1
                dsidFieldBytes.AddRange(BitConverter.GetBytes(src_map.dsid.RCID));//4
                dsidFieldBytes.Add(src_map.dsid.EXPP);//1
                dsidFieldBytes.Add(src_map.dsid.INTU);//1
                dsidFieldBytes.AddRange(StrSizeLim16(src_map.dsid.DSNM));
                dsidFieldBytes.AddRange(StrSizeLim16(src_map.dsid.EDTN));
                dsidFieldBytes.AddRange(StrSizeLim16(src_map.dsid.UPDN));
                dsidFieldBytes.AddRange(StrSizeLim16(src_map.dsid.UADT));
                dsidFieldBytes.AddRange(StrSizeLim16(src_map.dsid.ISDT));
                dsidFieldBytes.AddRange(StrSizeLim16(src_map.dsid.STED));
                dsidFieldBytes.Add(src_map.dsid.PRSP);
                dsidFieldBytes.AddRange(StrSizeLim16(src_map.dsid.PSDN));
                dsidFieldBytes.AddRange(StrSizeLim16(src_map.dsid.PRED));
                dsidFieldBytes.Add(src_map.dsid.PROF);
                dsidFieldBytes.AddRange(BitConverter.GetBytes(src_map.dsid.AGEN));
                dsidFieldBytes.AddRange(StrSizeLim16(src_map.dsid.COMT));
                dsidBytes.AddRange(BitConverter.GetBytes((short)dsidFieldBytes.Count));
                dsidBytes.AddRange(dsidFieldBytes);
                dsidFieldBytes.Clear();

                // Unlike the DSID and DSPM parts, whose prefixes measure their buffers, the DSSI
                // part gets the fixed prefix 35.
                dsidBytes.AddRange(BitConverter.GetBytes((short)35));
                dsidBytes.Add(src_map.dssi.DSTR);
                dsidBytes.Add(src_map.dssi.AALL);
                dsidBytes.Add(src_map.dssi.NALL);
                dsidBytes.AddRange(BitConverter.GetBytes(src_map.dssi.NOMR));
                dsidBytes.AddRange(BitConverter.GetBytes(src_map.dssi.NOCR));
                dsidBytes.AddRange(BitConverter.GetBytes(src_map.dssi.NOGR));
                dsidBytes.AddRange(BitConverter.GetBytes(src_map.dssi.NOLR));
                dsidBytes.AddRange(BitConverter.GetBytes(src_map.dssi.NOIN));
                dsidBytes.AddRange(BitConverter.GetBytes(src_map.dssi.NOCN));
                dsidBytes.AddRange(BitConverter.GetBytes(src_map.dssi.NOED));
                dsidBytes.AddRange(BitConverter.GetBytes(src_map.dssi.NOFA));


                // DSPM uses the same pattern as DSID: build the fields, then prefix them with
                // their 2-byte byte count.
                List<byte> dspmFieldBytes = new List<byte>();
                dspmFieldBytes.Add(src_map.dspm.RCNM);
                dspmFieldBytes.AddRange(BitConverter.GetBytes(src_map.dspm.RCID));
                dspmFieldBytes.Add(src_map.dspm.HDAT);
                dspmFieldBytes.Add(src_map.dspm.VDAT);
                dspmFieldBytes.Add(src_map.dspm.SDAT);
                dspmFieldBytes.AddRange(BitConverter.GetBytes(src_map.dspm.CSCL));
                dspmFieldBytes.Add(src_map.dspm.DUNI);
                dspmFieldBytes.Add(src_map.dspm.HUNI);
                dspmFieldBytes.Add(src_map.dspm.PUNI);
                dspmFieldBytes.Add(src_map.dspm.COUN);
                dspmFieldBytes.AddRange(BitConverter.GetBytes(src_map.dspm.COMF));
                dspmFieldBytes.AddRange(BitConverter.GetBytes(src_map.dspm.SOMF));
                dspmFieldBytes.AddRange(StrSizeLim16(src_map.dspm.COMT));
                dsidBytes.AddRange(BitConverter.GetBytes((short)dspmFieldBytes.Count));
                dsidBytes.AddRange(dspmFieldBytes);
                dspmFieldBytes.Clear();


                // Both offsets count from the start of the FDPT_OFFSET value itself: the 8 covers
                // the two 4-byte offsets, then come the two index tables. With a 100-byte vector
                // index and a 60-byte feature index, FDPT_OFFSET is 168, and ARRAY_OFFSET is 168
                // plus the size of vector_data.
                int FDPT_OFFSET = vector_record.Count + feature_record.Count + 8;
                int ARRAY_OFFSET = vector_record.Count + feature_record.Count + vector_data.Count + 8;

                //写SENC
                dsidBytes.AddRange(BitConverter.GetBytes(FDPT_OFFSET));
                dsidBytes.AddRange(BitConverter.GetBytes(ARRAY_OFFSET));
                dsidBytes.AddRange(vector_record);
                // Each list is emptied once its bytes have been copied into the combined buffer.
                vector_record.Clear();
                dsidBytes.AddRange(feature_record);
                feature_record.Clear();
                dsidBytes.AddRange(vector_data);
                vector_data.Clear();
                dsidBytes.AddRange(feature_data);
                feature_data.Clear();

                // The patched length counts everything after the first eight bytes and leaves out
                // the CRC; a 1000-byte buffer stores 992.
                byte[] lengthBytes = BitConverter.GetBytes(dsidBytes.Count - 8);
                for (int i = 0; i < 4; i++)
                {
                    dsidBytes[2 + i] = lengthBytes[i];
                }

                // Nothing reaches the stream until the whole buffer is built, so a failure while
                // building leaves the stream untouched.
                byte[] dsidBytesArry = dsidBytes.ToArray();
                sencFS.Write(dsidBytesArry, 0, dsidBytesArry.Length);
                // The CRC covers exactly the bytes just written, header included, and is appended
                // as four more bytes.
                int PARTION_CRC = S63Lib.CRC_32.GetCRC32(dsidBytesArry);
                sencFS.Write(BitConverter.GetBytes(PARTION_CRC), 0, 4);
                result = true;
            }
            catch
            {
                // Any exception while building or writing becomes false; a stream passed in by the
                // caller is not closed here.
                result = false;
            }
            return result;
        }



		/// <summary>
		/// Returns a one-byte length followed by at most 255 encoded bytes. For example, "AB"
		/// becomes 2, 65, 66 in an ASCII-compatible encoding, and null or empty becomes a single
		/// zero byte.
		/// </summary>
		private static byte[] StrSizeLim16(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return new byte[1];
			}
			if (text.Length > 255)
			{
				text = text.Substring(0, 255);
			}
			// Encoding.Default depends on the runtime, the system ANSI code page on .NET Framework
			// and UTF-8 on .NET Core, so the bytes written can differ between machines.
			byte[] array = Encoding.Default.GetBytes(text);
			if (array.Length > 255)
			{
				// With multi-byte encodings, 255 characters can still exceed 255 bytes; the cut
				// may split a character.
				Array.Resize(ref array, 255);
			}
			byte[] prefixed = new byte[array.Length + 1];
			prefixed[0] = (byte)array.Length;
			Array.Copy(array, 0, prefixed, 1, array.Length);
			return prefixed;
		}

		/// <summary>
		/// Takes and returns degrees, converting to radians for the Coord calls and back
		/// afterwards. Always returns true.
		/// </summary>
		private bool ConvertPointToWGS84(double semiMajorAxis, double inverseFlattening, QUADATIASevenPar par, ref double lat, ref double lon)
		{
			double x = 0;
			double y = 0;
			double z = 0;
			double h = 0;
            lat = lat * Math.PI / 180;
            lon = lon * Math.PI / 180;
			// Height 0 places the point on the source ellipsoid's surface; the height produced by
			// the reverse step is discarded.
			Coord.BtoX(semiMajorAxis, inverseFlattening, lat, lon, 0, ref x, ref y, ref z);
			Coord.XtoX_Bursa_False(par, ref x, ref y, ref z);
            // 6378137.0 and 298.257223563 are the WGS84 semi-major axis and inverse flattening.
            Coord.XtoB(6378137.0, 298.257223563, x, y, z, ref lat, ref lon, ref h);
            lat = lat * 180 / Math.PI;
            lon = lon * 180 / Math.PI;
			return true;
		}
    }
}
