using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Theta;
using Xunit;

namespace Theta.Tests
{
    // Each test writes a tiny file in the layout its reader expects into a temp folder.
    public class MetrologyFilesTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "theta-metrology-" + Guid.NewGuid().ToString("N"));

        public MetrologyFilesTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        static double Sag(double x, double y) { return 10 + (x * x + y * y) / (2 * 20.0); }

        string UA3P(string name)
        {
            // "index :(x,y,z)" lines after a header; a paraboloid of apex radius 20 mm, z offset 10.
            var sb = new StringBuilder("UA3P measurement\nUnit: mm\n\n");
            int k = 1;
            for (double x = -2; x <= 2.001; x += 0.25)
                for (double y = -2; y <= 2.001; y += 0.25)
                    if (x * x + y * y <= 4.0001)
                        sb.AppendFormat("{0} :({1},{2},{3})\n", k++, x, y, Sag(x, y).ToString("R"));
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, sb.ToString());
            return path;
        }

        [Fact]
        public void UA3PPointsAreReadRelativeToTheLowestPointAndZernikeFitted()
        {
            var ua3p = new clsUA3PReader(UA3P("surface.txt"));
            Assert.Equal(197, ua3p.Pts.Count);
            Assert.Equal(0.0, ua3p.Pts[98].Z, 12);                   // the apex (0, 0) is the lowest
            Assert.Equal(0.1, ua3p.Pts[0].Z, 12);             // (-2, 0): 4 / 40
            // The fit over the largest radius (2 mm) gives the sag back between the samples.
            Assert.Equal(Sag(0.6, 0.9) - 10, ua3p.ZFit.GetSag(new clsPolarPoint2D(Math.Sqrt(0.6 * 0.6 + 0.9 * 0.9), Math.Atan2(0.9, 0.6))), 8);
            // A file named CV is inverted about its highest point.
            var cv = new clsUA3PReader(UA3P("lens CV.txt"));
            Assert.Equal(0.1, cv.Pts[98].Z, 12);
            Assert.Equal(0.0, cv.Pts[0].Z, 12);
        }

        [Fact]
        public void STLBinaryAndTextFilesRoundTrip()
        {
            var facets = new List<clsFacet>
            {
                new clsFacet(new clsVector3D(0, 0, 1), new[] { new clsPoint3D(0, 0, 0), new clsPoint3D(1, 0, 0), new clsPoint3D(0, 1, 0) }),
                new clsFacet(new clsVector3D(0, 0, -1), new[] { new clsPoint3D(0.5, 0.25, -2), new clsPoint3D(1, 1, -2), new clsPoint3D(1, 0, -2) })
            };
            var stl = new clsSTLParser(facets);
            string bin = Path.Combine(dir, "part.stl"), txt = Path.Combine(dir, "part-ascii.stl");
            stl.WriteBinary(bin);
            stl.WriteAscii(txt);
            Assert.Equal(80 + 4 + 2 * 50, new FileInfo(bin).Length);
            foreach (string f in new[] { bin, txt })
            {
                var back = new clsSTLParser(f);
                Assert.Equal(2, back.Facets.Count);
                Assert.Equal(-1.0, back.Facets[1].Normal.Z, 6);
                Assert.Equal(0.25, back.Facets[1].Vertices[0].Y, 6);
                Assert.Equal(-2.0, back.Facets[1].Vertices[2].Z, 6);
            }
            Assert.StartsWith("solid part-ascii.stl", File.ReadAllText(txt));
            // A text file whose solid has no name is still text to cls3DFileIO.
            string unnamed = Path.Combine(dir, "unnamed.stl");
            File.WriteAllText(unnamed, File.ReadAllText(txt).Replace("solid part-ascii.stl", "solid"));
            var io = new cls3DFileIO();
            io.Import(unnamed, 0);
            Assert.Equal(6, io.Objects[0].Vertices.Count);
            // Nothing is written for an empty mesh.
            new clsSTLParser(new List<clsFacet>()).WriteBinary(Path.Combine(dir, "empty.stl"));
            Assert.False(File.Exists(Path.Combine(dir, "empty.stl")));
        }

        [Fact]
        public void ProfileAndPointFilesSkipLinesOutsideTheirLayout()
        {
            string mahr = Path.Combine(dir, "profile.txt");
            File.WriteAllText(mahr, "[HEADER]\nX=1\n[PROFILE_VALUES]\n[Scale 1]\nPt0=0.000 = 0.5\nPt1=0.125 = -0.25\nnot a point\n");
            clsPoint2D[] p = new clsMahrProfilometry(mahr).Points;
            Assert.Equal(2, p.Length);
            Assert.Equal(0.125, p[1].X);
            Assert.Equal(-0.25, p[1].Y);

            string ren = Path.Combine(dir, "renishaw.txt");
            File.WriteAllText(ren, "Renishaw scan\n1.0   2.0  0.003\n 4 5\n-1.5 0.5 -0.002\n");
            List<clsPoint3D> pts = new clsRenishawReader(ren).Points;
            Assert.Equal(2, pts.Count);
            Assert.Equal(-0.002, pts[1].Z);
        }

        [Fact]
        public void DACLatheFileSurfacesAndRingsAreParsedInOrder()
        {
            // Front surface file: header, symmetry flag, 2 surfaces, optic zone radii and
            // diameter, overall diameter, parts, centre thickness, diagnostic marks; then a
            // symmetric surface (spec 0, x range, blend radius, rings of x z) and a
            // non-symmetric one (spec 1, direction token, rings of x z nAngles rotation offsets).
            string dac = Path.Combine(dir, "lens.dac");
            File.WriteAllText(dac, "F \\ front surface\n0\n2\n6.0 6.0 12.0 14.0 1\n0.2 0\n" +
                                   "0 0.0 6.0 0 2\n0.0 0.0\n3.0 0.5 \\ ring 2\n" +
                                   "1 6.0 7.0 1 0.1 1\n7.0 0.6 2 45.0 0.01 -0.01\n");
            var r = new clsDACReader(dac);
            Assert.Equal(14.0, r.OverallDiameter);
            Assert.Equal(2, r.Surfaces.Length);
            Assert.Equal(0.5, r.Surfaces[0].Rings[1].Zavg);
            Assert.True(r.Surfaces[0].DirectionFlag);
            Assert.False(r.Surfaces[1].DirectionFlag);
            Assert.False(r.Surfaces[1].IsRotationallySymmetric);
            Assert.Equal(new[] { 0.01, -0.01 }, r.Surfaces[1].Rings[0].ZOffsets);
            Assert.Equal(new List<string> { "Surface 1", "0\t0", "3\t0.5", "Surface 2", "7\t0.6\t0.01\t-0.01" }, r.Summary);

            // Tagged files ("S") carry a tag token before each surface and ring.
            File.WriteAllText(dac, "SF\n0\n1\n6 6 12 14 1\n0.2 0\nT1 0 0 6 0 1\nR1 2.5 0.4\n");
            Assert.Equal(0.4, new clsDACReader(dac).Surfaces[0].Rings[0].Zavg);
            // A non-symmetric ring with no angles has no rotation or offset tokens.
            File.WriteAllText(dac, "F\n0\n1\n6 6 12 14 1\n0.2 0\n1 0 6 0 2\n2.5 0.4 0\n6.0 0.7 0\n");
            Assert.Equal(0.7, new clsDACReader(dac).Surfaces[0].Rings[1].Zavg);
            File.WriteAllText(dac, "FL\n0\n");
            Assert.Equal("Options LTCVH not supported in this reader", Assert.Throws<SystemException>(() => new clsDACReader(dac)).Message);
        }

        [Fact]
        public void OBJFaceIndicesSurviveImportAndExport()
        {
            // "f v/t/n", counted from 1: vertices 1-3, texture 2, normal 1; stored from 0.
            string obj = Path.Combine(dir, "mesh.obj");
            File.WriteAllText(obj, "v 0 0 0\nv 1 0 0\nv 0 1 0\nvn 0 0 1\nvt 0 0\nvt 1 1\nf 1/2/1 2/2/1 3/2/1\n");
            var io = new cls3DFileIO();
            io.Import(obj, 0);
            io.Export(obj, 0, _3DFileFormats.obj);
            io.Import(obj, 1);
            foreach (clsViewport3DObject o in io.Objects)
            {
                Assert.Equal(new[] { 0, 1, 2 }, o.Facets[0].VertexIndex);
                Assert.Equal(new[] { 1, 1, 1 }, o.Facets[0].TextureIndex);
                Assert.Equal(new[] { 0, 0, 0 }, o.Facets[0].NormalIndex);
            }
        }

        [Fact]
        public void PolarHeightsAsX3D_CloseIntoASolidWhoseEdgesEachJoinTwoFaces()
        {
            // Centre and 3 rings on 8 meridians, written where the culture has a decimal comma.
            // Points are welded by their text, and triangles of zero area (the rim copy, the
            // back-centre copies) are passed over.
            var z = new double[4, 8];
            for (int r = 0; r < 4; r++)
                for (int m = 0; m < 8; m++)
                    z[r, m] = 0.1 * (1 - r * r / 9.0);
            string x3d = Path.Combine(dir, "part.x3d");
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try { cls3DFileIO.Polar2X3D(x3d, z, 1.0, 10.0, 0.5, "texture.png"); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
            string text = File.ReadAllText(x3d);
            string[] points = text.Split(new[] { "point='" }, StringSplitOptions.None)[1].Split('\'')[0].Split(',');
            string[] index = text.Split(new[] { "coordIndex='" }, StringSplitOptions.None)[1].Split('\'')[0].Split(',');
            var edges = new Dictionary<(string, string), int>();
            for (int t = 0; t < index.Length; t += 4)
            {
                string[] v = { points[int.Parse(index[t])], points[int.Parse(index[t + 1])], points[int.Parse(index[t + 2])] };
                if (v[0] == v[1] || v[1] == v[2] || v[2] == v[0]) continue;
                for (int k = 0; k < 3; k++)
                    edges[(v[k], v[(k + 1) % 3])] = edges.TryGetValue((v[k], v[(k + 1) % 3]), out int n) ? n + 1 : 1;
            }
            foreach (var e in edges)
            {
                Assert.Equal(1, e.Value);
                Assert.True(edges.ContainsKey((e.Key.Item2, e.Key.Item1)));
            }
        }

        [Fact]
        public void ClearwaveMapsAreIndexedXYWithZeroAsNoDataAndPhaseScaled()
        {
            // Wavefront sensor export: scalars "key = value;", vectors and maps "[ ... ];",
            // map rows ending in ";" + CRLF.
            string cw = Path.Combine(dir, "exam.txt");
            File.WriteAllText(cw, "deltax = 0.1;\r\ndeltay = 0.2;\r\nnx = 2;\r\nny = 2;\r\n" +
                                  "xpos = [ -0.05 0.05 ];\r\nypos = [ -0.1 0.1 ];\r\n" +
                                  "intens = [ 1 2;\r\n3 0 ];\r\nphase = [ 0.001 0.002;\r\n0.003 0 ];\r\n" +
                                  "dvx = [ 5 6;\r\n7 8 ];\r\ndvy = [ 9 10;\r\n11 12 ];\r\n");
            var c = new clsClearwaveReader(cw);
            Assert.Equal(2.0, c.Intensity[1, 0]);               // [x, y]: row 0, second value
            Assert.Equal(3.0, c.Intensity[0, 1]);
            Assert.Equal(c.NoData, c.Intensity[1, 1]);
            Assert.Equal(3.0, c.Phase[0, 1], 12);               // phase is scaled by 1000
            Assert.Equal(c.NoData, c.Phase[1, 1]);
            Assert.Equal(7.0, c.XDerivative[0, 1]);
            Assert.Equal(12.0, c.YDerivative[1, 1]);
        }

        [Fact]
        public void BinarySTLWhoseHeaderStartsWithSolid_IsReadAsBinary()
        {
            // WriteBinary puts the file name in the header, so this header starts with "solid".
            var facets = new List<clsFacet> { new clsFacet(new clsVector3D(0, 0, 1), new[] { new clsPoint3D(0, 0, 0), new clsPoint3D(1, 0, 0), new clsPoint3D(0, 1, 0) }) };
            string bin = Path.Combine(dir, "solidpart.stl");
            new clsSTLParser(facets).WriteBinary(bin);
            var back = new clsSTLParser(bin);
            Assert.Single(back.Facets);
            Assert.Equal(1.0, back.Facets[0].Vertices[1].X, 6);
            // cls3DFileIO too, where the header begins "solid ".
            string spaced = Path.Combine(dir, "solid part.stl");
            new clsSTLParser(facets).WriteBinary(spaced);
            var io = new cls3DFileIO();
            io.Import(spaced, 0);
            Assert.Equal(3, io.Objects[0].Vertices.Count);
        }

        [Fact]
        public void BinarySTLHeaderOfMultiByteCharacters_TakesItsEightyBytes()
        {
            var facets = new List<clsFacet> { new clsFacet(new clsVector3D(0, 0, 1), new[] { new clsPoint3D(0, 0, 0), new clsPoint3D(1, 0, 0), new clsPoint3D(0, 1, 0) }) };
            string bin = Path.Combine(dir, "part.stl");
            new clsSTLParser(facets).WriteBinary(bin);
            byte[] bytes = File.ReadAllBytes(bin);
            byte[] header = Encoding.UTF8.GetBytes(new string('\u00e9', 40));   // 40 characters, 80 bytes
            Array.Copy(header, bytes, 80);
            File.WriteAllBytes(bin, bytes);
            var io = new cls3DFileIO();
            io.Import(bin, 0);
            Assert.Equal(3, io.Objects[0].Vertices.Count);
            Assert.Equal(1.0, io.Objects[0].Vertices[1].X, 6);
        }

        [Fact]
        public void EmptySTLFile_HoldsNoFacets()
        {
            string empty = Path.Combine(dir, "empty-export.stl");
            File.WriteAllBytes(empty, new byte[0]);
            Assert.Empty(new clsSTLParser(empty).Facets);
            File.Delete(empty);   // the parser has let go of the file
        }
    }
}
