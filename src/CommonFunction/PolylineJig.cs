/*
 * Computes the direction angle, in radians, of the segment from startPoint to endPoint, measured
 * from a given X direction in a given UCS. ComputeAngle projects the difference vector onto xdir
 * and onto the in-plane axis perpendicular to it, then passes the two components to Atan, which
 * picks its result by the sign of x.
 */
using System;


using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.GraphicsInterface;

using ap = Autodesk.AutoCAD.Geometry;

namespace ObraRix.CommonFunction
{
    public class PolylineJig
    {
        /// <summary>
        /// 求出一个向量的角度，以弧度为单位
        /// </summary>
        /// <param name="y">y实际上，是向量与垂直于UCS X轴方向的叉乘</param>
        /// <param name="x">x实际上，是向量与X轴方向的点乘</param>
        /// <returns>一个弧度值</returns>
        public static double Atan(double y, double x)
        {
            // Example: y=1 and x=1 give π/4. When x is 0, the result is π/2, -π/2 or 0, depending
            // on the sign of y.
            if (x > 0)
                return Math.Atan(y / x);
            else if (x < 0)
                return Math.Atan(y / x) - Math.PI;
            else
            {
                if (y > 0)
                    return Math.PI / 2;
                else if (y < 0)
                    return -Math.PI / 2;
                else
                    return 0;
            }
        }

        public static double ComputeAngle(Point3d startPoint, Point3d endPoint, Vector3d xdir, Matrix3d ucs)
        {
            // 把视口点坐标变成一个向量（vp），这里使用了向量减法（以知道哪一边是正，哪一边是负）
            Vector3d mappedToUCS = new Vector3d((endPoint.X - startPoint.X) / 2, (endPoint.Y - startPoint.Y) / 2, (endPoint.Z - startPoint.Z) / 2);

            // 求出向量与X轴方向的点乘
            double XComponent = mappedToUCS.DotProduct(xdir);

            // 求出向量与垂直于XIC X轴方向的叉乘
            double YComponent;
            // 由于不能使用CrossProduct，所以只能取巧的求出UCS的Z平面，并求出和X轴的叉乘，并与向量求点乘来获得Y轴的判断凭据
            Vector3d cross = Vector3d.ZAxis;
            // Transforming the world Z axis by the UCS matrix gives the UCS normal. Its cross
            // product with xdir is the in-plane axis 90 degrees from xdir, which serves as the Y
            // reference.
            cross = cross.TransformBy(ucs);
            YComponent = mappedToUCS.DotProduct(cross.CrossProduct(xdir));

            //角度等于求出X、Y的正切角度
            return Atan(YComponent, XComponent);
        }
    }
}
