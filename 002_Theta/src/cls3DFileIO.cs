/*
 * Loads triangle meshes from OBJ, STL (ASCII or binary) and X3D files into a shared list of
 * clsViewport3DObject, writes one listed object back out as OBJ, and generates textured X3D solids
 * from a Zernike fit or a polar height grid. Import chooses a reader by file extension. The OBJ
 * and STL readers append a new empty object to the list and then fill objects[objectNum], so the
 * new object receives the data only when objectNum equals the list count before the call. The X3D
 * reader walks X3D, Scene, Transform, Shape and IndexedFaceSet, and appends one object per face
 * set. The two static writers first emit face index lists and then vertex and texture point lists,
 * which must follow the same vertex numbering.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Xml;
using System.Globalization;

namespace Theta
{
    /// <summary>
    /// Instance state is the object list plus the last detected format and name; the two X3D
    /// generators are static and use none of it.
    /// </summary>
    public class cls3DFileIO
    {
        /// <summary>
        /// Every importer appends to this list and never removes from it, so object indices stay
        /// stable across successive imports.
        /// </summary>
        private List<clsViewport3DObject> objects;
        /// <summary>
        /// Set by both STL readers: the text after the first six characters of an ASCII file's
        /// first line, or the decoded 80-byte binary header.
        /// </summary>
        private string objectName = "";

        /// <summary>
        /// Records the format of the most recent Import; it is left unchanged when the extension is
        /// not recognised.
        /// </summary>
        _3DFileFormats format;

        /// <summary>
        /// The setter replaces the whole list, so objectNum values passed later refer to positions
        /// in the new list.
        /// </summary>
        public List<clsViewport3DObject> Objects
        {
            get { return objects; }
            set { objects = value; }
        }

        public cls3DFileIO()
        {
            objects = new List<clsViewport3DObject>();
        }

        /// <summary>
        /// The extension is compared in lower case, so ".OBJ" and ".obj" both match. Any extension
        /// other than obj, stl or x3d falls through the switch, and nothing is loaded.
        /// </summary>
        public void Import(string filename, int objectNum)
        {
            FileInfo fi = new FileInfo(filename);

            if (fi.Extension.ToLower() == ".obj")
                format = _3DFileFormats.obj;
            if (fi.Extension.ToLower() == ".stl")
                format = _3DFileFormats.stl;

            switch (fi.Extension.ToLower())
            {
                case ".obj":
                    {
                        format = _3DFileFormats.obj;
                        ImportOBJ(filename, objectNum);
                        break;
                    }
                case ".stl":
                    {
                        format = _3DFileFormats.stl;
                        // A binary STL whose header happens to begin with "solid" is told apart by
                        // its length, which matches the binary layout.
                        if (CheckIsAscii(filename))
                            ImportSTLAscii(filename, objectNum);
                        else
                            ImportSTLBinary(filename, objectNum);
                        break;
                    }
                // X3D import ignores objectNum and adds one object per IndexedFaceSet at the end
                // of the list.
                case ".x3d":
                    {
                        format = _3DFileFormats.x3d;
                        ImportX3D(filename);
                        break;
                    }
            }
        }

        /// <summary>
        /// Only OBJ output is implemented here; any other exportFormat returns without creating a
        /// file.
        /// </summary>
        public void Export(string filename, int objectNum, _3DFileFormats exportFormat)
        {
            if (exportFormat == _3DFileFormats.obj)
                ExportOBJ(filename, objectNum);
        }

        /// <summary>
        /// Writes objects[objectNum] in four blocks: vertices, normals, texture coordinates, then
        /// faces. Each face is written as exactly three corners, and any W component of a vertex is
        /// dropped. Numbers use the invariant culture and three decimals. For example, the vertex
        /// (1.23456, -2, 0.5) becomes "v 1.235 -2.000 0.500".
        /// </summary>
        private void ExportOBJ(string filename, int objectNum)
        {
            // create the file

            FileInfo fi = new FileInfo(filename);
            // FileMode.Create truncates an existing file, so an older export with the same name is
            // replaced rather than appended to.
            FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.Write);
            StreamWriter fout = new StreamWriter(stream);
            
            // write the header

            fout.WriteLine(string.Format("# {0}", fi.Name));
            // The header holds only the file name as an OBJ comment, and importers skip comment
            // lines.
            fout.WriteLine("#");
            fout.WriteLine();

            // write out vertices

            for (int i = 0; i < objects[objectNum].Vertices.Count; ++i)
                fout.WriteLine(string.Format(CultureInfo.InvariantCulture, "v {0:f3} {1:f3} {2:f3}",
                                    objects[objectNum].Vertices[i].X,
                                    objects[objectNum].Vertices[i].Y,
                                    objects[objectNum].Vertices[i].Z));
            // Blank lines separate the blocks; ImportOBJ ignores them because they match none of
            // its prefixes.
            fout.WriteLine();

            //// write out normals

            for (int i = 0; i < objects[objectNum].Normals.Count; ++i)
                fout.WriteLine(string.Format(CultureInfo.InvariantCulture, "vn {0:f3} {1:f3} {2:f3}",
                                    objects[objectNum].Normals[i].X,
                                    objects[objectNum].Normals[i].Y,
                                    objects[objectNum].Normals[i].Z));
            fout.WriteLine();

            //// write out textures

            for (int i = 0; i < objects[objectNum].Textures.Count; ++i)
                fout.WriteLine(string.Format(CultureInfo.InvariantCulture, "vt {0:f3} {1:f3}",
                                    objects[objectNum].Textures[i].X,
                                    objects[objectNum].Textures[i].Y));
            // Only X and Y of each texture entry are written, so a third component read by
            // ImportOBJ is lost on a round trip.
            fout.WriteLine();
            
            //// write out the facet data

            for (int i = 0; i < objects[objectNum].Facets.Count; ++i)
            {
                // Facets without texture indices use the v//n form; all others use v/t/n. The
                // stored 0-based indices are written 1-based, as OBJ counts.
                if (objects[objectNum].Facets[i].TextureIndex == null)
                    fout.WriteLine(string.Format("f {0}//{1} {2}//{3} {4}//{5}",
                                        objects[objectNum].Facets[i].VertexIndex[0] + 1,
                                        objects[objectNum].Facets[i].NormalIndex[0] + 1,
                                        objects[objectNum].Facets[i].VertexIndex[1] + 1,
                                        objects[objectNum].Facets[i].NormalIndex[1] + 1,
                                        objects[objectNum].Facets[i].VertexIndex[2] + 1,
                                        objects[objectNum].Facets[i].NormalIndex[2] + 1));
                else
                    fout.WriteLine(string.Format("f {0}/{1}/{2} {3}/{4}/{5} {6}/{7}/{8}",
                                        objects[objectNum].Facets[i].VertexIndex[0] + 1,
                                        objects[objectNum].Facets[i].TextureIndex[0] + 1,
                                        objects[objectNum].Facets[i].NormalIndex[0] + 1,
                                        objects[objectNum].Facets[i].VertexIndex[1] + 1,
                                        objects[objectNum].Facets[i].TextureIndex[1] + 1,
                                        objects[objectNum].Facets[i].NormalIndex[1] + 1,
                                        objects[objectNum].Facets[i].VertexIndex[2] + 1,
                                        objects[objectNum].Facets[i].TextureIndex[2] + 1,
                                        objects[objectNum].Facets[i].NormalIndex[2] + 1));
            }
            fout.WriteLine();
            // Closing the writer flushes its buffered text; without it the end of the file could
            // be missing.
            fout.Close();
            stream.Dispose();
        }

        /// <summary>
        /// Reads only v, vn, vt and f lines. Numbers are parsed with the invariant culture's decimal
        /// separator, and a malformed number throws.
        /// </summary>
        private void ImportOBJ(string filename, int objectNum)
        {
            // create the object

            objects.Add(new clsViewport3DObject());

            // open the file

            FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            StreamReader fin = new StreamReader(stream);

            // The file is read one line at a time, and each line is tested against every prefix in
            // turn. Lines starting with anything else, such as comments, groups or materials, are
            // skipped.
            while (fin.EndOfStream == false)
            {
                string text = fin.ReadLine();

                // import a vertex

                if (text.StartsWith("v "))
                {
                    // Once the spaces are normalised, the line is split on single spaces, and the
                    // word count decides which fields are present.
                    text = clsStringMethods.RemoveExtraSpaces(text);
                    string[] words = Regex.Split(text, " ");
                    // "v x y z" gives 4 words and W is set to 1.0; "v x y z w" gives 5 words and
                    // keeps W. For example, "v 1 2 3" becomes (1, 2, 3, 1). Lines with any other
                    // word count add no vertex, which shifts the numbering of every later vertex.
                    if (words.Length == 4)
                        objects[objectNum].Vertices.Add(new clsVector4D(double.Parse(words[1], CultureInfo.InvariantCulture), double.Parse(words[2], CultureInfo.InvariantCulture), double.Parse(words[3], CultureInfo.InvariantCulture), 1.0));
                    if (words.Length == 5)
                        objects[objectNum].Vertices.Add(new clsVector4D(double.Parse(words[1], CultureInfo.InvariantCulture), double.Parse(words[2], CultureInfo.InvariantCulture), double.Parse(words[3], CultureInfo.InvariantCulture), double.Parse(words[4], CultureInfo.InvariantCulture)));
                }

                // import a normal

                if (text.StartsWith("vn"))
                {
                    // The "vn" test is distinct from the "v " test above because a normal line has
                    // 'n' where a vertex line has a space.
                    text = clsStringMethods.RemoveExtraSpaces(text);
                    string[] words = Regex.Split(text, " ");
                    // Only normals with exactly three components are kept.
                    if (words.Length == 4)
                        objects[objectNum].Normals.Add(new clsVector3D(double.Parse(words[1], CultureInfo.InvariantCulture), double.Parse(words[2], CultureInfo.InvariantCulture), double.Parse(words[3], CultureInfo.InvariantCulture)));
                }

                // import a texture

                if (text.StartsWith("vt"))
                {
                    text = clsStringMethods.RemoveExtraSpaces(text);
                    string[] words = Regex.Split(text, " ");
                    // Texture lines may carry one, two or three values, and missing values are
                    // filled with 0.0, so "vt 0.5" becomes (0.5, 0, 0).
                    if (words.Length == 2)
                        objects[objectNum].Textures.Add(new clsVector3D(double.Parse(words[1], CultureInfo.InvariantCulture), 0.0, 0.0));
                    if (words.Length == 3)
                        objects[objectNum].Textures.Add(new clsVector3D(double.Parse(words[1], CultureInfo.InvariantCulture), double.Parse(words[2], CultureInfo.InvariantCulture), 0.0));
                    if (words.Length == 4)
                        objects[objectNum].Textures.Add(new clsVector3D(double.Parse(words[1], CultureInfo.InvariantCulture), double.Parse(words[2], CultureInfo.InvariantCulture), double.Parse(words[3], CultureInfo.InvariantCulture)));
                }

                // import a facet

                if (text.StartsWith("f "))
                {
                    text = clsStringMethods.RemoveExtraSpaces(text);
                    string[] words = Regex.Split(text, " ");
                    // The form of the whole face is decided from its first corner token only. Only
                    // the first three corners are read, so a quad keeps just its first triangle.
                    if (words[1].Contains("//"))
                    {
                        int[] vert = new int[3];
                        int[] norm = new int[3];

                        for (int i = 0; i < 3; ++i)
                        {
                            // Example: "5//2" splits into "5" and "2", giving vertex 4 and normal
                            // 1 after the shift to 0-based indices.
                            string[] nums = Regex.Split(words[i+1], "//");
                            // Indices are shifted from OBJ's 1-based to 0-based.
                            vert[i] = int.Parse(nums[0]) - 1;
                            norm[i] = int.Parse(nums[1]) - 1;
                        }
                        // This constructor takes each corner's vertex and normal interleaved, and
                        // leaves the facet without texture indices.
                        objects[objectNum].Facets.Add(new clsFacets(vert[0], norm[0], vert[1], norm[1], vert[2], norm[2]));
                    }
                    else
                    {
                        int[] vert = new int[3];
                        int[] text2 = new int[3];
                        int[] norm = new int[3];

                        for (int i = 0; i < 3; ++i)
                        {
                            // In the v/t/n form each token must have three parts; a bare "v" or
                            // "v/t" token leaves nums too short, and the index into it throws.
                            string[] nums = Regex.Split(words[i+1], "/");
                            vert[i] = int.Parse(nums[0]) - 1;
                            text2[i] = int.Parse(nums[1]) - 1;
                            norm[i] = int.Parse(nums[2]) - 1;
                        }
                        // The argument order here is vertex, normal, texture for each corner,
                        // while the token order in the file is vertex, texture, normal.
                        objects[objectNum].Facets.Add(new clsFacets(vert[0], norm[0], text2[0], vert[1], norm[1], text2[1], vert[2], norm[2], text2[2]));
                    }
                }
            }

            // The reader is closed only on the normal path; a parse exception leaves the new
            // object in the list, partly filled.
            fin.Close();
            stream.Dispose();
        }

        /// <summary>
        /// Returns true only if the file starts with "solid", ignoring case, and its length does
        /// not match the binary layout. A shorter file returns false.
        /// </summary>
        private bool CheckIsAscii(string filename)
        {
            // Stays false for files that do not begin with "solid", so those go straight to the
            // binary reader.
            bool result = false;
            
            // open the file

            FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            BinaryReader fin = new BinaryReader(stream);

            // check if the file starts with "solid", as a text file does

            string text = new string(fin.ReadChars(6));
            // ReadChars decodes up to six characters. A file shorter than five characters cannot
            // match "solid" and is treated as binary.
            if (text.ToLower().StartsWith("solid"))
                result = true;
            // 80 header bytes, the facet count, and 50 bytes a facet: a binary file after all.
            if (result && stream.Length >= 84)
            {
                // Byte 80 is where the binary layout keeps its 32-bit little-endian facet count.
                stream.Position = 80;
                // The 50L makes the product a long, so a large count read from a text header
                // cannot overflow. Example: a count of 2 predicts 84 + 100 = 184 bytes, so a
                // "solid" file of exactly 184 bytes is read as binary.
                result = stream.Length != 84 + 50L * fin.ReadUInt32();
            }
            
            fin.Close();
            stream.Dispose();

            return result;
        }

        /// <summary>
        /// Expects the usual ASCII layout: a "facet normal" line, then "outer loop", then exactly
        /// three "vertex" lines, then "endloop" and "endfacet". The vertex, endloop and endfacet
        /// lines are read inside the outer-loop branch instead of by the main loop.
        /// </summary>
        private void ImportSTLAscii(string filename, int objectNum)
        {
            // create the object

            objects.Add(new clsViewport3DObject());

            // open the file

            FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            StreamReader fin = new StreamReader(stream);

            // read the first line 

            string text = fin.ReadLine();
            // The first six characters are taken to be "solid " so the remainder is the name. For
            // example, "solid part1" gives "part1"; a line of six characters or fewer leaves the
            // previous name.
            if (text.Length > 6)
                objectName = text.Substring(6);

            while (fin.EndOfStream == false)
            {
                // Lines are lower-cased before matching, so "FACET" and "Outer" are recognised
                // too.
                text = fin.ReadLine();

                // remove leading and excess spaces

                text = text.ToLower();
                text = clsStringMethods.RemoveLeadingSpaces(text);
                text = clsStringMethods.RemoveExtraSpaces(text);

                // "facet normal nx ny nz" splits so that words[2..4] hold the normal components.
                if (text.StartsWith("facet"))
                {
                    string[] words = Regex.Split(text, " ");
                    double x = double.Parse(words[2], CultureInfo.InvariantCulture);
                    double y = double.Parse(words[3], CultureInfo.InvariantCulture);
                    double z = double.Parse(words[4], CultureInfo.InvariantCulture);
                    objects[objectNum].Normals.Add(new clsVector3D(x, y, z));
                }

                // The next three lines are read directly and taken to be "vertex x y z", with the
                // coordinates in words[1..3]; a missing or different line makes the parse throw.
                if (text.StartsWith("outer"))
                {
                    for (int i = 0; i < 3; ++i)
                    {
                        text = fin.ReadLine();

                        // remove leading and excess spaces

                        text = clsStringMethods.RemoveLeadingSpaces(text);
                        text = clsStringMethods.RemoveExtraSpaces(text);

                        string[] words = Regex.Split(text, " ");
                        double x = double.Parse(words[1], CultureInfo.InvariantCulture);
                        double y = double.Parse(words[2], CultureInfo.InvariantCulture);
                        double z = double.Parse(words[3], CultureInfo.InvariantCulture);
                        objects[objectNum].Vertices.Add(new clsVector4D(x, y, z, 1.0));
                    }

                    // Each facet gets three new vertices even where corners are shared with a
                    // neighbour, so the vertex count is three times the facet count.
                    int[] vert = new int[3];
                    int[] norm = new int[3];
                    // The indices point at the three vertices just added. For example, the second
                    // facet uses vertices 3, 4 and 5.
                    vert[0] = objects[objectNum].Vertices.Count - 3;
                    vert[1] = objects[objectNum].Vertices.Count - 2;
                    vert[2] = objects[objectNum].Vertices.Count - 1;
                    // All three corners share the most recent normal, the one from this facet's
                    // "facet normal" line.
                    norm[0] = objects[objectNum].Normals.Count - 1;
                    norm[1] = norm[0];
                    norm[2] = norm[0];
                    objects[objectNum].Facets.Add(new clsFacets(vert[0], norm[0], vert[1], norm[1], vert[2], norm[2]));
                    // These two reads skip "endloop" and "endfacet" without checking them.
                    text = fin.ReadLine();
                    text = fin.ReadLine();
                }
            }

            fin.Close();
            stream.Dispose();
        }

        /// <summary>
        /// Reads the fixed little-endian layout: an 80-byte header, a 32-bit facet count, then 50
        /// bytes per facet. Each facet holds twelve floats (normal, then three corners) followed by
        /// a 2-byte attribute field.
        /// </summary>
        private void ImportSTLBinary(string filename, int objectNum)
        {
            // create the object

            objects.Add(new clsViewport3DObject());

            // open the file

            FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            BinaryReader fin = new BinaryReader(stream);

            // read the 80 byte header and store it as the object name

            char[] header;
            // All 80 header bytes are decoded, so any padding bytes remain in objectName as
            // characters.
            header = System.Text.Encoding.UTF8.GetChars(fin.ReadBytes(80));
            objectName = new string(header);

            // get the number of facets

            UInt32 triangles = fin.ReadUInt32();

            // The int counter is compared with the unsigned count through widening to long. If the
            // file ends before the count is reached, a read throws and the object stays partly
            // filled.
            for (int i = 0; i < triangles; i++)
            {
                // read the normal

                double x = (double)fin.ReadSingle();
                // Single-precision values are widened to double, which adds no precision.
                double y = (double)fin.ReadSingle();
                double z = (double)fin.ReadSingle();

                objects[objectNum].Normals.Add(new clsVector3D(x, y, z));

                // read the triangle

                for (int j = 0; j < 3; ++j)
                {
                    double px = (double)fin.ReadSingle();
                    double py = (double)fin.ReadSingle();
                    double pz = (double)fin.ReadSingle();
                    objects[objectNum].Vertices.Add(new clsVector4D(px, py, pz, 1.0));
                }

                // As in the ASCII reader, the indices refer to the three vertices and the single
                // normal just appended.
                int[] vert = new int[3];
                int[] norm = new int[3];
                vert[0] = objects[objectNum].Vertices.Count - 3;
                vert[1] = objects[objectNum].Vertices.Count - 2;
                vert[2] = objects[objectNum].Vertices.Count - 1;
                norm[0] = objects[objectNum].Normals.Count - 1;
                norm[1] = norm[0];
                norm[2] = norm[0];
                // The attribute field read next is discarded, but reading it keeps the stream
                // aligned on the next 50-byte record.
                objects[objectNum].Facets.Add(new clsFacets(vert[0], norm[0], vert[1], norm[1], vert[2], norm[2]));

                // ignore the attribute byte count

                UInt16 ab = fin.ReadUInt16();
            }

            fin.Close();
            stream.Dispose();
        }

        /// <summary>
        /// Only the path X3D, Scene, Transform, Shape, IndexedFaceSet is followed. Element names
        /// are matched exactly and case-sensitively, and any other node at each level is skipped.
        /// </summary>
        private void ImportX3D(string filename)
        {
            clsXML xml = new clsXML(filename);

            // A document whose root is not X3D throws before any object is added.
            if (xml.HasRoot("X3D"))
            {
                XmlNodeList children = xml.GetRootChildNodeList();
                for (int i = 0; i < children.Count; ++i)
                {
                    switch (children[i].Name)
                    {
                        case "Scene": ReadX3DScene(children[i]); break;
                    }
                }
            }
            else
                throw new SystemException("Invalid X3D file");
        }

        private void ReadX3DScene(XmlNode node)
        {
            XmlNodeList children = node.ChildNodes;
            for (int i = 0; i < children.Count; ++i)
            {
                switch (children[i].Name)
                {
                    case "Transform": ReadX3DTransform(children[i]); break;
                }
            }
        }

        private void ReadX3DTransform(XmlNode node)
        {
            XmlNodeList children = node.ChildNodes;
            XmlAttributeCollection attributes = node.Attributes;
            for (int i = 0; i < children.Count; ++i)
            {
                switch (children[i].Name)
                {
                    case "Shape": ReadX3DShape(children[i]); break;
                }
            }
        }

        private void ReadX3DShape(XmlNode node)
        {
            XmlNodeList children = node.ChildNodes;
            XmlAttributeCollection attributes = node.Attributes;
            for (int i = 0; i < children.Count; ++i)
            {
                switch (children[i].Name)
                {
                    case "IndexedFaceSet": ReadX3DIndexedFaceSet(children[i]); break;
                }
            }
        }

        /// <summary>
        /// Reads one face set: coordIndex becomes a list of index triples and a Coordinate child
        /// becomes the vertex list. Then one new object is appended holding vertices and
        /// vertex-only facets. texCoordIndex and TextureCoordinate are not read, so texture data
        /// written by the generators below is not imported.
        /// </summary>
        private void ReadX3DIndexedFaceSet(XmlNode node)
        {
            XmlNodeList children = node.ChildNodes;
            XmlAttributeCollection attributes = node.Attributes;

            List<clsPoint3D> points = new List<clsPoint3D>();
            // clsPoint3D is used here as a holder for three vertex indices, not for a position.
            List<clsPoint3D> vertexnums = new List<clsPoint3D>();

            for (int i = 0; i < attributes.Count; ++i)
            {
                switch (attributes[i].Name)
                {
                    case "coordIndex":
                        {
                            // The text is split on the literal "-1" face terminators. For example,
                            // "0,1,2,-1,0,2,3,-1" gives "0,1,2,", ",0,2,3," and "".
                            string[] texts = Regex.Split(attributes[i].Value, "-1");
                            for (int k = 0; k < texts.Length; k++)
                            {
                                // Every chunk after the first begins with the comma that followed
                                // "-1", so it is removed before the split on commas.
                                if (texts[k].StartsWith(","))
                                    texts[k] = texts[k].Substring(1);
                                // Only comma-separated indices give three items; a space-separated
                                // list forms one item and is skipped.
                                string[] items = Regex.Split(texts[k], ",");
                                // Example: "0,1,2," splits into "0", "1", "2" and "", which passes
                                // the check as (0, 1, 2); the final empty chunk gives one item and
                                // is skipped. Faces with more than three indices keep only the
                                // first three.
                                if (items.Length >= 3)
                                {
                                    double x = double.Parse(items[0]);
                                    double y = double.Parse(items[1]);
                                    double z = double.Parse(items[2]);
                                    vertexnums.Add(new clsPoint3D(x, y, z));
                                }
                            }
                            break;
                        }
                }
            }

            for (int i = 0; i < children.Count; ++i)
            {
                switch (children[i].Name)
                {
                    // If there are several Coordinate children, the last one replaces the earlier
                    // lists.
                    case "Coordinate": points = ReadX3DCoordinate(children[i]); break;
                }
            }

            // create the new 3D object

            objects.Add(new clsViewport3DObject());
            // The new object is always the last in the list, so its index is Count - 1 and does
            // not depend on any caller value.
            int index = objects.Count - 1;
            for (int j = 0; j < points.Count; j++)
                objects[index].Vertices.Add(new clsVector4D(points[j].X, points[j].Y, points[j].Z, 1.0));

            for (int i = 0; i < vertexnums.Count; i++)
                objects[index].Facets.Add(new clsFacets((int)vertexnums[i].X, (int)vertexnums[i].Y, (int)vertexnums[i].Z));

            
        }

        /// <summary>
        /// Parses the point attribute as comma-separated "x y z" triples with single spaces and the
        /// invariant culture, the form the writers below produce.
        /// </summary>
        private List<clsPoint3D> ReadX3DCoordinate(XmlNode node)
        {
            XmlNodeList children = node.ChildNodes;
            XmlAttributeCollection attributes = node.Attributes;

            List<clsPoint3D> points = new List<clsPoint3D>();

            for (int i = 0; i < attributes.Count; ++i)
            {
                string[] words;
                switch (attributes[i].Name)
                {
                    case "point":
                        // After this split no chunk can start with a comma. A space after a comma
                        // makes the first item empty, and the parse of that item throws.
                        words = Regex.Split(attributes[i].Value, ",");
                        for (int k = 0; k < words.Length; k++)
                        {
                            if (words[k].StartsWith(","))
                                words[k] = words[k].Substring(1);
                            // Chunks with fewer than three space-separated items, such as a
                            // trailing empty chunk, are skipped.
                            string[] items = Regex.Split(words[k], " ");
                            if (items.Length >= 3)
                            {
                                double x = double.Parse(items[0], CultureInfo.InvariantCulture);
                                double y = double.Parse(items[1], CultureInfo.InvariantCulture);
                                double z = double.Parse(items[2], CultureInfo.InvariantCulture);
                                points.Add(new clsPoint3D(x, y, z));
                            }
                        }
                        break;
                }
            }

            return points;
        }

        /// <summary>
        /// Builds a closed solid over a disc of radius zfit.MaxR in a fixed vertex order. Index 0
        /// is the centre. Blocks of merid points follow: rings 1..rings on the sag surface, a
        /// repeat of the outer ring, the outer ring at z = 0, and merid copies of the origin at z =
        /// 0. This gives 1 + (rings + 3) * merid vertices; for example, rings = 2 and merid = 4
        /// gives 21.
        /// </summary>
        public static void Zernike2X3D(string filename, clsZernike zfit, int rings, int merid, string textureFile)
        {
            string tab = "  ";
            string tab4 = tab + tab + tab + tab;

            // open the file

            FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.Write);
            StreamWriter fout = new StreamWriter(stream);

            // The document is written line by line as text. The nesting follows X3D, Scene, Shape,
            // Appearance, IndexedFaceSet, which is the same path ImportX3D walks apart from the
            // Transform level.
            fout.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            fout.WriteLine("<!DOCTYPE X3D PUBLIC \"ISO//Web3D//DTD X3D 3.1//EN\" \"http://www.web3d.org/specifications/x3d-3.1.dtd\">");
            fout.WriteLine("<X3D xsd:noNamespaceSchemaLocation=\"http://www.web3d.org/specifications/x3d-3.1.xsd\" version=\"3.1\" profile=\"Immersive\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema-instance\">");
            fout.WriteLine(string.Format("{0}<Scene>", tab));
            fout.WriteLine(string.Format("{0}{0}<Shape>", tab));
            fout.WriteLine(string.Format("{0}{0}{0}{0}<Appearance>", tab));
            fout.WriteLine(string.Format("{0}{0}{0}{0}{0}<ImageTexture url= \"{1}\"/>",tab, textureFile));
            fout.WriteLine(string.Format("{0}{0}{0}{0}</Appearance>", tab));

            // create the facet numbers

            string indices = "coordIndex='";
            string indices2 = "texCoordIndex='"; // texture coordinates

            // cap rings

            for (int m = 1; m < merid; m++)
            {
                // The top cap is a fan from the centre, vertex 0, to ring 1 (indices 1..merid),
                // one triangle per pair of neighbouring points.
                indices += string.Format("0,{0},{1},-1,", m, m + 1);
                indices2 += string.Format("0,{0},{1},-1,", m, m + 1);
            }
            // This closes the fan across the seam, from the last ring point back to the first.
            indices += string.Format("0,{0},1,-1,", merid);
            indices2 += string.Format("0,{0},1,-1,", merid);
            // Kept outside the loops because the bottom cap's seam triangle reuses the last value
            // set in its loop.
            int vertex = 0;

            // merid rings

            for (int r = 1; r <= (rings+1); r++)
            {
                for (int m = 1; m < merid; m++)
                {
                    // Block k holds indices (k - 1) * merid + 1 to k * merid. Each step joins
                    // block r to block r + 1 with two triangles per quad. For example, with merid
                    // = 4 and r = 1, m = 1 gives (1, 5, 6) and (1, 6, 2).
                    vertex = (r - 1) * merid + m;
                    int v2 = r * merid + m;
                    int v3 = r * merid + m + 1;
                    int v4 = (r - 1) * merid + m + 1;
                    indices += string.Format("{0},{1},{2},-1,", vertex, v2, v3);
                    indices += string.Format("{0},{1},{2},-1,", vertex, v3, v4);
                    indices2 += string.Format("{0},{1},{2},-1,", vertex, v2, v3);
                    indices2 += string.Format("{0},{1},{2},-1,", vertex, v3, v4);
                }
                // These two triangles close each band across the seam, joining the last point of
                // each block to the first. With rings + 1 bands the last band joins the repeated
                // outer ring to the z = 0 ring, forming the side wall.
                indices += string.Format("{0},{1},{2},-1,", r * merid, (r + 1) * merid, r * merid + 1);
                indices += string.Format("{0},{1},{2},-1,", r * merid, r * merid + 1, (r - 1) * merid + 1);
                indices2 += string.Format("{0},{1},{2},-1,", r * merid, (r + 1) * merid, r * merid + 1);
                indices2 += string.Format("{0},{1},{2},-1,", r * merid, r * merid + 1, (r - 1) * merid + 1);
            }

            // bottom cap

            for (int m = 1; m < merid; m++)
            {
                // The bottom fan runs from the origin copies, block rings + 3, to the z = 0 ring,
                // block rings + 2, with its corners in reverse order compared with the top fan.
                vertex = (rings + 2) * merid + m;
                int v2 = (rings + 1) * merid + m + 1;
                int v3 = (rings + 1) * merid + m;
                indices += string.Format("{0},{1},{2},-1,", vertex, v2, v3);
                indices2 += string.Format("{0},{1},{2},-1,", vertex, v2, v3);
            }
            // The seam triangle uses the last vertex from the loop. With rings = 2 and merid = 4
            // it is (19, 13, 16).
            indices += string.Format("{0},{1},{2},-1,", vertex, (rings + 1) * merid + 1, (rings + 2) * merid);
            indices2 += string.Format("{0},{1},{2},-1,", vertex, (rings + 1) * merid + 1, (rings + 2) * merid);

            // remove last ","

            indices = indices.Substring(0, indices.Length - 1);
            indices2 = indices2.Substring(0, indices2.Length - 1);
            indices += "'";
            indices2 += "'";
            fout.WriteLine(string.Format("{0}{0}{0}<IndexedFaceSet {1} {2}>", tab, indices, indices2));

            // create vertex points

            double dr = zfit.MaxR / rings;
            double dphi = 2.0 * Math.PI / merid;
            // Every coordinate is multiplied by this factor, and every height is first raised by
            // dz, so the base plane z = 0 lies below the surface by dz in fit units.
            double radOn3Dworld = 0.018; // scale to real world, wide view 
            double dz = 1.0;

            // The centre uses the sag at (0, 0) and default number formatting, while the other
            // points use six decimals.
            string points = string.Format(CultureInfo.InvariantCulture, "point='0.0 0.0 {0},", radOn3Dworld*(zfit.GetSag(0.0, 0.0) + dz));

            // Ring r, meridian m lies at radius r * dr and angle m * dphi, with the height taken
            // from zfit.GetSag at that point.
            for (int r = 1; r <= rings; r++)
            {
                for (int m = 0; m < merid; m++)
                {
                    double x = r * dr * Math.Cos(m * dphi);
                    double y = r * dr * Math.Sin(m * dphi);
                    double z = zfit.GetSag(x, y);
                    points += string.Format(CultureInfo.InvariantCulture, "{0:f6} {1:f6} {2:f6},", radOn3Dworld*x, radOn3Dworld*y, radOn3Dworld*(z + dz)); 
                }
            }
            // The outer ring is written a second time at the same heights. It starts the side wall
            // and has its own texture coordinates.
            for (int m = 0; m < merid; m++)
            {
                double x = rings * dr * Math.Cos(m * dphi);
                double y = rings * dr * Math.Sin(m * dphi);
                double z = zfit.GetSag(x, y);
                points += string.Format(CultureInfo.InvariantCulture, "{0:f6} {1:f6} {2:f6},", radOn3Dworld * x, radOn3Dworld * y, radOn3Dworld * (z + dz));
            }
            // The same outer ring is dropped to z = 0 to form the bottom edge of the side wall.
            for (int m = 0; m < merid; m++)
            {
                double x = rings * dr * Math.Cos(m * dphi);
                double y = rings * dr * Math.Sin(m * dphi);
                points += string.Format(CultureInfo.InvariantCulture, "{0:f6} {1:f6} {2},", radOn3Dworld * x, radOn3Dworld * y, 0.0);
            }

            // merid copies of the origin stand in the bottom fan's block, so the block arithmetic
            // used for the rings also works for the bottom cap.
            for (int m = 0; m < merid; m++)
                points += "0.0 0.0 0.0,";
            points = points.Substring(0, points.Length - 1);
            points += "'";
            fout.WriteLine(string.Format("{0}{0}{0}{0}<Coordinate {1}/>", tab, points));

            // create vertex texture points

            points = string.Format("point='0.5 0.5,");

            // One texture point is written per vertex in the same order, 1 + (rings + 3) * merid
            // in all. The surface rings map to radius 0.25 * r * dr around (0.5, 0.5), and the
            // three extra blocks use 0.4, 0.49 and 0.49 times rings * dr.
            for (int r = 1; r <= rings; r++)
            {
                for (int m = 0; m < merid; m++)
                {
                    double x = .5 + .25 * r * dr * Math.Cos(m * dphi);
                    double y = .5 + .25 * r * dr * Math.Sin(m * dphi);
                    points += string.Format(CultureInfo.InvariantCulture, "{0:f4} {1:f4},", x, y);
                }
            }
            for (int m = 0; m < merid; m++)
            {
                double x = .5 + .4 * rings * dr * Math.Cos(m * dphi);
                double y = .5 + .4 * rings * dr * Math.Sin(m * dphi);
                points += string.Format(CultureInfo.InvariantCulture, "{0:f4} {1:f4},", x, y);
            }
            for (int m = 0; m < merid; m++)
            {
                double x = .5 + .49 * rings * dr * Math.Cos(m * dphi);
                double y = .5 + .49 * rings * dr * Math.Sin(m * dphi);
                points += string.Format(CultureInfo.InvariantCulture, "{0:f4} {1:f4},", x, y);

            }
            for (int m = 0; m < merid; m++)
            {
                double x = .5 + .49 * rings * dr * Math.Cos(m * dphi);
                double y = .5 + .49 * rings * dr * Math.Sin(m * dphi);
                points += string.Format(CultureInfo.InvariantCulture, "{0:f4} {1:f4},", x, y);
            }

            points = points.Substring(0, points.Length - 1);
            points += "'";
            fout.WriteLine(string.Format("{0}{0}{0}{0}<TextureCoordinate {1}/>", tab, points));


            fout.WriteLine(string.Format("{0}{0}{0}</IndexedFaceSet>", tab));
            fout.WriteLine(string.Format("{0}{0}</Shape>", tab));
            fout.WriteLine(string.Format("{0}</Scene>", tab));
            fout.WriteLine("</X3D>");

            fout.Close();
            stream.Dispose();
        }

        /// <summary>
        /// zdata is indexed [ring, meridian]. Row 0 is the centre and its first value is used for
        /// the apex, so rings = rows - 1 and merid = columns. The radius is normalised to 1 and the
        /// output is a solid with a back floor. The vertex blocks are the same as in Zernike2X3D up
        /// to the z = 0 outer ring. After it come an inset ring at z = 0, the same inset ring
        /// raised to the back height, and merid copies of the back centre. This gives 1 + (rings +
        /// 5) * merid vertices; for example, 3 × 8 data gives 57.
        /// </summary>
        public static void Polar2X3D(string filename, double[,] zdata, double dc, double scale, double minThickness_mm, string textureFile)
        {
            // ex.Min gives minZ, which sets the height of the back floor below.
            clsExtremum ex = new clsExtremum(zdata);

            // Only zdata[0, 0] is used for the apex, so the other entries of row 0 are not read.
            double maxZ = zdata[0, 0];
            double minZ = ex.Min;
            int merid = zdata.GetLength(1);
            int rings = zdata.GetLength(0) - 1;

            string tab = "  ";
            string tab4 = tab + tab + tab + tab;

            // open the file

            FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.Write);
            StreamWriter fout = new StreamWriter(stream);

            fout.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            fout.WriteLine("<!DOCTYPE X3D PUBLIC \"ISO//Web3D//DTD X3D 3.1//EN\" \"http://www.web3d.org/specifications/x3d-3.1.dtd\">");
            fout.WriteLine("<X3D xsd:noNamespaceSchemaLocation=\"http://www.web3d.org/specifications/x3d-3.1.xsd\" version=\"3.1\" profile=\"Immersive\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema-instance\">");
            fout.WriteLine(string.Format("{0}<Scene>", tab));
            fout.WriteLine(string.Format("{0}{0}<Shape>", tab));
            fout.WriteLine(string.Format("{0}{0}{0}{0}<Appearance>", tab));
            fout.WriteLine(string.Format("{0}{0}{0}{0}{0}<ImageTexture url= \"{1}\"/>", tab, textureFile));
            fout.WriteLine(string.Format("{0}{0}{0}{0}</Appearance>", tab));

            // create the facet numbers

            string indices = "coordIndex='";
            string indices2 = "texCoordIndex='";

            // cap rings

            for (int m = 1; m < merid; m++)
            {
                // The top cap and band pattern are the same as in Zernike2X3D; only the band count
                // and the back blocks differ.
                indices += string.Format("0,{0},{1},-1,", m, m + 1);
                indices2 += string.Format("0,{0},{1},-1,", m, m + 1);
            }
            indices += string.Format("0,{0},1,-1,", merid);
            indices2 += string.Format("0,{0},1,-1,", merid);
            int vertex = 0;

            // merid rings

            for (int r = 1; r <= rings+3; r++)
            {
                for (int m = 1; m < merid; m++)
                {
                    // rings + 3 bands are joined. After the surface bands come the side wall
                    // (repeated outer ring to z = 0 ring), the base annulus (z = 0 ring to inset z
                    // = 0 ring), and the inner wall (inset ring up to the raised inset ring).
                    vertex = (r - 1) * merid + m;
                    int v2 = r * merid + m;
                    int v3 = r * merid + m + 1;
                    int v4 = (r - 1) * merid + m + 1;
                    indices += string.Format("{0},{1},{2},-1,", vertex, v2, v3);
                    indices += string.Format("{0},{1},{2},-1,", vertex, v3, v4);
                    indices2 += string.Format("{0},{1},{2},-1,", vertex, v2, v3);
                    indices2 += string.Format("{0},{1},{2},-1,", vertex, v3, v4);
                }
                indices += string.Format("{0},{1},{2},-1,", r * merid, (r + 1) * merid, r * merid + 1);
                indices += string.Format("{0},{1},{2},-1,", r * merid, r * merid + 1, (r - 1) * merid + 1);
                indices2 += string.Format("{0},{1},{2},-1,", r * merid, (r + 1) * merid, r * merid + 1);
                indices2 += string.Format("{0},{1},{2},-1,", r * merid, r * merid + 1, (r - 1) * merid + 1);
            }

            // bottom cap

            for (int m = 1; m < merid; m++)
            {
                // The back floor: a fan from the back-centre points to the raised inner back ring,
                // the last ring that the loop above reaches.
                vertex = (rings + 4) * merid + m;
                // The rim of this fan is block rings + 4, the raised inset ring, and its centre
                // points are block rings + 5.
                int v2 = (rings + 3) * merid + m + 1;
                int v3 = (rings + 3) * merid + m;
                indices += string.Format("{0},{1},{2},-1,", vertex, v2, v3);
                indices2 += string.Format("{0},{1},{2},-1,", vertex, v2, v3);
            }
            // The seam triangle reuses the last fan vertex, as in the Zernike version.
            indices += string.Format("{0},{1},{2},-1,", vertex, (rings + 3) * merid + 1, (rings + 4) * merid);
            indices2 += string.Format("{0},{1},{2},-1,", vertex, (rings + 3) * merid + 1, (rings + 4) * merid);

            // remove last ","

            indices = indices.Substring(0, indices.Length - 1);
            indices2 = indices2.Substring(0, indices2.Length - 1);
            indices += "'";
            indices2 += "'";
            fout.WriteLine(string.Format("{0}{0}{0}<IndexedFaceSet {1} {2}>", tab, indices, indices2));

            // create vertex points

            double dr = 1.0 / rings;
            double dphi = 2.0 * Math.PI / merid;

            // The centre height is zdata[0, 0] raised by dc, then scaled like every other
            // coordinate.
            string points = string.Format(CultureInfo.InvariantCulture, "point='0.0 0.0 {0},", scale * (maxZ + dc));

            // write sag surface points

            for (int r = 1; r <= rings; r++)
            {
                for (int m = 0; m < merid; m++)
                {
                    double x = r * dr * Math.Cos(m * dphi);
                    double y = r * dr * Math.Sin(m * dphi);
                    // Heights come straight from the grid; row r is the ring at radius r / rings.
                    double z = zdata[r, m];
                    points += string.Format(CultureInfo.InvariantCulture, "{0:f6} {1:f6} {2:f6},", scale * x, scale * y, scale * (z + dc));
                }
            }

            // write the first (top) extension

            for (int m = 0; m < merid; m++)
            {
                // The outer ring is repeated at the surface heights to start the side wall, giving
                // it separate texture coordinates.
                double x = rings * dr * Math.Cos(m * dphi);
                double y = rings * dr * Math.Sin(m * dphi);
                double z = zdata[rings, m];
                points += string.Format(CultureInfo.InvariantCulture, "{0:f6} {1:f6} {2:f6},", scale * x, scale * y, scale * (z + dc));
            }

            // write the second (bottom) extension down 

            for (int m = 0; m < merid; m++)
            {
                double x = rings * dr * Math.Cos(m * dphi);
                double y = rings * dr * Math.Sin(m * dphi);
                // The outer ring dropped to z = 0 forms the bottom edge of the side wall.
                points += string.Format(CultureInfo.InvariantCulture, "{0:f6} {1:f6} {2},", scale * x, scale * y, 0.0);
            }

            // create vertices for the back with minimum solid thickness

            double eps = 0.001 * minThickness_mm/scale;  // minimum thickness

            // eps is chosen so that scale * eps equals minThickness_mm / 1000. For example, 2 mm
            // with scale 0.05 gives eps = 0.04, and a scaled wall of 0.002. This inset ring at z =
            // 0 lies eps inside the outer ring.
            for (int m = 0; m < merid; m++)
            {
                double x1 = (rings * dr - eps) * Math.Cos(m * dphi);
                double y1 = (rings * dr - eps) * Math.Sin(m * dphi);
                points += string.Format(CultureInfo.InvariantCulture, "{0:f6} {1:f6} {2},", scale * x1, scale * y1, 0.0);
            }
            for (int m = 0; m < merid; m++)
            {
                double x1 = (rings * dr - eps) * Math.Cos(m * dphi);
                double y1 = (rings * dr - eps) * Math.Sin(m * dphi);
                // The back floor sits at dc + minZ - eps, eps below the lowest grid height, so the
                // solid is at least scale * eps thick where the surface is lowest.
                points += string.Format(CultureInfo.InvariantCulture, "{0:f6} {1:f6} {2},", scale * x1, scale * y1, scale * (dc + minZ - eps));
            }

            // center vertex

            for (int m = 0; m < merid; m++)
                points += string.Format(CultureInfo.InvariantCulture, "0.0 0.0 {0},", scale * (dc + minZ-eps));

            // The trailing comma after the last point is trimmed before the closing quote.
            points = points.Substring(0, points.Length - 1);
            points += "'";
            fout.WriteLine(string.Format("{0}{0}{0}{0}<Coordinate {1}/>", tab, points));

            // create vertex texture points

            points = string.Format("point='0.5 0.5,");

            // One texture point is written per vertex, 1 + (rings + 5) * merid in all. Since rings
            // * dr = 1, the surface maps to radii up to 0.25 around (0.5, 0.5). The five extra
            // blocks follow at 0.35, 0.4, 0.43, 0.47 and 0.49.
            for (int r = 1; r <= rings; r++)
            {
                for (int m = 0; m < merid; m++)
                {
                    double x = .5 + .25 * r * dr * Math.Cos(m * dphi);
                    double y = .5 + .25 * r * dr * Math.Sin(m * dphi);
                    points += string.Format(CultureInfo.InvariantCulture, "{0:f4} {1:f4},", x, y);
                }
            }
            // Each extra block gets its own radius, so the wall and back faces sample separate
            // bands of the texture image.
            for (int m = 0; m < merid; m++)
            {
                double x = .5 + .35 * rings * dr * Math.Cos(m * dphi);
                double y = .5 + .35 * rings * dr * Math.Sin(m * dphi);
                points += string.Format(CultureInfo.InvariantCulture, "{0:f4} {1:f4},", x, y);
            }
            for (int m = 0; m < merid; m++)
            {
                double x = .5 + .4 * rings * dr * Math.Cos(m * dphi);
                double y = .5 + .4 * rings * dr * Math.Sin(m * dphi);
                points += string.Format(CultureInfo.InvariantCulture, "{0:f4} {1:f4},", x, y);

            }
            for (int m = 0; m < merid; m++)
            {
                double x = .5 + .43 * rings * dr * Math.Cos(m * dphi);
                double y = .5 + .43 * rings * dr * Math.Sin(m * dphi);
                points += string.Format(CultureInfo.InvariantCulture, "{0:f4} {1:f4},", x, y);
            }
            for (int m = 0; m < merid; m++)
            {
                double x = .5 + .47 * rings * dr * Math.Cos(m * dphi);
                double y = .5 + .47 * rings * dr * Math.Sin(m * dphi);
                points += string.Format(CultureInfo.InvariantCulture, "{0:f4} {1:f4},", x, y);
            }
            // The back-centre copies map to the 0.49 ring rather than to the image centre.
            for (int m = 0; m < merid; m++)
            {
                double x = .5 + .49 * rings * dr * Math.Cos(m * dphi);
                double y = .5 + .49 * rings * dr * Math.Sin(m * dphi);
                points += string.Format(CultureInfo.InvariantCulture, "{0:f4} {1:f4},", x, y);
            }
            

            // As with the coordinates, the point count must match the vertex count, or
            // texCoordIndex would refer past the end of this list.
            points = points.Substring(0, points.Length - 1);
            points += "'";
            fout.WriteLine(string.Format("{0}{0}{0}{0}<TextureCoordinate {1}/>", tab, points));

            fout.WriteLine(string.Format("{0}{0}{0}</IndexedFaceSet>", tab));
            fout.WriteLine(string.Format("{0}{0}</Shape>", tab));
            fout.WriteLine(string.Format("{0}</Scene>", tab));
            fout.WriteLine("</X3D>");

            fout.Close();
            stream.Dispose();
        }


    }
}
