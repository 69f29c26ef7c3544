/*
 * Reads and writes triangle meshes in the STL format, in both its text and binary forms, and
 * builds such a mesh from a grayscale image. The path-taking constructor inspects the file, closes
 * it, and then reopens it in ReadAscii or ReadBinary. Both readers append to the facets list the
 * constructor created first, while the list-taking constructor and the Facets setter adopt an
 * existing list instead. Image2STL turns pixel values into a height grid, emits top, side and
 * bottom triangles in pixel units, and then calls Scale once to reach the requested physical size.
 * The writers emit nothing and create no file when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Globalization;

namespace Theta
{
    /// <summary>
    /// Holds the mesh as a list of clsFacet, each a normal and three vertex points; the readers,
    /// the writers and Scale all read or edit that one list in place.
    /// </summary>
    public class clsSTLParser
    {
        /// <summary>
        /// The one list shared by the readers, the writers and Scale; it is null only if a caller
        /// passes or sets null.
        /// </summary>
        private List<clsFacet> facets;

        #region Constructors
        /// <summary>
        /// A file whose first line starts with "solid" is parsed as text, unless its length
        /// matches the binary layout for the facet count in its header; anything else is binary.
        /// </summary>
        public clsSTLParser(string filename)
        {
            bool isAscii = false;

            facets = new List<clsFacet>();

            // The header is checked here on its own stream, which is closed again, because each
            // reader method opens the file afresh.
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            bool sizeMatchesBinary = false;
            // A binary STL has an 80-byte header and a 4-byte facet count, so for shorter files
            // sizeMatchesBinary stays false.
            if (fs.Length >= 84)
            {
                byte[] head = new byte[84];
                fs.Read(head, 0, 84);
                // The facet count is the 32-bit value at byte 80, just after the 80-byte header.
                uint count = BitConverter.ToUInt32(head, 80);
                // Each binary record is 50 bytes, twelve 4-byte floats plus a 2-byte attribute, so
                // 2 facets need 84 + 100 = 184 bytes. The long literal keeps the product from
                // overflowing uint for large counts. The test matters because a binary header can
                // itself begin with "solid", as WriteBinary's does for a file named "solid.stl".
                sizeMatchesBinary = (fs.Length == 84 + 50L * count);
                // Rewinds so the StreamReader below reads the first line from byte 0.
                fs.Position = 0;
            }
            StreamReader sr = new StreamReader(fs);
            // ReadLine returns null on an empty file, which is then treated as binary.
            string firstLine = sr.ReadLine();
            if (firstLine != null && firstLine.StartsWith("solid") && !sizeMatchesBinary)
            {
                isAscii = true;
            }
            // Closing the reader also closes fs, so the file is free for the reader method to
            // reopen.
            sr.Close();
            fs.Dispose();

            if (isAscii)
            {
                // This file is ASCII format .stl file
                ReadAscii(filename);
            }
            else
            {
                // This file is Binary format .stl file
                ReadBinary(filename);
            }
        }

        /// <summary>
        /// Keeps the caller's list itself, not a copy, so later changes through either reference,
        /// including Scale, are seen by both; Image2STL relies on this.
        /// </summary>
        public clsSTLParser(List<clsFacet> facets)
        {
            this.facets = facets;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the same list the class works on; setting it replaces what the writers and Scale
        /// operate on.
        /// </summary>
        public List<clsFacet> Facets 
        {
            get { return facets; }
            set { facets = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Reads record by record: an 80-byte header, a uint count, then for each facet a normal,
        /// three vertices and two attribute bytes, every coordinate a 4-byte float. Facets are
        /// appended to the existing list.
        /// </summary>
        private void ReadBinary(string filename)
        {
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);

            byte[] title = br.ReadBytes(80);
            string titleString = System.Text.Encoding.Default.GetString(title);

            // The count is trusted as read; a count larger than the data makes ReadSingle throw at
            // end of stream.
            // An empty file has no count and no facets.
            uint nFaces = fs.Length < 84 ? 0 : br.ReadUInt32();
            for (int k = 0; k < nFaces; k++)
            {
                // The normal comes before the vertices in each record, the same order WriteBinary
                // emits.
                clsVector3D normal = new clsVector3D(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
                clsPoint3D[] vertices = new clsPoint3D[3];
                for (int n = 0; n < 3; n++)
                {
                    vertices[n] = new clsPoint3D(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
                }
                facets.Add(new clsFacet(normal, vertices));
                // The two attribute bytes end each 50-byte record; reading them keeps the next
                // record's floats aligned, and their value is discarded.
                byte[] totalBytes = br.ReadBytes(2); // This is how you read 2 bytes
            }
            
            br.Close();
            fs.Dispose();
        }

        /// <summary>
        /// Writes the layout ReadBinary expects, so facets written here read back equal to float
        /// precision. FileMode.Create creates or overwrites the file, and with an empty list no
        /// file is touched.
        /// </summary>
        public void WriteBinary(string filename)
        {
            int nFaces = facets.Count;
            if (nFaces > 0)
            {
                FileInfo fi = new FileInfo(filename);
                FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
                BinaryWriter bw = new BinaryWriter(fs);

                byte[] title = new byte[80];
                byte[] totalBytes = new byte[2];

                // The title is the file name with its extension, such as "part.stl", as ASCII
                // bytes; names over 80 bytes are cut at 80, and shorter ones leave zero bytes
                // after them.
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes(fi.Name);
                for (int k = 0; k < Math.Min(80,bytes.Length); k++)
                {
                    title[k] = bytes[k];
                }

                bw.Write(title);
                // Written as a uint, matching the ReadUInt32 in ReadBinary and the size test in
                // the constructor.
                bw.Write((uint)nFaces);

                for (int k = 0; k < nFaces; k++)
                {
                    // Each coordinate is narrowed to a 4-byte float, the width the binary records
                    // hold.
                    bw.Write((float)facets[k].Normal.X);
                    bw.Write((float)facets[k].Normal.Y);
                    bw.Write((float)facets[k].Normal.Z);

                    for (int n = 0; n < 3; n++)
                    {
                        bw.Write((float)facets[k].Vertices[n].X);
                        bw.Write((float)facets[k].Vertices[n].Y);
                        bw.Write((float)facets[k].Vertices[n].Z);
                    }
                    // totalBytes is never filled, so every record's attribute is zero.
                    bw.Write(totalBytes); // This is how you write 2 bytes
                }
                bw.Close();
                fs.Dispose();
            }
        }

        /// <summary>
        /// Reads a fixed layout line by line: one name line, then exactly seven lines per facet as
        /// in the sample below, ending on a line that begins with "endsolid". Inside a facet it
        /// counts lines rather than matching keywords, so the file must follow this layout line for
        /// line.
        /// </summary>
        private void ReadAscii(string filename)
        {
            // solid model

            //  facet normal 0.2200 -0.5779 0.7857
            //      outer loop
            //          vertex 70.2200 17.4192 39.5529
            //          vertex 70.2889 17.2092 38.2209
            //          vertex 70.8061 17.3206 40.3065
            //      endloop
            //  endfacet

            //endsolid model

            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs);
            string buffer;

            buffer = sr.ReadLine();  //This line skips the first line in the file that indicates the name of the file
            buffer = sr.ReadLine();  //This line skips the second line in the file that indicates a facet is started
            // Collapsing spaces leaves single spaces between words, so "  facet normal 0.22 -0.58
            // 0.79" splits into facet, normal and the three numbers at indices 2 to 4.
            buffer = clsStringMethods.RemoveExtraSpaces(buffer);
            buffer = clsStringMethods.RemoveLeadingSpaces(buffer);
            // Each pass consumes one facet; the test sees the line after endfacet, which is either
            // the next facet line or the endsolid line.
            while (!buffer.StartsWith("endsolid"))
            {
                string[] splitLine = Regex.Split(buffer, " "); //Split according to space characters
                // Numbers are parsed with the invariant culture, so dotted decimals parse everywhere.
                clsVector3D normal = new clsVector3D(double.Parse(splitLine[2], CultureInfo.InvariantCulture), double.Parse(splitLine[3], CultureInfo.InvariantCulture), double.Parse(splitLine[4], CultureInfo.InvariantCulture));
                buffer = sr.ReadLine();   //This line skips the third line in the file that indicates the outer loop is started
                clsPoint3D[] vertices = new clsPoint3D[3];
                for (int k = 0; k < 3; k++)
                {
                    buffer = sr.ReadLine();
                    buffer = clsStringMethods.RemoveExtraSpaces(buffer);
                    buffer = clsStringMethods.RemoveLeadingSpaces(buffer);
                    splitLine = Regex.Split(buffer, " ");
                    // Vertex lines split into vertex, x, y and z, so the coordinates are at
                    // indices 1 to 3.
                    vertices[k] = new clsPoint3D(double.Parse(splitLine[1], CultureInfo.InvariantCulture), double.Parse(splitLine[2], CultureInfo.InvariantCulture), double.Parse(splitLine[3], CultureInfo.InvariantCulture));
                }
                facets.Add(new clsFacet(normal, vertices));
                buffer = sr.ReadLine();  //This line skips the line that indicates the outer loop is ended
                buffer = sr.ReadLine();  //This line skips the line that indicates the facet is ended
                buffer = sr.ReadLine();  //This line skips the line that indicates the next facet is starting
                // This line becomes the next loop test and the next normal line, so it is cleaned
                // the same way as the one read before the loop.
                buffer = clsStringMethods.RemoveExtraSpaces(buffer);
                buffer = clsStringMethods.RemoveLeadingSpaces(buffer);
            }
            sr.Close();
            fs.Dispose();
        }

        /// <summary>
        /// Writes the layout ReadAscii reads: a name line, seven lines per facet with fixed
        /// indentation, and an end line. An empty list writes nothing.
        /// </summary>
        public void WriteAscii(string filename)
        {
            int nFaces = facets.Count;
            if (nFaces > 0)
            {
                FileInfo fi = new FileInfo(filename);
                FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs);

                // The header begins with "solid", which the constructor uses to pick the text
                // reader; the name includes the extension.
                sw.WriteLine(string.Format("solid {0}", fi.Name)); // This line specifies the name of the file

                for (int k = 0; k < nFaces; k++)
                {
                    // Four decimals with the invariant culture; the text reader parses with the same
                    // culture, so files round-trip on any machine.
                    sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "    facet normal {0:f4} {1:f4} {2:f4}", facets[k].Normal.X, facets[k].Normal.Y, facets[k].Normal.Z));
                    sw.WriteLine("        outer loop");
                    for (int n = 0; n < 3; n++)
                    {
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "            vertex {0:f4} {1:f4} {2:f4}", facets[k].Vertices[n].X, facets[k].Vertices[n].Y, facets[k].Vertices[n].Z));
                    }
                    sw.WriteLine("        endloop");
                    sw.WriteLine("    endfacet");
                }

                // The closing line must begin with "endsolid", since ReadAscii stops there.
                sw.WriteLine(string.Format("endsolid {0}", fi.Name));

                sw.Close();
                fs.Dispose();
            }
        }

        /// <summary>
        /// Multiplies each vertex coordinate by its axis factor in place, so (2, 4, 10) scaled by
        /// (0.5, 0.5, 0.1) becomes (1, 2, 1). Normals are not touched, and every list sharing these
        /// facets sees the change.
        /// </summary>
        public void Scale(double xscale, double yscale, double zscale)
        {
            for (int k = 0; k < facets.Count; k++)
            {
                for (int n = 0; n < 3; n++)
                {
                    facets[k].Vertices[n].X = facets[k].Vertices[n].X * xscale;
                    facets[k].Vertices[n].Y = facets[k].Vertices[n].Y * yscale;
                    facets[k].Vertices[n].Z = facets[k].Vertices[n].Z * zscale;
                }
            }
        }
        #endregion


        /// <summary>
        /// Builds a height map: each pixel becomes a grid point at (i, j, value), and each cell of
        /// four neighbouring points becomes two triangles. When isSolid is set, four walls and a
        /// flat bottom at z = 0 close the shape. All geometry is built in pixel units and rescaled
        /// once at the end.
        /// </summary>
        public static clsSTLParser Image2STL(string ImagePath, double xwidth, double ywidth, double baseThickness, double objectThickness,
            bool isSolid, bool isInverted)
        {
            List<clsFacet> facets = new List<clsFacet>();

            // Read bitmap pixel data and normalize them from 0 to 255
            double[,] imageScaled = clsImage.Bitmap2Double(new Bitmap(ImagePath),ChannelType.Monochromatic);
            imageScaled = clsImage.Flip(imageScaled, FlipType.Vertical); // For some reason, STL file, is being created upside down, so we need to flip it.
            // nx is the length of the first index, which i runs over, and ny that of the second,
            // which j runs over.
            int nx = imageScaled.GetLength(0);
            int ny = imageScaled.GetLength(1);
            // Divides by the pixel count while the grid spans nx − 1 steps, so an image 100 pixels
            // wide with xwidth 50 gives 0.5 per pixel and a model 49.5 wide.
            double xscale = xwidth / nx; // Scaling factor for X-direction
            double yscale = ywidth / ny; // Scaling factor for Y-direction
            // Maps the largest value, 255, to objectThickness.
            double zscale = objectThickness / 255.0;  // Scaling factor for Z-direction
            // The base is kept in pixel-value units so the single Scale at the end turns it into
            // baseThickness. With objectThickness 5 and baseThickness 2, zbase is 102, and a pixel
            // of 255 ends at (255 + 102) × 5 / 255 = 7.
            double zbase = baseThickness / zscale;
            if (!isSolid)
            {
                // Without a base only the surface is emitted, and heights are the raw pixel
                // values.
                zbase = 0;
            }

            //------------------------------------------------------------------------------------
            // Start creating the STL model from the selected image
            //------------------------------------------------------------------------------------
            clsVector3D p;
            clsVector3D q;
            clsVector3D s;
            clsVector3D u;
            clsPoint3D[] vertices;
            clsFacet fc;

            // Each value v becomes 255 − v, so 200 becomes 55 and high and low swap. This runs
            // before zbase is added, so the base stays under the surface.
            if (isInverted)
            {
                for (int j = 0; j < ny; j++)
                {
                    for (int i = 0; i < nx; i++)
                    {
                        imageScaled[i, j] = 255 - imageScaled[i, j];
                    }
                }
            }

            p = null;
            q = null;
            s = null;
            u = null;
            vertices = null;
            fc = null;
            // Each cell between (i, j) and (i+1, j+1) is split along the diagonal from (i+1, j) to
            // (i, j+1). That gives 2(nx−1)(ny−1) top triangles, 8 for a 3×3 image.
            for (int j = 0; j < ny-1; j++)
            {
                for (int i = 0; i < nx-1; i++)
                {
                    p = new clsVector3D(i, j, imageScaled[i, j] + zbase);
                    q = new clsVector3D(i + 1, j, imageScaled[i + 1, j] + zbase);
                    s = new clsVector3D(i, j + 1, imageScaled[i, j + 1] + zbase);
                    vertices = new clsPoint3D[3];
                    vertices[0] = new clsPoint3D(p.X, p.Y, p.Z);
                    vertices[1] = new clsPoint3D(q.X, q.Y, q.Z);
                    vertices[2] = new clsPoint3D(s.X, s.Y, s.Z);
                    clsVector3D QP = clsVector3D.Subtract(q, p);
                    u = clsVector3D.Subtract(s, p);
                    // The normal is the unit cross product of the two edges leaving p. For a flat
                    // cell q − p is (1,0,0) and s − p is (0,1,0), giving (0,0,1), which points up.
                    fc = new clsFacet(clsVector3D.UnitVector(clsVector3D.Cross(QP, u)), vertices);
                    facets.Add(fc);

                    // For a flat cell the second triangle's edges are (1,−1,0) and (1,0,0), whose
                    // cross product is again (0,0,1).
                    p = new clsVector3D(i, j + 1, imageScaled[i, j + 1] + zbase);
                    q = new clsVector3D(i + 1, j, imageScaled[i + 1, j] + zbase);
                    s = new clsVector3D(i + 1, j + 1, imageScaled[i + 1, j + 1] + zbase);
                    vertices = new clsPoint3D[3];
                    vertices[0] = new clsPoint3D(p.X, p.Y, p.Z);
                    vertices[1] = new clsPoint3D(q.X, q.Y, q.Z);
                    vertices[2] = new clsPoint3D(s.X, s.Y, s.Z);
                    clsVector3D QP1 = clsVector3D.Subtract(q, p);
                    u = clsVector3D.Subtract(s, p);
                    fc = new clsFacet(clsVector3D.UnitVector(clsVector3D.Cross(QP1, u)), vertices);
                    facets.Add(fc);
                }
            }
            

            // Walls and bottom follow, so a solid model has 4(nx−1)(ny−1) + 4(nx−1) + 4(ny−1)
            // facets, 32 for a 3×3 image.
            if (isSolid)
            {
                // Cover the first two quadrilaterals of the selected image

                for (int j = 0; j < ny - 1; j++)
                {
                    // Along the i = 0 edge, each segment from j to j+1 becomes a quad from z = 0
                    // up to the surface, split into two triangles. With heights h at j and h2 at
                    // j+1, the first triangle's edges are (0,0,h) and (0,1,h2), whose cross
                    // product (−h,0,0) points away from the grid.
                    int i = 0;

                    p = new clsVector3D(i, j, 0);
                    q = new clsVector3D(i, j, imageScaled[i, j] + zbase);
                    s = new clsVector3D(i, j + 1, imageScaled[i, j + 1] + zbase);
                    vertices = new clsPoint3D[3];
                    vertices[0] = new clsPoint3D(p.X, p.Y, p.Z);
                    vertices[1] = new clsPoint3D(q.X, q.Y, q.Z);
                    vertices[2] = new clsPoint3D(s.X, s.Y, s.Z);
                    clsVector3D QP2 = clsVector3D.Subtract(q, p);
                    u = clsVector3D.Subtract(s, p);
                    fc = new clsFacet(clsVector3D.UnitVector(clsVector3D.Cross(QP2, u)), vertices);
                    facets.Add(fc);

                    p = new clsVector3D(i, j, 0);
                    q = new clsVector3D(i, j + 1, imageScaled[i, j + 1] + zbase);
                    s = new clsVector3D(i, j + 1, 0);
                    vertices = new clsPoint3D[3];
                    vertices[0] = new clsPoint3D(p.X, p.Y, p.Z);
                    vertices[1] = new clsPoint3D(q.X, q.Y, q.Z);
                    vertices[2] = new clsPoint3D(s.X, s.Y, s.Z);
                    clsVector3D QP3 = clsVector3D.Subtract(q, p);
                    u = clsVector3D.Subtract(s, p);
                    fc = new clsFacet(clsVector3D.UnitVector(clsVector3D.Cross(QP3, u)), vertices);
                    facets.Add(fc);

                    // The opposite edge uses the reverse vertex order, so its first normal,
                    // (h,0,0), points toward +x, outward on that side.
                    i = nx - 1;
                    p = new clsVector3D(i, j, 0);
                    q = new clsVector3D(i, j + 1, imageScaled[i, j + 1] + zbase);
                    s = new clsVector3D(i, j, imageScaled[i, j] + zbase);
                    vertices = new clsPoint3D[3];
                    vertices[0] = new clsPoint3D(p.X, p.Y, p.Z);
                    vertices[1] = new clsPoint3D(q.X, q.Y, q.Z);
                    vertices[2] = new clsPoint3D(s.X, s.Y, s.Z);
                    clsVector3D QP4 = clsVector3D.Subtract(q, p);
                    u = clsVector3D.Subtract(s, p);
                    fc = new clsFacet(clsVector3D.UnitVector(clsVector3D.Cross(QP4, u)), vertices);
                    facets.Add(fc);

                    p = new clsVector3D(i, j, 0);
                    q = new clsVector3D(i, j + 1, 0);
                    s = new clsVector3D(i, j + 1, imageScaled[i, j + 1] + zbase);
                    vertices = new clsPoint3D[3];
                    vertices[0] = new clsPoint3D(p.X, p.Y, p.Z);
                    vertices[1] = new clsPoint3D(q.X, q.Y, q.Z);
                    vertices[2] = new clsPoint3D(s.X, s.Y, s.Z);
                    clsVector3D QP5 = clsVector3D.Subtract(q, p);
                    u = clsVector3D.Subtract(s, p);
                    fc = new clsFacet(clsVector3D.UnitVector(clsVector3D.Cross(QP5, u)), vertices);
                    facets.Add(fc);
                }

                // Cover the second two quadrilaterals of the selected image

                for (int i = 0; i < nx - 1; i++)
                {
                    // The j = 0 and j = ny−1 edges repeat the pattern, each segment again a
                    // two-triangle quad from z = 0 to the surface.
                    int j = 0;

                    p = new clsVector3D(i, j, 0);
                    q = new clsVector3D(i + 1, j, imageScaled[i + 1, j] + zbase);
                    s = new clsVector3D(i, j, imageScaled[i, j] + zbase);
                    vertices = new clsPoint3D[3];
                    vertices[0] = new clsPoint3D(p.X, p.Y, p.Z);
                    vertices[1] = new clsPoint3D(q.X, q.Y, q.Z);
                    vertices[2] = new clsPoint3D(s.X, s.Y, s.Z);
                    clsVector3D QP6 = clsVector3D.Subtract(q, p);
                    u = clsVector3D.Subtract(s, p);
                    fc = new clsFacet(clsVector3D.UnitVector(clsVector3D.Cross(QP6, u)), vertices);
                    facets.Add(fc);

                    p = new clsVector3D(i, j, 0);
                    q = new clsVector3D(i + 1, j, 0);
                    s = new clsVector3D(i + 1, j, imageScaled[i + 1, j] + zbase);
                    vertices = new clsPoint3D[3];
                    vertices[0] = new clsPoint3D(p.X, p.Y, p.Z);
                    vertices[1] = new clsPoint3D(q.X, q.Y, q.Z);
                    vertices[2] = new clsPoint3D(s.X, s.Y, s.Z);
                    clsVector3D QP7 = clsVector3D.Subtract(q, p);
                    u = clsVector3D.Subtract(s, p);
                    fc = new clsFacet(clsVector3D.UnitVector(clsVector3D.Cross(QP7, u)), vertices);
                    facets.Add(fc);

                    j = ny - 1;
                    p = new clsVector3D(i, j, 0);
                    q = new clsVector3D(i, j, imageScaled[i, j] + zbase);
                    s = new clsVector3D(i + 1, j, imageScaled[i + 1, j] + zbase);
                    vertices = new clsPoint3D[3];
                    vertices[0] = new clsPoint3D(p.X, p.Y, p.Z);
                    vertices[1] = new clsPoint3D(q.X, q.Y, q.Z);
                    vertices[2] = new clsPoint3D(s.X, s.Y, s.Z);
                    clsVector3D QP8 = clsVector3D.Subtract(q, p);
                    u = clsVector3D.Subtract(s, p);
                    fc = new clsFacet(clsVector3D.UnitVector(clsVector3D.Cross(QP8, u)), vertices);
                    facets.Add(fc);

                    p = new clsVector3D(i, j, 0);
                    q = new clsVector3D(i + 1, j, imageScaled[i + 1, j] + zbase);
                    s = new clsVector3D(i + 1, j, 0);
                    vertices = new clsPoint3D[3];
                    vertices[0] = new clsPoint3D(p.X, p.Y, p.Z);
                    vertices[1] = new clsPoint3D(q.X, q.Y, q.Z);
                    vertices[2] = new clsPoint3D(s.X, s.Y, s.Z);
                    clsVector3D QP9 = clsVector3D.Subtract(q, p);
                    u = clsVector3D.Subtract(s, p);
                    fc = new clsFacet(clsVector3D.UnitVector(clsVector3D.Cross(QP9, u)), vertices);
                    facets.Add(fc);

                }

                // Cover the bottom of the selected image

                for (int j = 0; j < ny - 1; j++)
                {
                    // The bottom repeats the cell split at z = 0 with the order reversed: edges
                    // (0,1,0) and (1,0,0) give (0,0,−1), so the bottom faces down.
                    for (int i = 0; i < nx - 1; i++)
                    {
                        p = new clsVector3D(i, j, 0);
                        q = new clsVector3D(i, j + 1, 0);
                        s = new clsVector3D(i + 1, j, 0);
                        vertices = new clsPoint3D[3];
                        vertices[0] = new clsPoint3D(p.X, p.Y, p.Z);
                        vertices[1] = new clsPoint3D(q.X, q.Y, q.Z);
                        vertices[2] = new clsPoint3D(s.X, s.Y, s.Z);
                        clsVector3D QP10 = clsVector3D.Subtract(q, p);
                        u = clsVector3D.Subtract(s, p);
                        fc = new clsFacet(clsVector3D.UnitVector(clsVector3D.Cross(QP10, u)), vertices);
                        facets.Add(fc);

                        p = new clsVector3D(i, j + 1, 0);
                        q = new clsVector3D(i + 1, j + 1, 0);
                        s = new clsVector3D(i + 1, j, 0);
                        vertices = new clsPoint3D[3];
                        vertices[0] = new clsPoint3D(p.X, p.Y, p.Z);
                        vertices[1] = new clsPoint3D(q.X, q.Y, q.Z);
                        vertices[2] = new clsPoint3D(s.X, s.Y, s.Z);
                        clsVector3D QP11 = clsVector3D.Subtract(q, p);
                        u = clsVector3D.Subtract(s, p);
                        fc = new clsFacet(clsVector3D.UnitVector(clsVector3D.Cross(QP11, u)), vertices);
                        facets.Add(fc);
                    }
                }
            }
            // Wraps the list without copying, then scales the vertices from pixel units to xwidth,
            // ywidth and the thickness range; the normals stay as computed on the unscaled grid.
            clsSTLParser stl = new clsSTLParser(facets);
            stl.Scale(xscale, yscale, zscale);
            //-------------------------------------------------
            // Done with STL model creation from selected image
            //-------------------------------------------------
            return stl;
        }
    }
}
