/*
 * Checks that SplineToPolyline turns an arc, circle, ellipse, bulged polyline and spline into
 * straight-segment polylines with the answered vertex count. It also checks that non-integer
 * counts are rejected, and that two toolbox commands forward to their Lisp functions. The shared
 * Curves drawing is reopened for each case, so a conversion in one case never affects the next.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace ObraRix.Tests
{
    public class GraphicTests
    {
        private const string Curves = @"<Drawing>
  <Arc Center='0,0,0' Radius='100' StartAngle='0' EndAngle='1.5707963267948966' />
  <Circle Center='500,0,0' Radius='50' />
  <Ellipse Center='1000,0,0' MajorAxis='200,0,0' RadiusRatio='0.5' />
  <Polyline><vertices><i Point='0,1000' /><i Point='100,1000' Bulge='1' /><i Point='300,1000' /><i Point='300,900' /></vertices></Polyline>
  <Spline><fitPoints><i v='0,500,0'/><i v='100,600,0'/><i v='200,500,0'/><i v='300,600,0'/></fitPoints></Spline>
</Drawing>";

        [Fact]
        public void SplineToPolylineTurnsEveryCurveIntoAPolyline()
        {
            Cad.Open(Curves);
            Cad.Run("SplineToPolyline", "ALL", "5");
            var pls = Cad.Entities().Cast<Polyline>().ToList();
            Assert.Equal(5, pls.Count);
            // With an answer of 5, the arc, circle and ellipse get 10 vertices and the spline
            // exactly 5. The polyline keeps its two straight ends and replaces its half circle
            // with 10 points, so 1 + 10 + 1 = 12.
            Assert.Equal(new[] { 10, 10, 10, 12, 5 }, pls.Select(p => p.NumberOfVertices));
            Assert.All(pls, p => Assert.False(p.HasBulges));
            string Ends(Polyline p) => $"{Math.Round(p.StartPoint.X, 4)},{Math.Round(p.StartPoint.Y, 4)}>{Math.Round(p.EndPoint.X, 4)},{Math.Round(p.EndPoint.Y, 4)}";
            // The circle and ellipse start and end on the same point on their +X side.
            Assert.Equal(new[] { "100,0>0,100", "550,0>550,0", "1200,0>1200,0", "0,1000>300,900", "0,500>300,600" }, pls.Select(Ends));
            // the polyline's half circle from (100,1000) to (300,1000) bulges down to y=900
            Assert.Equal(901.5192, Enumerable.Range(2, 8).Min(i => pls[3].GetPoint3dAt(i).Y), 4);
        }

        [Fact]
        public void SplineToPolylineTakesTheSplinesVertexCountAsANumber()
        {
            Cad.Open(Curves);
            var output = Cad.Run("SplineToPolyline", Cad.Entities().OfType<Spline>().Single().Handle.ToString(), "3");
            Assert.Contains("输入转化成多义线的顶点数量", output);
            var pl = (Polyline)Cad.Entities().Last();
            Assert.Empty(Cad.Entities().OfType<Spline>());
            // Three vertices spread evenly along the spline from X 0 to 300.
            Assert.Equal(new[] { 0.0, 150, 300 }, Enumerable.Range(0, pl.NumberOfVertices).Select(i => pl.GetPoint3dAt(i).X));

            Cad.Open(Curves);
            Assert.Contains("[Alert] 请输入数字", Cad.Run("SplineToPolyline", "ALL", "三"));
            // The rejected count leaves the spline unconverted.
            Assert.Single(Cad.Entities().OfType<Spline>());
            // 顶点数量须为整数：小数和负数同样提示，样条曲线保留
            Assert.Contains("[Alert] 请输入数字", Cad.Run("SplineToPolyline", "ALL", "2.5"));
            Assert.Contains("[Alert] 请输入数字", Cad.Run("SplineToPolyline", "ALL", "-5"));
            Assert.Single(Cad.Entities().OfType<Spline>());
        }

        [Fact]
        public void LispToolboxCommandsCallTheirFunction()
        {
            Cad.Open();
            // Both toolbox commands run in one Cad.Run call, each printing the Lisp function it
            // called.
            var output = Cad.Run("DRAWSB", "FLOOROP");
            Assert.Contains("Lisp function called: C:HLSPDRAWSB", output);
            Assert.Contains("Lisp function called: C:HLSPFLOOROP", output);
        }
    }
}
