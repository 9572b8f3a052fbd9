/*
 * Adds AutoCAD commands to the drawing editor. SplineToPolyline lets the user pick arcs, circles,
 * ellipses, splines and lightweight polylines, then converts each one into a polyline in model
 * space. All of this happens in one transaction: each source object is erased and its replacement
 * is appended. Most of the other commands hand a LISP function name to Application.Invoke, and
 * FloorOp queues a command string instead. Two private helpers work on polyline vertices and arc
 * angles.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace ObraRix.Tool
{
    /// <summary>
    /// Holds no fields, so the commands share no state; each command looks up the active document
    /// when it runs.
    /// </summary>
    class GraphicTools
    {
        [CommandMethod("SplineToPolyline")]
        public void SplineToPolyline()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                // Model space is opened for write because replacement polylines are appended to
                // it; the last argument forces the open even when the owning layer is locked.
                BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false, true);
                // The OR group matches DXF entity names, so only LWPOLYLINE polylines are offered;
                // old-style POLYLINE entities are filtered out.
                TypedValue[] tvs = {
                                     new TypedValue((int)DxfCode.Operator,"<or"),
                                     new TypedValue((int)DxfCode.Start,"ARC"),
                                     new TypedValue((int)DxfCode.Start,"CIRCLE"),
                                     new TypedValue((int)DxfCode.Start,"ELLIPSE"),
                                     new TypedValue((int)DxfCode.Start,"SPLINE"),
                                     new TypedValue((int)DxfCode.Start,"LWPOLYLINE"),
                                     new TypedValue((int)DxfCode.Operator,"or>")
                                    };
                SelectionFilter filter = new SelectionFilter(tvs);
                PromptSelectionResult per = doc.Editor.GetSelection(filter);
                // On cancel or an empty pick the method returns before any change, and the
                // uncommitted transaction is discarded when disposed.
                if (per.Status != PromptStatus.OK)
                {
                    return;
                }
                SelectionSet ss = per.Value;
                foreach (SelectedObject so in ss)
                {
                    // Opened for write, and forced open on locked layers, because every branch
                    // below may erase the object.
                    Entity ent = trans.GetObject(so.ObjectId, OpenMode.ForWrite, false, true) as Entity;
                    if (ent is Polyline)
                    {
                        Polyline pl = ent as Polyline;
                        DBObjectCollection exploded = new DBObjectCollection();
                        // Explode fills the collection with new lines and arcs that are not in the
                        // database, leaving the source polyline intact until it is erased.
                        pl.Explode(exploded);
                        // A polyline that explodes into one piece or none is left untouched.
                        if (exploded.Count > 1)
                        {
                            // The pieces are copied into an array because JoinEntities takes an
                            // Entity array.
                            Entity[] segments = new Entity[exploded.Count];
                            for (int i = 0; i < exploded.Count; i++)
                            {
                                segments[i] = (Entity)exploded[i];
                            }
                            ent.Erase(true);
                            for (int i = 0; i < segments.Length; i++)
                            {
                                // Each exploded arc is replaced by the polyline built from its
                                // spline form, while line pieces stay as they are.
                                if (segments[i] is Arc)
                                {
                                    Arc arc = segments[i] as Arc;
                                    segments[i] = arc.Spline.ToPolyline(10) as Polyline;
                                }
                            }
                            // The new polyline takes the first piece's coordinate system so it
                            // lies in the same plane. The piece's start point is mapped into that
                            // system with the inverse matrix, and only its X and Y are kept as the
                            // seed vertex. JoinEntities then adds the pieces onto that vertex.
                            Polyline polyline1 = new Polyline();
                            polyline1.TransformBy(segments[0].Ecs);
                            Point3d point1 = ((Curve)segments[0]).StartPoint;
                            Point3d point_0 = point1.TransformBy(polyline1.Ecs.Inverse());
                            polyline1.AddVertexAt(0, new Point2d(point_0.X, point_0.Y), 0, 0, 0);
                            polyline1.JoinEntities(segments);
                            // The exploded pieces themselves are never appended; only the joined
                            // polyline is added to model space.
                            btr.AppendEntity(polyline1);
                            trans.AddNewlyCreatedDBObject(polyline1, true);
                        }
                    }
                    else if (ent is Spline)
                    {
                        // Asked once for every selected spline, since the prompt sits inside the
                        // selection loop. The prompt asks for the number of vertices for the
                        // polyline conversion.
                        PromptStringOptions _stringOptions = new PromptStringOptions("\n输入转化成多义线的顶点数量: ");
                        _stringOptions.AllowSpaces = false; //是否允许用户输入空格
                        PromptResult _promptResult = doc.Editor.GetString(_stringOptions);
                        // Returning here skips the commit, so disposing the transaction also drops
                        // the conversions already made for earlier objects in the selection.
                        if (_promptResult.Status != PromptStatus.OK)
                        {
                            return;
                        }
                        string str_Num = _promptResult.StringResult;
                        // Only plain digits pass: "12" is accepted, while "-3", "1.5" or "" fail.
                        // A failure shows a "please enter a number" alert and ends the command
                        // like a cancel.
                        string str_regex = @"^[0-9]+$";
                        if (!System.Text.RegularExpressions.Regex.IsMatch(str_Num, str_regex))
                        {
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("请输入数字");
                            return;
                        }
                        int vertexCount = int.Parse(str_Num);
                        // The count is cast to uint because that is the argument type passed to
                        // ToPolyline here.
                        uint SplinePlineNumber = (uint)vertexCount;
                        Spline sp = ent as Spline;
                        Polyline poly1 = sp.ToPolyline(SplinePlineNumber) as Polyline;
                        ent.Erase(true);
                        btr.AppendEntity(poly1);
                        trans.AddNewlyCreatedDBObject(poly1, true);
                    }
                    else if (ent is Arc)
                    {
                        Arc arc = ent as Arc;
                        // Arcs, circles and ellipses pass a fixed 10 to ToPolyline, where the
                        // spline branch passes the count the user typed.
                        Polyline arc_polyline = arc.Spline.ToPolyline(10) as Polyline;
                        ent.Erase(true);
                        btr.AppendEntity(arc_polyline);
                        trans.AddNewlyCreatedDBObject(arc_polyline, true);
                    }
                    else if (ent is Circle)
                    {
                        Circle circle = ent as Circle;
                        Polyline circle_polyline = circle.Spline.ToPolyline(10) as Polyline;
                        ent.Erase(true);
                        btr.AppendEntity(circle_polyline);
                        trans.AddNewlyCreatedDBObject(circle_polyline, true);
                    }
                    else if (ent is Ellipse)
                    {
                        Ellipse ellipse = ent as Ellipse;
                        Polyline ellipse_polyline = ellipse.Spline.ToPolyline(10) as Polyline;
                        ent.Erase(true);
                        btr.AppendEntity(ellipse_polyline);
                        trans.AddNewlyCreatedDBObject(ellipse_polyline, true);
                    }
                    else
                    {
                        // The alert asks for a curve or a polyline with curves; the loop then
                        // moves on to the next selected object.
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("请选择曲线或含有曲线的多义线！");
                    }
                }
                // Reached only when the loop ends without an early return, so the erasures and
                // appends are saved together or not at all.
                trans.Commit();
            }
        }
        DBObjectCollection GetSplitCurvesFromPolyline(
                Polyline poly)
        {
            // Collecting every vertex as a split point makes GetSplitCurves return one curve per
            // segment. For example, a three-vertex open polyline yields two curves.
            Point3dCollection pts = new Point3dCollection();
            for (int i = 0; i < poly.NumberOfVertices; i++)
            {
                pts.Add(poly.GetPoint3dAt(i));
            }
            return poly.GetSplitCurves(pts);
        }
        List<double> GetArcBulge(Arc arc, int n)
        {
            // The arc's sweep is end angle minus start angle, wrapped into a positive range. For
            // example, a start of 3π/2 and an end of π/2 give -π, which becomes π.
            double angle = arc.EndAngle - arc.StartAngle;
            if (angle < 0) angle += 2 * Math.PI;
            List<double> bulges = new List<double>();
            // The value 1f/n is a float, so the angle is scaled by a single-precision reciprocal.
            // With a sweep of π/2 and n = 2, the step is tan(π/4) = 1.
            double tan = Math.Tan(angle * (1f / n));
            // Entry i is i times the step, so the first entry is always 0. With n = 2 and a step
            // of 1 the list is [0, 1], and any n of zero or less gives an empty list.
            for (int i = 0; i < n; i++)
            {
                double x = i * tan;
                bulges.Add(x);
            }
            return bulges;
        }
        /// <summary>
        /// 批量插入饰面板
        /// </summary>
        [CommandMethod("INSERTPABP", CommandFlags.Modal)]
        public void InsertPabp()
        {
            // The text ResultBuffer names a LISP function, and Application.Invoke runs it inside
            // this command. The commands below repeat this pattern and differ only in the function
            // name.
            ResultBuffer rb = new ResultBuffer
            {
                new TypedValue((int)LispDataType.Text, "C:HLSPINSERTPABP")
            };
            // The LISP function receives no arguments beyond its own name.
            ResultBuffer result = Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(rb);

        }
        /// <summary>
        /// 生成楼层板
        /// </summary>
        [CommandMethod("FLOOROP",CommandFlags.Modal)]
        public void FloorOp()
        {
            // Unlike its neighbours, this command queues a command line instead of calling Invoke.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // The leading underscore and dot request the global, built-in command name, and the
            // trailing space acts as Enter. The queued text runs after this command returns, not
            // during it; the flags leave the document inactive, finish work in an inactive
            // document and echo the text.
            doc.SendStringToExecute("_.HLSPFLOOROP ", false, true, true);
        }
        /// <summary>
        /// 封头设计
        /// </summary>
        [CommandMethod("DRAWSB", CommandFlags.Modal)]
        public void DrawSb()
        {
            ResultBuffer rb = new ResultBuffer
            {
                new TypedValue((int)LispDataType.Text, "C:HLSPDRAWSB")
            };
            // Same Invoke pattern as InsertPabp with a different function name.
            ResultBuffer result = Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(rb);
        }
        /// <summary>
        /// 变构件图纸深化
        /// </summary>
        [CommandMethod("TRANSFORMHS", CommandFlags.Modal)]
        public void TransformHs()
        {
            ResultBuffer rb = new ResultBuffer
            {
                new TypedValue((int)LispDataType.Text, "C:HLSPTRANSFORMHS")
            };
            // Same Invoke pattern; the call runs synchronously before the command ends.
            ResultBuffer result = Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(rb);
        }
        /// <summary>
        /// 插入钢梁
        /// </summary>
        [CommandMethod("DRAWLW", CommandFlags.Modal)]
        public void DrawLw()
        {
            ResultBuffer rb = new ResultBuffer
            {
                new TypedValue((int)LispDataType.Text, "C:HLSPDRAWLW")
            };
            // Same Invoke pattern; the returned buffer is kept in a local only.
            ResultBuffer result = Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(rb);
        }
        /// <summary>
        /// 插入楼梯
        /// </summary>
        [CommandMethod("INSERTPP", CommandFlags.Modal)]
        public void InsertPp()
        {
            ResultBuffer rb = new ResultBuffer
            {
                new TypedValue((int)LispDataType.Text, "C:HLSPINSERTPP")
            };
            // Same Invoke pattern with its own function name.
            ResultBuffer result = Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(rb);
        }
        /// <summary>
        /// 预制板变构件
        /// </summary>
        [CommandMethod("SOLIDPRB", CommandFlags.Modal)]
        public void SolidPrb()
        {
            ResultBuffer rb = new ResultBuffer
            {
                new TypedValue((int)LispDataType.Text, "C:HLSPSOLIDPRB")
            };
            // Same Invoke pattern with its own function name.
            ResultBuffer result = Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(rb);
        }
        /// <summary>
        /// 沿线布柱子
        /// </summary>
        [CommandMethod("DRAWSSLW", CommandFlags.Modal)]
        public void DrawSslw()
        {
            ResultBuffer rb = new ResultBuffer
            {
                new TypedValue((int)LispDataType.Text, "C:HLSPDRAWSSLW")
            };
            // Same Invoke pattern with its own function name.
            ResultBuffer result = Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(rb);
        }
        /// <summary>
        /// 绘制立体砌块
        /// </summary>
        [CommandMethod("DRAWST", CommandFlags.Modal)]
        public void DrawSt()
        {
            ResultBuffer rb = new ResultBuffer
            {
                new TypedValue((int)LispDataType.Text, "C:HLSPDRAWST")
            };
            // Same Invoke pattern with its own function name.
            ResultBuffer result = Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(rb);
        }
        /// <summary>
        /// 插入弹簧吊
        /// </summary>
        [CommandMethod("INSERTSSC", CommandFlags.Modal)]
        public void InsertSsc()
        {
            ResultBuffer rb = new ResultBuffer
            {
                new TypedValue((int)LispDataType.Text, "C:HLSPINSERTSSC")
            };
            // Same Invoke pattern with its own function name.
            ResultBuffer result = Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(rb);
        }
        /// <summary>
        /// 一键删除板吊点
        /// </summary>
        [CommandMethod("DELETEPCP", CommandFlags.Modal)]
        public void DeletePcp()
        {
            ResultBuffer rb = new ResultBuffer
            {
                new TypedValue((int)LispDataType.Text, "C:HLSPDELETEPCP")
            };
            // Same Invoke pattern with its own function name.
            ResultBuffer result = Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(rb);
        }
        /// <summary>
        /// 板变构件
        /// </summary>
        [CommandMethod("PLATEBR", CommandFlags.Modal)]
        public void PlateBr()
        {
            ResultBuffer rb = new ResultBuffer
            {
                new TypedValue((int)LispDataType.Text, "C:HLSPPLATEBR")
            };
            // Same Invoke pattern with its own function name.
            ResultBuffer result = Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(rb);

        }
        /// <summary>
        /// 预制板开洞
        /// </summary>
        [CommandMethod("HOLLOWPRB", CommandFlags.Modal)]
        public void HollowPrb()
        {
            ResultBuffer rb = new ResultBuffer
            {
                new TypedValue((int)LispDataType.Text, "C:HLSPHOLLOWPRB")
            };
            // Same Invoke pattern with its own function name.
            ResultBuffer result = Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(rb);
        }
        /// <summary>
        /// 梁筋箍图纸深化
        /// </summary>
        [CommandMethod("DRAWBEAM", CommandFlags.Modal)]
        public void DrawBeam()
        {
            ResultBuffer rb = new ResultBuffer
            {
                new TypedValue((int)LispDataType.Text, "C:HLSPDRAWBEAM")
            };
            // Same Invoke pattern; this is the last command the class registers.
            ResultBuffer result = Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(rb);
        }
    }
}
