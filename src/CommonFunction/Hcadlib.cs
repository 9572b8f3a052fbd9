/*
 * Wraps AutoCAD .NET API calls on the drawing that was active when an instance was built. It
 * prompts the user for points, strings, numbers, entities and selection sets, and it creates
 * lines, arcs, circles, text, polylines, arrows, leader and elevation marks, and block references
 * in the current space. Each creation method opens its own transaction on that document's
 * database, builds the entity, and calls Createlayer to make sure the target layer exists before
 * assigning it. It then appends the entity and commits. The class also reads and writes entity
 * XData and named-dictionary Xrecords, creates or updates text styles, imports a block from a DWG
 * file and offsets a polyline.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data.OleDb;
using NPOI.HSSF.Record.CF;
using NPOI.DDF;

namespace ObraRix.CommonFunction
{
	/// <summary>
	/// Holds no state beyond the document and editor captured at construction, so one instance
	/// stays bound to that drawing even if the user switches documents later.
	/// </summary>
	internal class Hcadlib
	{
		public Hcadlib()
		{
			// A drawing must be open here, because the next line dereferences the active document
			// to get its editor.
			acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			acEd = acDoc.Editor;
		}
		/// <summary>
		/// Public and used by every method, so reassigning it redirects all of them except
		/// Selectssget, which keeps using acEd from the original document.
		/// </summary>
		public Document acDoc = null;
		private Autodesk.AutoCAD.EditorInput.Editor acEd = null;

		//命令行显示
		public void caddisplay(string str)
		{
			Editor ed = acDoc.Editor;
			// WriteMessage adds no line break, so callers append "\n" themselves, as Selectssget
			// does.
			ed.WriteMessage(str);
		}
		/// <summary>
		/// 获取用户输入的点
		/// </summary>
		/// <param name="optmessage">提示用户输入点</param>
		/// <returns></returns>
		public Point3d Getmypoint(string optmessage)
		{
			Database db = acDoc.Database;

			PromptPointResult pPtRes;
			PromptPointOptions pPtOpts = new PromptPointOptions("");
			pPtOpts.Message = optmessage;
			pPtRes = acDoc.Editor.GetPoint(pPtOpts);

			return pPtRes.Value;
		}
		/// <summary>
		/// 创建图层
		/// </summary>
		/// <param name="layername"></param>
		/// <param name="colorindex"></param>
		/// <returns></returns>
		public ObjectId Createlayer(string layername, short colorindex)
		{
			if (layername != null)
			{
				Database db = acDoc.Database;

				using (Transaction trans = db.TransactionManager.StartTransaction())
				{
					LayerTable LayTab;
					// The table is opened for read and upgraded to write only when a new record
					// has to be added.
					LayTab = trans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
					if (!LayTab.Has(layername))
					{
						LayerTableRecord Ltr = new LayerTableRecord();
						// The colour is applied only to a newly created layer; an existing layer
						// keeps its own colour and colorindex is ignored. Callers in this class
						// pass 0.
						Ltr.Color = Color.FromColorIndex(ColorMethod.ByAci, colorindex);
						Ltr.Name = layername;

						LayTab.UpgradeOpen();
						LayTab.Add(Ltr);
						trans.AddNewlyCreatedDBObject(Ltr, true);
					}
					trans.Commit();
					// Indexing after Commit returns the ObjectId for both the existing and the
					// freshly added layer, so the result is the same whichever branch ran.
					return LayTab[layername];
				}
			}
			else
			{
				return ObjectId.Null;
			}
		}
		/// <summary>
		/// 创建一条实体线
		/// </summary>
		/// <param name="pt1"></param>
		/// <param name="pt2"></param>
		/// <param name="layername"></param>
		/// <param name="colorindex"></param>
		public ObjectId Createline(Point3d pt1, Point3d pt2, string layername, short colorindex)
		{
			Database db = acDoc.Database;
			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				Line line = new Line(pt1, pt2);
				// The layer is created first because assigning a Layer name that is not in the
				// layer table fails. Createlayer starts its own transaction nested inside the open
				// one.
				if (layername != null)
				{
					Createlayer(layername, 0);
					line.Layer = layername;
				}

				line.ColorIndex = colorindex;//直线颜色索引值，ColorIndex 属性可以取 0~256之间的整数值，不区分大小写。可以取的值有：ByBlock（ 0）、ByLayer（ 256）、红（ 1）、黄（ 2）、绿（ 3）、青（ 4）、蓝（ 5）、洋红（6）和白（ 7）
				BlockTable bt;
				BlockTableRecord btr;
				bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
				// CurrentSpaceId puts the line in whichever space (model or paper) is current, not
				// always model space.
				btr = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;

				btr.AppendEntity(line);
				trans.AddNewlyCreatedDBObject(line, true);
				trans.Commit();

				// The ObjectId was assigned when the line was appended, so it remains valid after
				// the transaction is disposed.
				return line.ObjectId;
			}
		}

		/// <summary>
		/// 画箭头
		/// </summary>
		/// <param name="pt"></param>
		/// <param name="layername"></param>
		/// <param name="colorindex"></param>
		/// <param name="Closeflag"></param>
		/// <param name="rotateAngle"></param>
		/// <param name="direction"></param>
		public void CreateArrow(Point3d pt, string layername, short colorindex, bool Closeflag, double rotateAngle, bool direction)
		{
			Database db = acDoc.Database;

			// Unlike Createline and CreateText, this method locks the document first, so it can
			// modify the drawing when called outside a command, for example from a modeless
			// window.
			using (acDoc.LockDocument())
			{

				using (Transaction trans = db.TransactionManager.StartTransaction())
				{
					BlockTable bt;
					BlockTableRecord btr;
					bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
					btr = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;

					Matrix3d matrix = acDoc.Editor.CurrentUserCoordinateSystem;
					// The rotation below uses the current UCS Z axis, so the arrow turns in the
					// user's drawing plane rather than the WCS plane.
					CoordinateSystem3d coordinate = matrix.CoordinateSystem3d;

					if (!direction)
					{
						// For the opposite direction the angle is mirrored across the Y axis. For
						// example, rotateAngle 0 becomes π and π/6 becomes 5π/6.
						rotateAngle = Math.PI - rotateAngle;
					}

					Polyline objPolyArrow = new Polyline();
					// The arrow is built horizontally around pt, spanning 978 units from X−489 to
					// X+489, before it is rotated.
					objPolyArrow.AddVertexAt(0, new Point2d(pt.X - 489, pt.Y), 0, 0, 0);
					// The width arguments of vertex 1 apply to the 150-unit segment from X+339 to
					// X+489, which widens from 0 to 40.
					objPolyArrow.AddVertexAt(1, new Point2d(pt.X + 339, pt.Y), 0, 40, 0);
					// Vertex 2's widths (40 to 0) only take effect on the closing segment back to
					// vertex 0, which exists only when Closeflag is true.
					objPolyArrow.AddVertexAt(2, new Point2d(pt.X + 489, pt.Y), 0, 0, 40);

					// The rotation is centred on pt, so pt stays fixed as the midpoint of the
					// arrow's full length.
					objPolyArrow.TransformBy(Matrix3d.Rotation(rotateAngle, coordinate.Zaxis, pt));

					btr.AppendEntity(objPolyArrow);
					trans.AddNewlyCreatedDBObject(objPolyArrow, true);

					if (layername != null)
					{
						Createlayer(layername, 0);
						objPolyArrow.Layer = layername;
					}
					objPolyArrow.ColorIndex = colorindex;
					objPolyArrow.Closed = Closeflag;

					trans.Commit();

				}
			}
		}
		/// <summary>
		/// 创建单行文字
		/// </summary>
		/// <param name="pt">文字左下角对齐点</param>
		/// <param name="textstr">文字字符串</param>
		/// <param name="texth">文字高度</param>
		/// <param name="rotateAngle">文字旋转角度</param>
		/// <param name="layername">图层名字</param>
		/// <param name="colorindex">图层颜色</param>
		/// <returns></returns>
		public ObjectId CreateText(string textstr, Point3d pt, double texth, double rotateAngle, string layername, short colorindex)
		{
			Database db = acDoc.Database;

			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				BlockTable bt;
				BlockTableRecord btr;
				bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
				btr = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;

				DBText pText = new DBText();
				// No alignment is set, so Position is the left baseline point. The angle is taken
				// in radians.
				pText.Position = pt;
				pText.Height = texth;
				pText.TextString = textstr;
				pText.Rotation = rotateAngle;


				if (layername != null)
				{
					Createlayer(layername, 0);
					pText.Layer = layername;
				}
				pText.ColorIndex = colorindex;

				btr.AppendEntity(pText);
				trans.AddNewlyCreatedDBObject(pText, true);
				trans.Commit();
				return pText.ObjectId;
			}
		}
		/// <summary>
		/// 创建单行文字
		/// </summary>
		/// <param name="pt">文字底部中点对齐点</param>
		/// <param name="textstr">文字字符串</param>
		/// <param name="texth">文字高度</param>
		/// <param name="rotateAngle">文字旋转角度</param>
		/// <param name="layername">图层名字</param>
		/// <param name="colorindex">图层颜色</param>
		/// <returns></returns>
		public void CreateBCText(string textstr, Point3d pt, double texth, double rotateAngle, string layername, short colorindex, bool direction)
		{
			Database db = acDoc.Database;

			using (acDoc.LockDocument())
			{
				using (Transaction trans = db.TransactionManager.StartTransaction())
				{
					BlockTable bt;
					BlockTableRecord btr;
					bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
					btr = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;

					if (!direction)
					{
						// When direction is false, the angle becomes 2π − θ, which mirrors it
						// about the X axis. For example, π/6 becomes 11π/6.
						rotateAngle = 2 * Math.PI - rotateAngle;
					}

					DBText pText = new DBText();
					pText.HorizontalMode = TextHorizontalMode.TextCenter;	//修改文字的水平对齐位置
					pText.VerticalMode = TextVerticalMode.TextBottom;	//修改文字的垂直对齐位置
					// With a non-default alignment, AlignmentPoint rather than Position places the
					// text. Here pt is the bottom-centre anchor.
					pText.AlignmentPoint = pt;
					pText.Height = texth;
					pText.TextString = textstr;
					pText.Rotation = rotateAngle;

					if (layername != null)
					{
						Createlayer(layername, 0);
						pText.Layer = layername;
					}
					pText.ColorIndex = colorindex;

					btr.AppendEntity(pText);
					trans.AddNewlyCreatedDBObject(pText, true);
					trans.Commit();

				}
			}
		}
		/// <summary>
		/// 创建一个圆
		/// </summary>
		/// <param name="pt">圆心</param>
		/// <param name="rad"></param>
		/// <param name="layername"></param>
		/// <param name="colorindex"></param>
		/// <returns></returns>
		public ObjectId Createcircle(Point3d pt, double rad, string layername, short colorindex)
		{
			Database db = acDoc.Database;
			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				// The normal is always the WCS Z axis, regardless of the current UCS, unlike
				// CreateArrow, which uses the UCS Z axis.
				Circle circle = new Circle(pt, Vector3d.ZAxis, rad);

				if (layername != null)
				{
					Createlayer(layername, 0);
					circle.Layer = layername;
				}
				circle.ColorIndex = colorindex;
				BlockTable bt;
				BlockTableRecord btr;
				bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
				btr = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;

				btr.AppendEntity(circle);
				trans.AddNewlyCreatedDBObject(circle, true);
				trans.Commit();

				return circle.ObjectId;
			}
		}
		/// <summary>
		/// 创建一段圆弧
		/// </summary>
		/// <param name="pt">圆心</param>
		/// <param name="rad">半径</param>
		/// <param name="startang">起始角度</param>
		/// <param name="endang">结束角度</param>
		/// <param name="layername">图层名称</param>
		/// <param name="colorindex">颜色</param>
		/// <returns></returns>
		public ObjectId Createarc(Point3d pt, double rad, int startang, int endang, string layername, short colorindex)
		{
			Database db = acDoc.Database;
			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				BlockTable bt;
				BlockTableRecord btr;
				bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
				btr = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;

				// Arc angles are in radians, so the int parameters only allow whole radians. For
				// example, 0 and 3 give an arc of about 172°, counter-clockwise.
				Arc arc = new Arc(pt, rad, startang, endang);
				// SetDatabaseDefaults runs before the layer and colour are set, so those two
				// explicit values override the database defaults.
				arc.SetDatabaseDefaults();
				if (layername != null)
				{
					Createlayer(layername, 0);
					arc.Layer = layername;
				}
				arc.ColorIndex = colorindex;

				btr.AppendEntity(arc);
				trans.AddNewlyCreatedDBObject(arc, true);
				trans.Commit();

				return arc.ObjectId;
			}
		}
		/// <summary>
		/// 创建图块
		/// </summary>
		/// <param name="blockName">图块名称</param>
		/// <param name="postion">图块插入点</param>
		/// <param name="layername">图块所在图层</param>
		/// <param name="colorindex">图块颜色索引 默认ByLayer</param>
		/// <param name="scale">图块比例</param>
		/// <param name="rotateAngle">图块旋转角度</param>
		/// <param name="attNameValues">图块属性Tag,值组合</param>
		/// <returns></returns>
		public ObjectId Createblockreference(string blockName, Point3d postion, string layername, short colorindex, Autodesk.AutoCAD.Geometry.Scale3d scale, double rotateAngle, Dictionary<string, string> attNameValues)
		{

			Database db = acDoc.Database;
			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				BlockTable bt;
				bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
				// If the block definition does not exist, the method returns ObjectId.Null before
				// opening the current space for write.
				if (!bt.Has(blockName)) return ObjectId.Null;
				BlockTableRecord btr;
				btr = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
				BlockReference br;
				ObjectId btrId = bt[blockName];
				// The definition is read through the top transaction so its attribute definitions
				// can be enumerated below.
				BlockTableRecord blockTableRecord = btrId.GetObject(OpenMode.ForRead) as BlockTableRecord;
				br = new BlockReference(postion, bt[blockName]);
				br.ScaleFactors = scale;  //缩放
				br.Rotation = rotateAngle;    //角度
				if (layername != null)
				{
					Createlayer(layername, 0);
					br.Layer = layername;
				}
				br.ColorIndex = colorindex;
				btr.AppendEntity(br);
				// Attribute references are created only when the definition has attribute
				// definitions and a dictionary is supplied. Otherwise the reference is inserted
				// with no attributes.
				if (blockTableRecord.HasAttributeDefinitions && attNameValues != null)
				{
					foreach (ObjectId id in blockTableRecord)
					{
						AttributeDefinition attdef = id.GetObject(OpenMode.ForRead) as AttributeDefinition;
						if (attdef != null)
						{
							AttributeReference attribute = new AttributeReference();
							// This copies the definition's properties, transformed into the
							// reference's placement. The rotation and position are then set again
							// explicitly.
							attribute.SetAttributeFromBlock(attdef, br.BlockTransform);
							//代表文字现实的基线3dpoint，相当于是插入点
							//TextString的Position属性则是目标文字内容从哪开始，一般要用到TextString的宽度attributeref.GeometricExtents.MaxPoint.X-attributeref.GeometricExtents.MinPoint.X
							attribute.Rotation = attdef.Rotation;
							attribute.Position = attdef.Position.TransformBy(br.BlockTransform);
							// AdjustAlignment recomputes the alignment point for attributes that
							// are not left-aligned, so their text sits correctly at the new
							// position.
							attribute.AdjustAlignment(db);
							// The tag is upper-cased before lookup, so dictionary keys must be
							// upper-case to match. A tag with no entry keeps the default text from
							// its definition.
							if (attNameValues.ContainsKey(attdef.Tag.ToUpper()))
							{
								attribute.TextString = attNameValues[attdef.Tag.ToUpper()].ToString();
							}
							// The attribute is appended to the reference before being registered
							// with the transaction. db.TransactionManager registers it in the top
							// transaction, which is trans.
							br.AttributeCollection.AppendAttribute(attribute);
							db.TransactionManager.AddNewlyCreatedDBObject(attribute, true);

						}
					}
				}
				db.TransactionManager.AddNewlyCreatedDBObject(br, true);
				trans.Commit();
				return br.ObjectId;
			}

		}
		/// <summary>
		/// 获取指定类型图元的ObjectId
		/// </summary>
		/// <param name="message">提示用户选择图元</param>
		/// <param name="enttype">获取的图元类型</param>
		/// <returns></returns>
		public ObjectId Getentity(string message, Type enttype)
		{
			PromptEntityOptions prEntOpt = new PromptEntityOptions(message);
			// With a null type, any entity can be picked.
			if (enttype != null)
			{
				prEntOpt.SetRejectMessage("选择的图元类型不对，请重新选择" + enttype.ToString() + "类型图元\n");
				// The second argument asks for an exact class match, so subclasses of enttype are
				// rejected with the message above.
				prEntOpt.AddAllowedClass(enttype, true);
			}
			PromptEntityResult prEntRes = acDoc.Editor.GetEntity(prEntOpt);

			return prEntRes.ObjectId;
		}
		/// <summary>
		/// 获取用户输入的字符串
		/// </summary>
		/// <param name="message">提示</param>
		/// <returns></returns>
		public string Getstring(string message)
		{
			//输入文字内容
			PromptStringOptions pStrOpt = new PromptStringOptions(message);
			// Allowing spaces means a space does not end the input; only Enter does.
			pStrOpt.AllowSpaces = true;
			PromptResult pStrRes = acDoc.Editor.GetString(pStrOpt);
			return pStrRes.StringResult;
		}
		/// <summary>
		/// 获取用户输入的整数
		/// </summary>
		/// <param name="message"></param>
		/// <param name="defaultvalueflag"></param>
		/// <param name="defaultvalue"></param>
		/// <returns></returns>
		public int Getint(string message, bool defaultvalueflag, int defaultvalue)
		{
			PromptIntegerOptions optint = new PromptIntegerOptions(message);
			// The default is set only when the flag is true; otherwise the prompt offers no
			// default.
			if (defaultvalueflag)
			{
				optint.UseDefaultValue = defaultvalueflag;
				optint.DefaultValue = defaultvalue;
			}
			PromptIntegerResult getint = acDoc.Editor.GetInteger(optint);
			return getint.Value;
		}
		public double GetDouble(string message, bool defaultvalueflag, double defaultvalue)
		{
			PromptDoubleOptions optDouble = new PromptDoubleOptions(message);
			if (defaultvalueflag)
			{
				optDouble.UseDefaultValue = defaultvalueflag;
				optDouble.DefaultValue = defaultvalue;
			}
			PromptDoubleResult getDouble = acDoc.Editor.GetDouble(optDouble);
			return getDouble.Value;
		}
		/// <summary>
		/// 根据参数构建过滤器，获取选择集
		/// </summary>
		/// <param name="Selectstr">
		/// GetSelection 用户选择对象
		/// SelectAll 全选
		/// SelectCrossingPolygon 多边形交叉选对象
		/// SelectFence 栅栏选对象
		/// SelectCrossingWindow 以一方形矩阵选择对象
		/// SelectWindow 平行矩形对角线选择对象
		/// SelectPrevious 之前被选择的对象
		/// </param>
		/// <param name="ptCollection">用于构建栅栏选对象，选择对象的点</param>
		/// <param name="acTypValAr">用于构建选择过滤器，一组过滤条件</param>
		/// <returns></returns>
		public SelectionSet Selectssget(string Selectstr, Point3dCollection ptCollection, TypedValue[] acTypValAr)
		{
			SelectionFilter filter = null;
			// A null filter array means no filtering, and every object the mode picks is kept.
			if (acTypValAr != null)
			{
				filter = new SelectionFilter(acTypValAr);
			}
			PromptSelectionResult psr;
			// The mode is matched as an exact, case-sensitive string. An unknown mode returns null
			// without a prompt or a message.
			if (Selectstr == "GetSelection")
			{
				psr = acEd.GetSelection(filter);
			}
			else if (Selectstr == "SelectAll")
			{
				psr = acEd.SelectAll(filter);
			}
			else if (Selectstr == "SelectCrossingPolygon")
			{
				psr = acEd.SelectCrossingPolygon(ptCollection, filter);
			}
			else if (Selectstr == "SelectFence")
			{
				psr = acEd.SelectFence(ptCollection, filter);
			}
			else if (Selectstr == "SelectWindowPolygon")
			{
				// SelectWindowPolygon is accepted here even though the summary above does not list
				// it. Like the fence and crossing-polygon modes, it needs ptCollection to be
				// non-null.
				psr = acEd.SelectWindowPolygon(ptCollection, filter);
			}
			else if (Selectstr == "SelectCrossingWindow")
			{
				// The window modes read only the first two points, as opposite corners, so
				// ptCollection must contain at least two.
				Point3d pt1 = ptCollection[0];
				Point3d pt2 = ptCollection[1];
				psr = acEd.SelectCrossingWindow(pt1, pt2, filter);
			}
			else if (Selectstr == "SelectWindow")
			{
				Point3d pt1 = ptCollection[0];
				Point3d pt2 = ptCollection[1];
				psr = acEd.SelectWindow(pt1, pt2, filter);
			}
			else if (Selectstr == "SelectPrevious")
			{
				// SelectPrevious takes no filter or points, so acTypValAr and ptCollection are
				// ignored for this mode.
				psr = acEd.SelectPrevious();
			}
			else
			{
				return null;
			}
			// A non-OK status, such as a cancelled prompt or an empty result, prints a count of 0
			// and returns null, so callers must test for null.
			if (psr.Status == PromptStatus.OK)
			{
				SelectionSet ss = psr.Value;
				caddisplay("Number of objects selected: " + ss.Count.ToString() + "\n");
				return ss;
			}
			else
			{
				caddisplay("Number of objects selected 0 \n");
				return null;
			}
		}
		/// <summary>
		/// 创建多段线
		/// </summary>
		/// <param name="pointcollection"></param>
		/// <param name="layername"></param>
		/// <param name="colorindex"></param>
		/// <param name="width"></param>
		/// <param name="Closeflag"></param>
		/// <returns></returns>
		public ObjectId CreatePolyline(Point3dCollection pointcollection, string layername, short colorindex, double width, bool Closeflag)
		{
			Database db = acDoc.Database;

			using (acDoc.LockDocument())
			{

				using (Transaction trans = db.TransactionManager.StartTransaction())
				{
					BlockTable bt;
					BlockTableRecord btr;
					bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
					btr = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;

					Polyline pLine = new Polyline();
					for (int i = 0; i < pointcollection.Count; i++)
					{
						// Only X and Y are used, so the Z values of the input points are dropped
						// and each vertex is added with zero bulge and zero width.
						pLine.AddVertexAt(i, new Point2d(pointcollection[i].X, pointcollection[i].Y), 0, 0, 0);
					}

					btr.AppendEntity(pLine);
					trans.AddNewlyCreatedDBObject(pLine, true);
					// ConstantWidth is applied after creation and gives every segment the same
					// width.
					pLine.ConstantWidth = width;

					if (layername != null)
					{
						Createlayer(layername, 0);
						pLine.Layer = layername;
					}
					pLine.ColorIndex = colorindex;
					pLine.Closed = Closeflag;

					trans.Commit();
					return pLine.ObjectId;
				}
			}
		}
		/// <summary>
		/// 返回一个ACAD图元的外侧四个点
		/// </summary>
		/// <param name="myobjectid"></param>
		/// <returns></returns>
		public Extents3d Getmaxandminpoint(ObjectId myobjectid)
		{
			Database db = acDoc.Database;
			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				Entity ent = trans.GetObject(myobjectid, OpenMode.ForRead) as Entity;

				// The extents are read before the transaction ends uncommitted. For a read-only
				// open, this has no effect on the drawing. Extents3d holds only the minimum and
				// maximum corners.
				return ent.GeometricExtents;
			}
		}
		/// <summary>
		/// 给实体添加扩展属性数据
		/// </summary>
		/// <param name="objid">对象ID</param>
		/// <param name="resBuf">扩展属性数据，第一个必须是应用程序名</param>
		/// <returns></returns>
		public bool SetEntityXdata(ObjectId objid, ResultBuffer resBuf)
		{
			string appname = null;
			TypedValue[] aa = resBuf.AsArray();
			// The first 1001 (application name) entry names the application. Without one, the
			// method returns false before opening anything.
			for (int i = 0; i < aa.GetLength(0); i++)
			{
				if (aa[i].TypeCode == (int)DxfCode.ExtendedDataRegAppName)
				{
					appname = aa[i].Value.ToString();
					break;
				}
			}
			if (appname == null)
			{
				return false;   //应用符号注册为空字符串
			}
			Database db = acDoc.Database;
			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				Entity ent = trans.GetObject(objid, OpenMode.ForWrite) as Entity;
				// The application name must be registered in the RegApp table before XData
				// carrying it can be assigned to an entity.
				RegAppTable regTable = trans.GetObject(db.RegAppTableId, OpenMode.ForWrite) as RegAppTable;

				// 注册应用程序名
				if (!regTable.Has(appname))
				{
					RegAppTableRecord regTableRecord = new RegAppTableRecord();
					regTableRecord.Name = appname;
					regTable.Add(regTableRecord);
					trans.AddNewlyCreatedDBObject(regTableRecord, true);
				}

				// 将扩展属性添加到块参照
				ent.XData = resBuf;
				trans.Commit();
			}
			return true;
		}
		/// <summary>
		/// 获取实体的扩展属性数据
		/// </summary>
		/// <param name="objid"></param>
		/// <returns></returns>
		public TypedValue[] GetEntityXdata(ObjectId objid)
		{
			Database db = acDoc.Database;
			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				Entity ent = trans.GetObject(objid, OpenMode.ForWrite) as Entity;
				// XData returns the data of every registered application on the entity, not just
				// one.
				ResultBuffer resBufx = ent.XData;
				trans.Commit();
				if (resBufx != null)
				{
					return resBufx.AsArray();
				}
				else
				{
					return null;
				}
			}
		}
		/// <summary>
		/// 将扩展属性值写到自定义Object中
		/// </summary>
		/// <param name="resBuf"></param>
		public void WriteselfDictionary(string dictname, ResultBuffer resBuf)
		{
			Database db = acDoc.Database;
			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				DBDictionary acNod = trans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite) as DBDictionary;
				Xrecord xRec = new Xrecord();
				xRec.Data = resBuf;
				// SetAt under an existing key makes that key refer to this new Xrecord, so
				// repeated calls overwrite the entry.
				acNod.SetAt(dictname, xRec);
				trans.AddNewlyCreatedDBObject(xRec, true);
				trans.Commit();
			}
		}
		/// <summary>
		/// 读取自定义字典的中记录
		/// </summary>
		/// <param name="dictname">字典名</param>
		/// <returns></returns>
		public TypedValue[] ReadselfDictionary(string dictname)
		{
			Database db = acDoc.Database;
			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				DBDictionary acNod = trans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite) as DBDictionary;
				// A missing key returns null, and so does an entry whose Xrecord has no data.
				if (acNod.Contains(dictname))
				{
					ObjectId tagid = acNod.GetAt(dictname);
					Xrecord xRec = trans.GetObject(tagid, OpenMode.ForRead) as Xrecord;
					ResultBuffer resbuf = xRec.Data;
					trans.Commit();
					if (resbuf != null)
					{
						return resbuf.AsArray();
					}
					else
					{
						return null;
					}
				}
				else
				{
					return null;
				}

			}
		}
		/// <summary>
		/// 读取自定义字典的中记录通过组码
		/// </summary>
		/// <param name="dictname"></param>
		/// <param name="noDxfcode"></param>
		/// <returns></returns>
		public object ReadselfDictionarybydxfcode(string dictname, int noDxfcode)
		{
			Database db = acDoc.Database;
			object result = null;
			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				DBDictionary acNod = trans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite) as DBDictionary;
				if (acNod.Contains(dictname))
				{
					ObjectId tagid = acNod.GetAt(dictname);
					Xrecord xRec = trans.GetObject(tagid, OpenMode.ForRead) as Xrecord;
					// Only the first value with a matching type code is returned. If no entry has
					// that code, the result stays null.
					foreach (TypedValue item in xRec.Data)
					{
						if (item.TypeCode == noDxfcode)
						{
							result = item.Value;
							break;
						}
					}
					return result;
				}
				else
				{
					return null;
				}

			}
		}
		/// <summary>
		/// 设置字体样式
		/// </summary>
		/// <param name="textstylename"></param>
		/// <param name="fontname"></param>
		/// <param name="bigfontname"></param>
		/// <param name="widthscale"></param>
		/// <param name="textsize"></param>
		/// <returns></returns>
		public ObjectId CreateTextStyle(string textstylename, string fontname, string bigfontname, double widthscale, double textsize)
		{
			Database db = acDoc.Database;
			// A default ObjectId is ObjectId.Null. This is the value returned if neither branch
			// assigns Id.
			ObjectId Id = new ObjectId();
			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				TextStyleTable textStyleTable = trans.GetObject(db.TextStyleTableId, OpenMode.ForWrite) as TextStyleTable;
				TextStyleTableRecord textStyleTableRecord = new TextStyleTableRecord();
				if (!textStyleTable.Has(textstylename))
				{

					textStyleTableRecord.Name = textstylename;
					textStyleTableRecord.FileName = fontname;
					if (bigfontname != null)
					{
						textStyleTableRecord.BigFontFileName = bigfontname;
					}
					// For a new style, a zero or negative size or width is skipped, so the record
					// keeps its default value.
					if (textsize > 0)
					{
						textStyleTableRecord.TextSize = textsize;
					}
					if (widthscale > 0)
					{
						textStyleTableRecord.XScale = widthscale;
					}
					Id = textStyleTable.Add(textStyleTableRecord);
					trans.AddNewlyCreatedDBObject(textStyleTableRecord, true);
				}
				else
				{
					// For an existing style, the records are scanned by name and each one is
					// opened for write until the match is found.
					foreach (var item in textStyleTable)
					{
						textStyleTableRecord = item.GetObject(OpenMode.ForWrite) as TextStyleTableRecord;
						if (textStyleTableRecord.Name == textstylename)
						{
							Id = item;
							textStyleTableRecord.FileName = fontname;
							// Unlike the new-style branch, the big font and text size are written
							// unconditionally here. A null big font or a size of 0 therefore
							// replaces the current values.
							textStyleTableRecord.BigFontFileName = bigfontname;
							textStyleTableRecord.TextSize = textsize;
							if (widthscale > 0)
							{
								textStyleTableRecord.XScale = widthscale;
							}
							break;
						}
					}
				}

				trans.Commit();

			}
			return Id;
		}
		/// <summary>
		/// 查找并插入块
		/// </summary>
		/// <param name="blocknamepath">图块路径</param>
		/// <param name="iscover">当前图块已存在时是否替换</param>
		/// <param name="iscreat"></param>
		public void Searchandinsertblk(string blocknamepath, bool iscover, bool iscreat)
		{
			Database dbCur = acDoc.Database;
			Point3d insPatt = new Point3d(0, 0, 0);
			// The side database is created without a default drawing and without a document, so it
			// serves only as a source for Insert.
			using (Database db = new Database(false, true))
			{
				db.ReadDwgFile(blocknamepath, FileShare.Read, true, null);
				// CloseInput(true) loads the whole file into memory and releases it before the
				// current drawing is changed.
				db.CloseInput(true);

				using (acDoc.LockDocument())
				{

					using (Transaction trans = dbCur.TransactionManager.StartTransaction())
					{
						// The block name comes from the file name. For example, a path ending in
						// Door.dwg gives the name "Door".
						string name = Path.GetFileNameWithoutExtension(blocknamepath);
						BlockTable bTable = trans.GetObject(dbCur.BlockTableId, OpenMode.ForRead) as BlockTable;
						// There are three cases. If the block exists and iscover is true, it is
						// redefined from the file. If it is missing, it is added. If it exists and
						// iscover is false, nothing happens, not even a reference when iscreat is
						// true.
						if (bTable.Has(name) & iscover)
						{
							// Insert builds a block definition named name from the source
							// drawing's model space. When the name already exists, the definition
							// is replaced.
							ObjectId BlkRef = acDoc.Database.Insert(name, db, false);
							if (iscreat)
							{
								BlockTableRecord space = trans.GetObject(dbCur.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
								// The reference is placed at the WCS origin with no scale or
								// rotation set.
								using (BlockReference blockRef = new BlockReference(insPatt, BlkRef))
								{
									space.AppendEntity(blockRef);
									trans.AddNewlyCreatedDBObject(blockRef, true);
								}
							}
						}
						else if (!bTable.Has(name))
						{
							ObjectId BlkRef = acDoc.Database.Insert(name, db, false);
							if (iscreat)
							{
								BlockTableRecord space = trans.GetObject(dbCur.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
								using (BlockReference blockRef = new BlockReference(insPatt, BlkRef))
								{
									space.AppendEntity(blockRef);
									trans.AddNewlyCreatedDBObject(blockRef, true);

								}
							}
						}
						trans.Commit();

					}
				}

			}
		}
		/// <summary>
		/// 插入点画引线标注
		/// </summary>
		/// <param name="pt"></param>
		/// <param name="layerNametxt"></param>
		/// <param name="layerNamepl"></param>
		/// <param name="colorindex"></param>
		/// <param name="textstr"></param>
		/// <param name="direction"></param>
		public void CreateDimension(Point3d pt, string layerNametxt, string layerNamepl, short colorindex, string textstr, bool direction)
		{
			Database db = acDoc.Database;

			using (acDoc.LockDocument())
			{

				using (Transaction trans = db.TransactionManager.StartTransaction())
				{
					BlockTable bt;
					BlockTableRecord btr;
					bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
					btr = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;

					Polyline objPolyArrow = new Polyline();
					DBText objDBText = new DBText();
					// The leader starts at pt, runs diagonally at 45° for 385 units in X and Y,
					// then runs 546 units horizontally to X±931 at Y+385.
					objPolyArrow.AddVertexAt(0, new Point2d(pt.X, pt.Y), 0, 0, 0);
					if (direction)
					{
						// When direction is true, the leader goes to the right of pt; when false,
						// the same shape is mirrored to the left.
						objPolyArrow.AddVertexAt(1, new Point2d(pt.X + 385, pt.Y + 385), 0, 0, 0);
						objPolyArrow.AddVertexAt(2, new Point2d(pt.X + 931, pt.Y + 385), 0, 0, 0);
						// 设置文本对齐模式：TextCenter 文本水平中对齐模式（0：左对齐；1：居中；2：右对齐）
						objDBText.HorizontalMode = TextHorizontalMode.TextCenter;
						// 设置文本对齐基点
						objDBText.AlignmentPoint = new Point3d(pt.X + 666, pt.Y + 500, 0);
					}
					else
					{
						objPolyArrow.AddVertexAt(1, new Point2d(pt.X - 385, pt.Y + 385), 0, 0, 0);
						objPolyArrow.AddVertexAt(2, new Point2d(pt.X - 931, pt.Y + 385), 0, 0, 0);
						objDBText.HorizontalMode = TextHorizontalMode.TextCenter;
						// The centre-aligned text is anchored at X±666, Y+500, which places it
						// above the horizontal part of the leader.
						objDBText.AlignmentPoint = new Point3d(pt.X - 666, pt.Y + 500, 0);
					}


					btr.AppendEntity(objPolyArrow);
					trans.AddNewlyCreatedDBObject(objPolyArrow, true);
					objPolyArrow.ConstantWidth = 0;

					if (layerNamepl != null)
					{
						Createlayer(layerNamepl, 0);
						objPolyArrow.Layer = layerNamepl;
					}
					objPolyArrow.ColorIndex = colorindex;
					objPolyArrow.Closed = false;

					// The text height is fixed at 180 and the text colour at 7. Only the leader
					// uses the colorindex parameter.
					objDBText.Height = 180;   //文本高度
					objDBText.TextString = textstr;   //文本内容
					objDBText.Rotation = 0;   //文本旋转角度
					objDBText.ColorIndex = 7;


					if (layerNametxt != null)
					{
						Createlayer(layerNametxt, 0);
						objDBText.Layer = layerNametxt;
					}


					btr.AppendEntity(objDBText);
					trans.AddNewlyCreatedDBObject(objDBText, true);

					trans.Commit();
				}
			}

		}
		/// <summary>
		/// 插入点画标高
		/// </summary>
		/// <param name="pt"></param>
		/// <param name="layerNametxt"></param>
		/// <param name="layerNamepl"></param>
		/// <param name="elevation"></param>
		/// <param name="direction"></param>
		public void CreateElevation(Point3d pt, string layerNametxt, string layerNamepl, double elevation, bool direction)
		{
			Database db = acDoc.Database;

			using (acDoc.LockDocument())
			{

				using (Transaction trans = db.TransactionManager.StartTransaction())
				{
					BlockTable bt;
					BlockTableRecord btr;
					bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
					btr = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;

					Polyline objPolyArrow = new Polyline();
					DBText objDBText = new DBText();
					string Ele = "";

					// The polyline traces a horizontal line from pt, then a triangle whose apex is
					// at X∓350 on pt's level, whose top edge is 300 wide at Y+150, and whose top
					// line is extended to X∓982.5. Some segments are traced twice.
					objPolyArrow.AddVertexAt(0, new Point2d(pt.X, pt.Y), 0, 0, 0);
					if (direction)
					{
						// When direction is true, the mark is drawn to the left of pt; when false,
						// it is mirrored to the right.
						objPolyArrow.AddVertexAt(1, new Point2d(pt.X - 500, pt.Y), 0, 0, 0);
						objPolyArrow.AddVertexAt(2, new Point2d(pt.X - 350, pt.Y), 0, 0, 0);
						objPolyArrow.AddVertexAt(3, new Point2d(pt.X - 500, pt.Y + 150), 0, 0, 0);
						objPolyArrow.AddVertexAt(4, new Point2d(pt.X - 982.5, pt.Y + 150), 0, 0, 0);
						objPolyArrow.AddVertexAt(5, new Point2d(pt.X - 200, pt.Y + 150), 0, 0, 0);
						objPolyArrow.AddVertexAt(6, new Point2d(pt.X - 350, pt.Y), 0, 0, 0);
						// 设置文本对齐模式：TextCenter 文本水平中对齐模式（0：左对齐；1：居中；2：右对齐）
						objDBText.HorizontalMode = TextHorizontalMode.TextCenter;
						// 设置文本对齐基点
						objDBText.AlignmentPoint = new Point3d(pt.X - 600, pt.Y + 265, 0);
					}
					else
					{
						objPolyArrow.AddVertexAt(1, new Point2d(pt.X + 500, pt.Y), 0, 0, 0);
						objPolyArrow.AddVertexAt(2, new Point2d(pt.X + 350, pt.Y), 0, 0, 0);
						objPolyArrow.AddVertexAt(3, new Point2d(pt.X + 500, pt.Y + 150), 0, 0, 0);
						objPolyArrow.AddVertexAt(4, new Point2d(pt.X + 982.5, pt.Y + 150), 0, 0, 0);
						objPolyArrow.AddVertexAt(5, new Point2d(pt.X + 200, pt.Y + 150), 0, 0, 0);
						objPolyArrow.AddVertexAt(6, new Point2d(pt.X + 350, pt.Y), 0, 0, 0);
						objDBText.HorizontalMode = TextHorizontalMode.TextCenter;
						objDBText.AlignmentPoint = new Point3d(pt.X + 600, pt.Y + 265, 0);
					}
					btr.AppendEntity(objPolyArrow);
					trans.AddNewlyCreatedDBObject(objPolyArrow, true);
					objPolyArrow.ConstantWidth = 0;

					if (layerNamepl != null)
					{
						Createlayer(layerNamepl, 0);
						objPolyArrow.Layer = layerNamepl;
					}
					objPolyArrow.ColorIndex = 3;
					objPolyArrow.Closed = false;
					// The elevation is printed with three decimals and an explicit sign. For
					// example, 3.5 gives "+3.500" and −0.5 gives "-0.500".
					if (elevation > 0)
					{
						Ele = "+" + elevation.ToString("f3");
					}
					else if (elevation < 0)
					{
						Ele = elevation.ToString("f3");
					}
					else
					{
						// %%P is the AutoCAD control code for ±, so zero is displayed as ±0.000.
						Ele = "%%P0.000";
					}
					objDBText.Height = 180;   //文本高度
					objDBText.TextString = Ele;   //文本内容
					objDBText.Rotation = 0;   //文本旋转角度
					objDBText.ColorIndex = 7;



					if (layerNametxt != null)
					{
						Createlayer(layerNametxt, 0);
						objDBText.Layer = layerNametxt;
					}

					btr.AppendEntity(objDBText);
					trans.AddNewlyCreatedDBObject(objDBText, true);

					trans.Commit();
				}
			}
		}
		/// <summary>
		/// 内偏移封闭的pellyline
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="acPoly"></param>
		/// <param name="distance"></param>
		/// <returns></returns>
		public ObjectId OffsetObject(ObjectId obj, Polyline acPoly, int distance)
		{
			using (acDoc.LockDocument())
			{
				Database db = acDoc.Database;

				using (Transaction trans = db.TransactionManager.StartTransaction())
				{
					BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
					// The offset result always goes to model space, unlike the other methods,
					// which use the current space.
					BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
					// acPoly 被偏移的对象， distance为偏移量
					DBObjectCollection acDbColl = acPoly.GetOffsetCurves(distance);
					// Only the first curve in the collection is kept and added to the drawing. If
					// GetOffsetCurves returns several curves, the rest are never added, and the
					// cast fails if the first one is not a Polyline.
					Polyline o = (Polyline)acDbColl[0];
					btr.AppendEntity(o);
					trans.AddNewlyCreatedDBObject(o, true);
					trans.Commit();
					return o.ObjectId;
				}


			}
		}
	}
}
