/*
 * Does two-dimensional line geometry on AutoCAD points, built on the general form Ax+By+C=0. The
 * coefficient builders turn two points, or a Line's endpoints, into A, B and C. The distance and
 * perpendicular-foot routines use these coefficients and treat A and B both zero (coincident
 * endpoints) as invalid. Z is ignored throughout, so a 3D line is handled as its projection onto
 * the XY plane. Other helpers classify the sign of a line's slope, convert between radians and
 * degrees, and test whether a point's curve parameter lies between the curve's start and end
 * parameters.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace ObraRix.CommonFunction
{
    /// <summary>
    /// 直线表达式A、B、C的结构体
    /// </summary>
    public struct LineExpressionParams
    {
        public double A { get; set; }
        public double B { get; set; }
        public double C { get; set; }

        public LineExpressionParams(double a, double b, double c)
        {
            A = a;
            B = b;
            C = c;
        }
    }

    public class MathComFun
    {
        /// <summary>
        /// 根据两点求直线的表达式的A、B、C
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static LineExpressionParams GetLineExpressionParams(Point3d p1, Point3d p2)
        {
            // Example: p1 (0,0) and p2 (2,2) give A=2, B=-2, C=0, that is 2x-2y=0, the line y=x.
            // The coefficients are not normalised, so they grow with segment length.
            return new LineExpressionParams
            {
                A = p2.Y - p1.Y,
                B = p1.X - p2.X,
                C = p2.X * p1.Y - p1.X * p2.Y,
            };
        }

        /// <summary>
        /// 根据直线求直线的表达式的A、B、C
        /// </summary>
        /// <param name="line">线段</param>
        /// <returns>线段的直线表达式结构体</returns>
        public static LineExpressionParams GetLineExpressionParams(Line line)
        {
            if (line != null)
            {
                // 求解直线AB的直线表达式的A、B、C
                // (Y2-Y1)x+(X1-X2)y+X2*Y1-X1*Y2=0
                // AX+BY+C=0；直线表达式为此
                return new LineExpressionParams
                {
                    A = line.EndPoint.Y - line.StartPoint.Y,
                    B = line.StartPoint.X - line.EndPoint.X,
                    C = line.EndPoint.X * line.StartPoint.Y - line.StartPoint.X * line.EndPoint.Y,
                };
            }
            else
            {
                // A null line gives all-zero coefficients, which the callers below treat as the
                // invalid case.
                return new LineExpressionParams(0, 0, 0);
            }
        }

        /// <summary>
        /// 获取点在线的最短距离;线的表达式Ax+By+C=0，最短距离d=|A*x0+B*y0+C|/√(A²+B²)
        /// </summary>
        /// <param name="p">点坐标</param>
        /// <param name="p1">线的起点坐标</param>
        /// <param name="p2">线的终点坐标</param>
        /// <returns>点到线的最短距离，两点重合时返回-1</returns>
        public static double GetMinDistancePToL(Point3d p, Point3d p1, Point3d p2)
        {
            LineExpressionParams lineParams = GetLineExpressionParams(p1, p2);
            // Coincident endpoints give A=B=0, which would divide by zero, so -1 marks the result
            // invalid; a real distance is never negative.
            if (lineParams.A == 0 && lineParams.B == 0)
            {
                return -1;
            }

            // Example: for the line through (0,0) and (2,2), A=2, B=-2, C=0, so p (2,0) gives
            // |4|/√8 ≈ 1.414. This is the distance to the infinite line, so points beyond the
            // endpoints are measured to its extension.
            return Math.Abs(lineParams.A * p.X + lineParams.B * p.Y + lineParams.C) / Math.Sqrt(Math.Pow(lineParams.A, 2) + Math.Pow(lineParams.B, 2));
        }

        /// <summary>
        /// 求点在线的最短距离;线的表达式Ax+By+C=0，最短距离d=|A*x0+B*y0+C|/√(A²+B²)
        /// </summary>
        /// <param name="p">点坐标</param>
        /// <param name="line">直线</param>
        /// <returns>点到线的最短距离，无效时返回-1</returns>
        public static double GetMinDistancePToL(Point3d p, Line line)
        {
            if (line != null)
            {
                LineExpressionParams lineParams = GetLineExpressionParams(line);

                if(lineParams.A == 0 && lineParams.B == 0)
                {
                    return -1;
                }

                return Math.Abs(lineParams.A * p.X + lineParams.B * p.Y + lineParams.C) / Math.Sqrt(Math.Pow(lineParams.A, 2) + Math.Pow(lineParams.B, 2));
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// 判断线是否在第1、3象限
        /// </summary>
        /// <param name="line">线</param>
        /// <returns></returns>
        public static bool IsInI_IIIQuadrant(Line line)
        {
            // The product of the x and y differences is positive when both change in the same
            // direction, that is, a rising slope. A horizontal or vertical line gives zero and
            // fails both this test and IsInII_IVQuadrant.
            if ((line.StartPoint.X - line.EndPoint.X) * (line.StartPoint.Y - line.EndPoint.Y) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断线是否在第2、4象限
        /// </summary>
        /// <param name="line">线</param>
        /// <returns></returns>
        public static bool IsInII_IVQuadrant(Line line)
        {
            if ((line.StartPoint.X - line.EndPoint.X) * (line.StartPoint.Y - line.EndPoint.Y) < 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 弧度转角度
        /// </summary>
        /// <param name="radian">弧度</param>
        /// <returns>角度</returns>
        public static double RadianToAngle(double radian)
        {
            // Example: π/2 radians gives 90.
            return (radian / Math.PI) * 180;
        }

        /// <summary>
        /// 角度转弧度
        /// </summary>
        /// <param name="angle">角度</param>
        /// <returns>弧度</returns>
        public static double AngleToRadian(double angle)
        {
            return (angle / 180) * Math.PI;
        }



        /// <summary>
        /// 判定某点落在某线的垂足
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static bool GetDropFoot(Point3d pt, Line line, out Point3d dropPt)
        {
            dropPt = default(Point3d);

            // 获取线的参数A、B、C，原直线方程Ax+By+C=0
            if (line != null)
            {
                LineExpressionParams lineParams = GetLineExpressionParams(line);
                if (lineParams.A == 0 && lineParams.B == 0)
                {
                    return false;
                }

                // 判断给的这个点是否在线上，在线上求出的垂足就是它本身。
                if (lineParams.A * pt.X + lineParams.B * pt.Y + lineParams.C == 0)
                {
                    dropPt = pt;
                }
                else
                {
                    // 求垂足坐标，垂直线表达式(B*X - A*Y + A*Y0 - B*X0 = 0)
                    double resultPointX = (Math.Pow(lineParams.B, 2) * pt.X - lineParams.A * lineParams.B * pt.Y - lineParams.A * lineParams.C) / (Math.Pow(lineParams.A, 2) + Math.Pow(lineParams.B, 2));
                    double resultPointY = (-lineParams.A * lineParams.B * pt.X + Math.Pow(lineParams.A, 2) * pt.Y - lineParams.B * lineParams.C) / (Math.Pow(lineParams.A, 2) + Math.Pow(lineParams.B, 2));
                    // The computed foot always has Z 0, while the on-line branch keeps pt's own Z.
                    dropPt = new Point3d(resultPointX, resultPointY, 0);
                }
                // True means a foot was found on the infinite line, whether or not it lies between
                // the endpoints.
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 判断一个点是否在线段上(不在XY平面内视为错误)
        /// </summary>
        /// <param name="pt">点</param>
        /// <param name="curve">曲线</param>
        /// <returns>在曲线上返回true，不在曲线上返回false</returns>
        public static bool IsPointOnLine(Point3d pt, Curve curve)
        {
            if (null == curve)
                throw new System.ArgumentNullException("curve");

            // 取直线上的两个端点
            double param1 = curve.GetParameterAtPoint(curve.StartPoint);
            double param2 = curve.GetParameterAtPoint(curve.EndPoint);

            // 测试点1（不在曲线上的点取参数会抛出异常，视为不在线上）
            double param;
            try { param = curve.GetParameterAtPoint(pt); }
            catch (Autodesk.AutoCAD.Runtime.Exception) { return false; }

            // A parameter outside the start-to-end range means the point lies beyond the curve's
            // ends.
            if (param < Math.Min(param1, param2) || param > Math.Max(param1, param2))
                return false;// 如果大于最小参数值，小于最大参数值，则说明点在线上

            return true;
        }
    }
}
