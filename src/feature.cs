/*
 * Holds one chart feature's identifiers, display settings, attribute list and links to spatial
 * vectors, and derives values from them on each read. ShowScale, Depth, DepthRange and Caption
 * scan the attribute array for fixed codes and fall back to defaults when nothing matches or
 * conversion fails. AreaRect and CenterPoint follow PointerArray to linked vectors and gather
 * their coordinates. From those points they build a bounding box, or pick a point according to
 * Type. Nothing is cached, so every read rescans the arrays.
 */
using System;
using System.Collections.Generic;
using Collector;
using MapLib;

namespace S57FileDataBase
{

	public class Feature
	{
		// 特征Id、名字、类型、属性列表
		public Record FRIDRecord = new Record();

		public Record FOIDRecord = new Record();

		public int   ID;                             // 要素Id
		public int   RCID;                           // 要素内部Id
		public string Name;                          // 要素名
		public FeatureType Type;                     // 特征类型
		public FeatureAttribute[] Attr;              // 属性列表
		public int code;
		public int group;						     // 分组号
		public int lookupTableIndex1;                // 符号表内部序号
		public int lookupTableIndex2;                // 线状符号表序号

		public DisplayMode displayMode1;             // 1所有比例尺下都显示的要素，2正常比例尺下才显示的要素，3把文本描述设为OTHER的要素
		public DisplayMode displayMode2;
		public int priority;
		public FeaturePointer[] PointerArray;        // 指针列表，用于查询该特征(拓扑关系类型)在数据库中的链接方式。
		public FeatureRelation[] RelationArray;      // 要素之间的关系列表(结构关系类型)
		public PointerControl FFPC;
		public PointerControl FSPC;

		public int Mileage;                          // 航道里程数
		// 最小显示比例尺
		public int ShowScale {
			 // Returns the first code 133 value as an int; a null array, no match or a failed
			 // conversion all give int.MaxValue.
			 get {
				 try {
					 if(Attr != null) {
						 foreach(FeatureAttribute a in Attr) {
							 if(a.Code == 133) return Convert.ToInt32(a.Value);
						 }
					 }
				 } catch {
				 }

				 return int.MaxValue;
			 }
		}

		// 水深(米)
		public double Depth
		{
			// A missing or unparseable code 174 yields 0, so a zero depth looks the same as no
			// depth.
			get
			{
				try {
					if(Attr != null) {
						foreach(FeatureAttribute a in Attr) {
							if(a.Code == 174) return Convert.ToDouble(a.Value);
						}
					}
				} catch {
				}

				return 0;
			}
		}

		// 水深范围(米)
		public Range DepthRange
		{
			// Min comes from code 87 and Max from code 88, with empty values skipped. A later
			// match overwrites an earlier one. If a conversion throws, scanning stops and the
			// range keeps only what was set before.
			get
			{
				Range r = new Range();

				try {
					if(Attr != null) {
						foreach(FeatureAttribute a in Attr) {
							if(a.Code == 87 && a.Value != "") r.Min = Convert.ToDouble(a.Value);
							if(a.Code == 88 && a.Value != "") r.Max = Convert.ToDouble(a.Value);
						}
					}
				} catch {
				}

				return r;
			}
		}

		// 特征所在区域
		public AreaRect AreaRect
		{
			get
			{
				AreaRect r = new AreaRect();
				// Collects the vector's own 2D points, the 2D points of every vector it points to,
				// and 3D points with the height dropped.
				List<Vector2DPoint> LL = new List<Vector2DPoint>();

				if (PointerArray != null)
				{
					foreach (FeaturePointer fp in PointerArray)
					{
						if (fp.LinkToVector == null) continue;

						Vector VS = fp.LinkToVector;
						if(VS.PointerArray != null)
						{
							// 构成矢量
							foreach (VectorPointer VP in VS.PointerArray)
							{
								if (VP.LinkToVector == null || VP.LinkToVector.SG2DData == null) continue;
								LL.AddRange(VP.LinkToVector.SG2DData);
							}
						}

						if (VS.SG2DData != null)
						{
							// 孤立点
							LL.AddRange(VS.SG2DData);
						}

						if (VS.SG3DData != null)
						{
							// 孤立点
							Vector3DPoint[] LLst = VS.SG3DData;
							for (int i = 0; i < LLst.Length; i++)
							{
								Vector3DPoint L = LLst[i];
								Vector2DPoint LP = new Vector2DPoint();
								LP.B = L.B; LP.L = L.L;
								LL.Add(LP);
							}
						}
					}
				}

				// With no points, the default rect is returned untouched.
				if (LL.Count <= 0) return r;

				// Seeding from the first point keeps the box correct for any coordinates, e.g.
				// (L=3,B=1) and (L=5,B=-2) give west 3, east 5, north 1, south -2.
				r.ToWest = r.ToEast = LL[0].L;
				r.ToNorth = r.ToSouth = LL[0].B;

				foreach (Vector2DPoint p in LL)
				{
					if (p.L > r.ToEast) r.ToEast = p.L;
					if (p.L < r.ToWest) r.ToWest = p.L;
					if (p.B > r.ToNorth) r.ToNorth = p.B;
					if (p.B < r.ToSouth) r.ToSouth = p.B;
				}

				return r;
			}
		}

		// 特征中心点
		public Vector2DPoint CenterPoint
		{
			 get
			 {
				 Vector2DPoint cp;

				 List<Vector2DPoint> LL = new List<Vector2DPoint>();               // 特征轮廓

				 if (PointerArray != null)
				 {
					 foreach (FeaturePointer fp in PointerArray)
					 {
						 Vector V = fp.LinkToVector;
						 if (V == null) continue;

						 // 组成矢量：起始节点、中间点、终止节点
						 List<Vector2DPoint> L = new List<Vector2DPoint>();

						 // Index 0 is taken as the start node and index 1 as the end node, and
						 // only the first 2D point of each is used.
						 if (V.PointerArray != null && V.PointerArray[0].LinkToVector != null)
						 {
							 L.Add(V.PointerArray[0].LinkToVector.SG2DData[0]);
						 }

						 if (V.SG2DData != null) L.AddRange(V.SG2DData);

						 if (V.PointerArray != null && V.PointerArray[1].LinkToVector != null)
						 {
							 L.Add(V.PointerArray[1].LinkToVector.SG2DData[0]);
						 }

						 // 反向
						 if (fp.Ornt == 2) L.Reverse();

						 LL.AddRange(L);
					 }
				 }

				 if (LL.Count == 0) return new Vector2DPoint();

				 // Point features use the first point; lines use the middle element, e.g. 7 points
				 // give index 3.
				 if (Type == FeatureType.Point) return LL[0];

				 if (Type == FeatureType.Line) return LL[LL.Count / 2];   // 返回线状物标的中点

				 // 闭合点移到末尾
				 List<Vector2DPoint> PointList = new List<Vector2DPoint>();
				 Vector2DPoint Open = null;

				 // Rings are matched by reference identity, so value-equal copies never close one.
				 // When the opening point reappears, it goes to the front of PointList and
				 // tracking restarts.
				 for (int i = 0; i < LL.Count; i++)
				 {
					 if (object.ReferenceEquals(Open, null))
					 {
						 Open = LL[i];
					 }
					 else if (object.ReferenceEquals(Open, LL[i]))
					 {
						 PointList.Insert(0, Open);
						 Open = null;
					 }
				 }

				 LL.AddRange(PointList);

				 // 多边形的重心
				 cp = AreaClip.PolygonCenterPt(LL.ToArray());

				 return cp;
			 }
		}
		

		public string Caption
		{
			get
			{
				// A code 301 value wins outright; otherwise the first code 116 value is used, or
				// an empty string if neither exists.
				string R = "";

				if(Attr == null) return string.Empty;

				foreach(FeatureAttribute a in Attr) {
					if(a.Code == 301) {
						R = a.Value;
						return R;
					}
				}

				foreach(FeatureAttribute a in Attr) {
					if(a.Code == 116) {
						R = a.Value;
						break;
					}
				}

				return R;
			}
		}
	}
}
