/*
 * Reads a DAC surface file into clsDACSurface objects, each holding an array of clsDACRing, plus a
 * text summary. The constructor runs three steps in a fixed order. CreateElementStack turns the
 * file into a flat list of tokens. ParseStack walks that list with a moving index to fill the
 * header fields and build the surfaces. CreateSummary2 turns the surfaces into text lines. The
 * order matters: ParseStack needs the stack, and CreateSummary2 needs surfaces and nSurfs. A
 * separate line-based path (read, ReadSurface, ReadRing, ReadZOffsets) and the fixed-precision
 * CreateSummary are not called from the constructor.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Animation;

using System.IO;

#endregion

namespace Theta
{
    public class clsDACReader
    {
        #region Fields

        /// <summary>
        /// Set only by read: 1 when the file is missing, 2 when the first line starts with neither
        /// SB nor SF, and 3 when a front file has non-zero diagnostic marks. The constructor's path
        /// leaves it at 0.
        /// </summary>
        private int errorCode;            // the error code
        private string filename;          // File to be read
        /// <summary>
        /// Starts as undefined. ParseStack sets front when the header contains F and back when it
        /// contains B; B wins when both appear, because it is tested second.
        /// </summary>
        private DACFileSurface surfaceType;    // 0 front, 1 back
        private bool isRotationallySymmetric; // Are surfaces rotationally symmetric.
        
        private int nEdgeCurves;          // Number of edge curves
        /// <summary>
        /// Length of the surfaces array. Both summary methods loop up to it, so it must match the
        /// array built in ParseStack.
        /// </summary>
        private int nSurfs;

        private int nDiagnosticMarks;
        private double horizontalOpticZoneRadius;
        private double verticalOpticZoneRadius;
        private double opticZoneDiameter;
        private double overallDiameter;
        private int partsToCut;
        private double centerThickness;
        private double edgeRadius;
        private double sagWithoutEdgeRadius;

        private double frontBevelRadius;
        private double frontBevelWidth;
        private int frontBevelDiagMarks;

        /// <summary>
        /// Filled by ParseStack, one entry per surface in file order.
        /// </summary>
        private clsDACSurface[] surfaces;
        private List<string> summary;
        /// <summary>
        /// Flat token list from CreateElementStack. ParseStack reads it by index, and tokens
        /// beginning with a backslash count as comments.
        /// </summary>
        private List<string> stack;

        /// <summary>
        /// Header options set by ParseStack. With hasTags, one extra token is skipped before each
        /// surface spec and each ring.
        /// </summary>
        private bool hasTags;
        private bool hasEdge;
        private bool hasFrontBevel;

        #endregion

        #region Constructor

        /// <summary>
        /// Each step depends on the state left by the one before, so the three calls must stay in
        /// this order.
        /// </summary>
        public clsDACReader(string filename)
        {
            errorCode = 0;
            surfaceType = DACFileSurface.undefined;
            isRotationallySymmetric = true;
            this.filename = filename;
            summary = new List<string>();

            CreateElementStack();
            ParseStack();
            CreateSummary2();
        }

        #endregion

        #region Properties
        public clsDACSurface[] Surfaces
        {
            get { return this.surfaces; }
        }

        public double OverallDiameter
        {
            get { return this.overallDiameter; }
        }

        public List<string> Summary
        {
            get { return this.summary; }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// The token list is only created when the file exists. ParseStack reads stack[0] without a
        /// check.
        /// </summary>
        private void CreateElementStack()
        {
            FileInfo file = new FileInfo(filename);
            if (file.Exists) 
            {
                stack = new List<string>();
                FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fs);
                while (!sr.EndOfStream)
                {
                    // Each line is split on line ends, spaces, tabs and semicolons. With
                    // StringSplitOptions.None, repeated separators leave empty pieces.
                    string[] lineArray = sr.ReadLine().Split(
                        new string[] {"\r\n","\n"," ","\t",";"},StringSplitOptions.None);
                    for (int i = 0;i < lineArray.Length;i++)
                    {
                        int j = i;
                        // A piece starting with a backslash absorbs the rest of its line, joined
                        // with single spaces, and the outer loop then ends. For example, 0.5 \zone
                        // radius becomes the tokens "0.5" and "\zone radius", and SkipComments
                        // later steps over the second.
                        if (lineArray[i].StartsWith("\\"))
                        {
                            for (int k = i + 1; k < lineArray.Length; k++)
                            {
                                lineArray[i] += " ";
                                lineArray[i] += lineArray[k];
                            }
                            i = lineArray.Length;
                        }
                        // Empty pieces are dropped, so the stack holds only real tokens and
                        // comments.
                        if (lineArray[j] != "") stack.Add(lineArray[j]);
                    }
                }
                
                sr.Close();
                fs.Dispose();
            }
        }

        /// <summary>
        /// Consumes tokens strictly in file order. Every value is reached through SkipComments(n +
        /// 1), which advances past the previous token and any comments. Reading a field out of
        /// order, or leaving one out, shifts every later value.
        /// </summary>
        private void ParseStack()
        {
            int n = 0;      // Stack location
            string header = stack[n];
            string temp = header;

            // The first token holds option letters. For example, "SBE" sets hasTags, a back
            // surface and hasEdge.
            if (header.StartsWith("S")) hasTags = true;
            if (header.Contains("F")) surfaceType = DACFileSurface.front;
            if (header.Contains("B")) surfaceType = DACFileSurface.back;

            // Any of L, T, C or H in the header makes the reader throw before anything else is
            // parsed.
            if (header.Contains("L") || header.Contains("T") || header.Contains("C") || header.Contains("H"))
            {
                throw new SystemException("Options LTCVH not supported in this reader");
            }

            if (header.Contains("V")) hasFrontBevel = true;
            if (header.Contains("E")) hasEdge = true;
            // A symmetry token of "0" means rotationally symmetric; any other token means not.
            n = SkipComments(n + 1);
            if (stack[n] == "0")
            {
                isRotationallySymmetric = true;
            }
            else
            {
                isRotationallySymmetric = false;
            }
            
            n = SkipComments(n + 1);
            // The next six tokens are, in order: the surface count, the horizontal and vertical
            // optic zone radii, the optic zone diameter, the overall diameter and the parts count.
            nSurfs = int.Parse(stack[n]);

            n = SkipComments(n + 1);
            horizontalOpticZoneRadius = double.Parse(stack[n], CultureInfo.InvariantCulture);

            n = SkipComments(n + 1);
            verticalOpticZoneRadius = double.Parse(stack[n], CultureInfo.InvariantCulture);

            n = SkipComments(n + 1);
            opticZoneDiameter = double.Parse(stack[n], CultureInfo.InvariantCulture);

            n = SkipComments(n + 1);
            overallDiameter = double.Parse(stack[n], CultureInfo.InvariantCulture);

            n = SkipComments(n + 1);
            partsToCut = int.Parse(stack[n]);

            // Front files carry a center thickness and a diagnostic mark count at this point. Back
            // files instead carry an edge radius and a sag without edge radius.
            if (surfaceType == DACFileSurface.front)
            {
                n = SkipComments(n + 1);
                centerThickness = double.Parse(stack[n], CultureInfo.InvariantCulture);

                n = SkipComments(n + 1);
                nDiagnosticMarks = int.Parse(stack[n]);
            }

            if (surfaceType == DACFileSurface.back)
            {
                n = SkipComments(n + 1);
                edgeRadius = double.Parse(stack[n], CultureInfo.InvariantCulture);

                n = SkipComments(n + 1);
                sagWithoutEdgeRadius = double.Parse(stack[n], CultureInfo.InvariantCulture);
            }

            // Bevel values are present only for back files whose header has V and whose edge
            // radius is non-zero. A non-zero bevel diagnostic mark count throws.
            if (surfaceType == DACFileSurface.back && (temp.Contains("V")) && edgeRadius != 0) 
            {
                n = SkipComments(n + 1);
                frontBevelRadius = double.Parse(stack[n], CultureInfo.InvariantCulture);
                n = SkipComments(n + 1);
                frontBevelWidth = double.Parse(stack[n], CultureInfo.InvariantCulture);
                n = SkipComments(n + 1);
                frontBevelDiagMarks = int.Parse(stack[n]);
                if (frontBevelDiagMarks != 0) throw new SystemException();
            }

            // With E in a back file, the edge curve count is followed by a pair of values per
            // curve. The pairs are parsed so the index moves past them; they are not stored.
            if (surfaceType == DACFileSurface.back && (temp.Contains("E")))
            {
                n = SkipComments(n + 1);
                nEdgeCurves = int.Parse(stack[n]);
                for (int i = 0; i < nEdgeCurves; i++)
                {
                    n = SkipComments(n + 1);
                    double zEdgeCurve = double.Parse(stack[n], CultureInfo.InvariantCulture);
                    n = SkipComments(n + 1);
                    double rCurve = double.Parse(stack[n], CultureInfo.InvariantCulture);
                }
            }

            surfaces = new clsDACSurface[nSurfs];

            // Per surface, in order: an optional tag, the spec (0 symmetric, 1 not), x start, x
            // end, a direction token for every surface after the first, the blend radius, the ring
            // count, then the rings.
            for (int i = 0; i < nSurfs; i++ )
            {
                n = SkipComments(n + 1);
                if (hasTags) n = SkipComments(n + 1);
                int spec = int.Parse(stack[n]);
                // These locals shadow the fields of the same names, so per-surface settings never
                // change the file-level isRotationallySymmetric or hasFrontBevel.
                bool isRotationallySymmetric = true;
                bool hasFrontBevel = false;
                bool hasDirectionAngles = false;
                switch (spec)
                {
                    case 0:
                        {
                            isRotationallySymmetric = true;
                            break;
                        }
                    case 1:
                        {
                            isRotationallySymmetric = false;
                            break;
                        }
                    default:
                        {
                            // Any spec other than 0 or 1 throws.
                            throw new SystemException("Bevels and direction angles not supported yet");
                        }
                }

                n = SkipComments(n + 1);
                double xStart = double.Parse(stack[n], CultureInfo.InvariantCulture);
                n = SkipComments(n + 1);
                double xEnd = double.Parse(stack[n], CultureInfo.InvariantCulture);
                n = SkipComments(n + 1);
                // The first surface has no direction token and always gets true. Later surfaces
                // get false only when the token is "1".
                bool directionFlag = true;
                if (i != 0)
                {
                    if (stack[n] == "1") directionFlag = false;
                    n = SkipComments(n + 1);
                }
                double blendRadius = double.Parse(stack[n], CultureInfo.InvariantCulture);
                n = SkipComments(n + 1);
                int nRings = int.Parse(stack[n]);
               
                clsDACRing[] rings = new clsDACRing[nRings];
                for (int j = 0; j < nRings; j++)
                {
                    
                    // A symmetric ring is an optional tag followed by x and z.
                    if (isRotationallySymmetric)
                    {
                        n = SkipComments(n + 1);
                        if (hasTags) n = SkipComments(n + 1);
                        double xj = double.Parse(stack[n], CultureInfo.InvariantCulture);
                        n = SkipComments(n + 1);
                        double zj = double.Parse(stack[n], CultureInfo.InvariantCulture);
                        rings[j] = new clsDACRing(xj, zj);
                    }
                    else
                    {
                        // A non-symmetric ring is an optional tag, then x, z and an offset count.
                        // When the count is non-zero a rotation angle follows, then another
                        // optional tag, then that many offsets. For example, "2.0 0.01 4 45 a b c
                        // d" with no tags yields x 2.0, z 0.01, angle 45 and four offsets.
                        n = SkipComments(n + 1);
                        if (hasTags) n = SkipComments(n + 1);
                        double xj = double.Parse(stack[n], CultureInfo.InvariantCulture);
                        n = SkipComments(n + 1);
                        double zj = double.Parse(stack[n], CultureInfo.InvariantCulture);
                        n = SkipComments(n + 1);
                        int nAngles = int.Parse(stack[n]);
                        n = SkipComments(n + 1);

                        double rotationAngle = 0;
                        // With a count of zero there is no angle token; the angle stays 0 and the
                        // ring gets an empty offset array.
                        if (nAngles != 0)
                        {
                            rotationAngle = double.Parse(stack[n], CultureInfo.InvariantCulture);
                            n = SkipComments(n + 1);
                        }
                        if (hasTags) n = SkipComments(n + 1);
                        double[] zOffsets = null;
                        // n ends one token past the ring (its offsets, if any), so it is stepped
                        // back to let the next ring's SkipComments(n + 1) land on its first token.
                        if (nAngles > 0)
                        {
                            zOffsets = new double[nAngles];
                            for (int k = 0; k < nAngles; k++)
                            {
                                zOffsets[k] = double.Parse(stack[n], CultureInfo.InvariantCulture);
                                n = SkipComments(n + 1);
                            }
                        }
                        n--;
                        rings[j] = new clsDACRing(xj, zj, rotationAngle, zOffsets);

                    }

                }
                surfaces[i] = new clsDACSurface(xStart, xEnd, directionFlag, blendRadius, rings,
                    isRotationallySymmetric, hasFrontBevel, hasDirectionAngles);

            }
        }

        /// <summary>
        /// Returns the first index at or after k whose token does not start with a backslash. For a
        /// stack ["1", "\a", "\b", "2"], SkipComments(1) returns 3. If only comments remain, it
        /// returns stack.Count.
        /// </summary>
        private int SkipComments(int k)
        {
            int n = k;
            if (n >= stack.Count) return n;
            while (stack[n].StartsWith("\\"))
            {
                n++;
                if (n == stack.Count) return n;
            }
            return n;
        }

        /// <summary>
        /// Writes a "Surface i" line (1-based), then one line per ring with x and the average z,
        /// tab-separated. Non-symmetric rings add their offsets. Numbers use the default double
        /// formatting, so the decimal separator follows the current culture.
        /// </summary>
        private void CreateSummary2()
        {
            int nZ = 0;
            int nRings = 0;
            for (int i = 0; i < nSurfs; i++)
            {
                summary.Add(("Surface " + (i+1)));
                if (surfaces[i].IsRotationallySymmetric)
                {
                    nRings = surfaces[i].Rings.Length;
                    for (int j = 0; j < nRings; j++)
                    {
                        summary.Add((surfaces[i].Rings[j].X + "\t" + surfaces[i].Rings[j].Zavg));
                    }
                }
                else
                {
                    nRings = surfaces[i].Rings.Length;
                    for (int j = 0; j < nRings; j++)
                    {
                        string entry = (surfaces[i].Rings[j].X + "\t" + surfaces[i].Rings[j].Zavg);
                        // Rings built by ParseStack for non-symmetric surfaces come from the
                        // four-argument constructor, which always allocates ZOffsets, possibly
                        // empty.
                        nZ = surfaces[i].Rings[j].ZOffsets.Length;
                        for (int l = 0; l < nZ; l++)
                        {
                            entry += ("\t" + surfaces[i].Rings[j].ZOffsets[l]);
                        }
                        summary.Add(entry);
                    }
                }
            }
        }

        /// <summary>
        /// Line-based parser. Each header value is the first space-separated piece of its own line,
        /// and the file must start with SB or SF. Problems are reported through errorCode rather
        /// than by throwing. Surfaces are read through ReadSurface, which shares the open reader.
        /// </summary>
        private void read()
        {
            FileInfo file = new FileInfo(filename);
            if (file.Exists) 
            {
                FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fs);
                string line = sr.ReadLine();
                if (line.StartsWith("SB") || line.StartsWith("SF"))
                {
                    if (line.StartsWith("SB"))
                    {
                        surfaceType = DACFileSurface.back;
                    }
                    else
                    {
                        surfaceType = DACFileSurface.front;
                    }

                    line = sr.ReadLine();
                    // A line starting with "0" marks the file as rotationally symmetric; anything
                    // else marks it as not.
                    if (line.StartsWith("0"))
                    {
                        isRotationallySymmetric = true;
                    }
                    else
                    {
                        isRotationallySymmetric = false;
                    }

                    line = sr.ReadLine();
                    string[] sub = System.Text.RegularExpressions.Regex.Split(line, " ");
                    nSurfs = int.Parse(sub[0]);

                    line = sr.ReadLine();
                    sub = System.Text.RegularExpressions.Regex.Split(line, " ");
                    horizontalOpticZoneRadius = double.Parse(sub[0], CultureInfo.InvariantCulture);

                    line = sr.ReadLine();
                    sub = System.Text.RegularExpressions.Regex.Split(line, " ");
                    verticalOpticZoneRadius = double.Parse(sub[0], CultureInfo.InvariantCulture);

                    line = sr.ReadLine();
                    sub = System.Text.RegularExpressions.Regex.Split(line, " ");
                    opticZoneDiameter = double.Parse(sub[0], CultureInfo.InvariantCulture);

                    line = sr.ReadLine();
                    sub = System.Text.RegularExpressions.Regex.Split(line, " ");
                    overallDiameter = double.Parse(sub[0], CultureInfo.InvariantCulture);

                    line = sr.ReadLine();
                    sub = System.Text.RegularExpressions.Regex.Split(line, " ");
                    partsToCut = int.Parse(sub[0]);

                    // As in ParseStack, front files read a center thickness and a diagnostic mark
                    // count, and back files read an edge radius and a sag. A non-zero mark count
                    // sets errorCode 3 but parsing continues.
                    switch (surfaceType)
                    {
                        case DACFileSurface.front:
                            {
                                line = sr.ReadLine();
                                sub = System.Text.RegularExpressions.Regex.Split(line, " ");
                                centerThickness = double.Parse(sub[0], CultureInfo.InvariantCulture);

                                line = sr.ReadLine();
                                sub = System.Text.RegularExpressions.Regex.Split(line, " ");
                                int nDiagMarks = int.Parse(sub[0]);
                                if (nDiagMarks != 0) errorCode = 3;
                                break;
                            }
                        case DACFileSurface.back:
                            {
                                line = sr.ReadLine();
                                sub = System.Text.RegularExpressions.Regex.Split(line, " ");
                                edgeRadius = double.Parse(sub[0], CultureInfo.InvariantCulture);

                                line = sr.ReadLine();
                                sub = System.Text.RegularExpressions.Regex.Split(line, " ");
                                sagWithoutEdgeRadius = double.Parse(sub[0], CultureInfo.InvariantCulture);
                                break;
                            }
                    }

                    //Read surface information
                    surfaces = new clsDACSurface[nSurfs];
                    for (int surf = 0; surf < nSurfs; surf++)
                    {
                        // Surface numbers are passed 1-based so that ReadSurface can tell the
                        // first surface apart.
                        surfaces[surf] = ReadSurface(sr, (surf + 1));
                    }
                }
                else errorCode = 2;
                sr.Close();
                fs.Dispose();
            }
            else errorCode = 1;
        }

        /// <summary>
        /// Skips lines until one starts with "1111", then reads one value per line. If the marker
        /// never appears, the scan stops at the end of the stream.
        /// </summary>
        private clsDACSurface ReadSurface(StreamReader fp, int surfNum)
        {
            string line = "";
            string code = "";
            while (!fp.EndOfStream && code != "1111")
            {
                line = fp.ReadLine();
                if (line.Length >= 4)
                {
                    code = line.Substring(0, 4);
                }
                else code = "";
            }

            line = fp.ReadLine();
            string[] sub = System.Text.RegularExpressions.Regex.Split(line, " ");
            int flag = int.Parse(sub[0]);
            // The flag packs three bits. 6 (binary 110) gives bit 0 clear, so symmetric, with
            // front bevel and direction angles set. A clear bit 0 means rotationally symmetric.
            int isRotationallySymmetric = (flag & 1);
            int hasFrontBevel = ((flag >> 1) & 1);
            int hasDirectionAngles = ((flag >> 2) & 1);

            bool inRotationallySymmetric = false;
            if (isRotationallySymmetric == 0) inRotationallySymmetric = true;

            bool inHasFrontBevel = false;
            if (hasFrontBevel == 1) inHasFrontBevel = true;

            bool inHasDirectionAngles = false;
            if (hasDirectionAngles == 1) inHasDirectionAngles = true;

            line = fp.ReadLine();
            sub = System.Text.RegularExpressions.Regex.Split(line, " ");
            double xStart = double.Parse(sub[0], CultureInfo.InvariantCulture);

            line = fp.ReadLine();
            sub = System.Text.RegularExpressions.Regex.Split(line, " ");
            double xEnd = double.Parse(sub[0], CultureInfo.InvariantCulture);

            // Only surfaces after the first carry a direction line. A value of 0, or no line at
            // all, maps to true.
            int directionFlag = 0;
            if (surfNum > 1)
            {
                line = fp.ReadLine();
                sub = System.Text.RegularExpressions.Regex.Split(line, " ");
                directionFlag = int.Parse(sub[0]);
            }

            bool inDirectionFlag = false;
            if (directionFlag == 0) inDirectionFlag = true;

            line = fp.ReadLine();
            sub = System.Text.RegularExpressions.Regex.Split(line, " ");
            double blendRadius = double.Parse(sub[0], CultureInfo.InvariantCulture);

            line = fp.ReadLine();
            sub = System.Text.RegularExpressions.Regex.Split(line, " ");
            int nRings = int.Parse(sub[0]);

            clsDACRing[] rings = new clsDACRing[nRings];
            for (int i = 0; i < nRings; i++)
            {
                rings[i] = ReadRing(fp, inRotationallySymmetric, inHasDirectionAngles);
            }

            return new clsDACSurface(xStart, xEnd, inDirectionFlag, blendRadius, rings,
            inRotationallySymmetric, inHasFrontBevel, inHasDirectionAngles);

        }

        /// <summary>
        /// Skips to the next line starting with "2222", then parses one semicolon-separated line. A
        /// symmetric line is x;z, plus an optional third field that is parsed but not kept.
        /// </summary>
        private clsDACRing ReadRing(StreamReader fp, bool isRotationallySymmetric, bool hasDirAngles)
        {
            string line = "";
            string code = "";
            while (!fp.EndOfStream && code != "2222")
            {
                line = fp.ReadLine();
                if (line.Length >= 4)
                {
                    code = line.Substring(0, 4);
                }
                else code = "";
            }
            clsDACRing ring = null;
            double x = 0;
            double z = 0;
            int nOffsets = 0;
            double rotationalAngle = 0;
            if (isRotationallySymmetric)
            {
                line = fp.ReadLine();
                string[] sub = System.Text.RegularExpressions.Regex.Split(line, ";");
                x = double.Parse(sub[0], CultureInfo.InvariantCulture);
                z = double.Parse(sub[1], CultureInfo.InvariantCulture);
                if (sub.Length > 2) { double direction = double.Parse(sub[2], CultureInfo.InvariantCulture); }
                ring = new clsDACRing(x, z);
            }
            else
            {
                line = fp.ReadLine();
                // A non-symmetric line is x;z, a direction angle only when the surface flag says
                // so, the offset count, and a rotation angle when the count is non-zero. The
                // offsets follow in a separate "3333" section.
                string[] sub = System.Text.RegularExpressions.Regex.Split(line, ";");
                x = double.Parse(sub[0], CultureInfo.InvariantCulture);
                z = double.Parse(sub[1], CultureInfo.InvariantCulture);
                int indx = 2;
                if (hasDirAngles)
                {
                    double dirAngle = double.Parse(sub[indx], CultureInfo.InvariantCulture);
                    indx++;
                }
                nOffsets = int.Parse(sub[indx]);
                indx++;

                double[] zOffsets = null;
                if (nOffsets != 0)
                {
                    rotationalAngle = double.Parse(sub[indx], CultureInfo.InvariantCulture);
                    zOffsets = ReadZOffsets(fp, nOffsets);
                }
                ring = new clsDACRing(x, z, rotationalAngle, zOffsets);
            }
            return ring;                
        }

        /// <summary>
        /// Skips to the next line starting with "3333", then reads nAngles lines, taking the first
        /// space-separated value of each as one offset.
        /// </summary>
        private double[] ReadZOffsets(StreamReader fp, int nAngles)
        {
            string line = "";
            string code = "";
            while (!fp.EndOfStream && code != "3333")
            {
                line = fp.ReadLine();
                if (line.Length >= 4)
                {
                    code = line.Substring(0, 4);
                }
                else code = "";
            }

           
            double[] zOffsets = new double[nAngles];
            for (int j = 0; j < nAngles; j++)
            {
                line = fp.ReadLine();
                string[] sub = System.Text.RegularExpressions.Regex.Split(line, " ");
                zOffsets[j] = double.Parse(sub[0], CultureInfo.InvariantCulture);
            }
            return zOffsets;
        }

        /// <summary>
        /// Fixed seven-decimal variant of the summary. Each ring line holds x and the average z,
        /// then the raw offsets, then the average plus each offset. With an average of 0.1 and
        /// offsets 0.01 and -0.02, the line ends 0.0100000, -0.0200000, 0.1100000, 0.0800000, each
        /// followed by a tab.
        /// </summary>
        private void CreateSummary()
        {
            for (int i = 0; i < nSurfs; i++)
            {
                summary.Add(String.Format("Surface {0}", (i+1)));
                int rings = surfaces[i].Rings.Length;
                for (int j = 0; j < rings; j++)
                {
                    int nOffsets = 0;
                    // Symmetric rings have no offset array, so they get a count of 0 and only x
                    // and z are written.
                    if (surfaces[i].Rings[j].ZOffsets != null)
                    {
                        nOffsets = surfaces[i].Rings[j].ZOffsets.Length;
                    }
                    string line = string.Format("{0:f7}\t{1:f7}\t",
                       surfaces[i].Rings[j].X,
                       surfaces[i].Rings[j].Zavg);
                    for (int k = 0; k < nOffsets; k++)
                    {
                        line += string.Format("{0:f7}\t", surfaces[i].Rings[j].ZOffsets[k]);
                    }
                      for (int k = 0; k < nOffsets; k++)
                    {
                        line += string.Format("{0:f7}\t", surfaces[i].Rings[j].Zavg + surfaces[i].Rings[j].ZOffsets[k]);
                    }
                    summary.Add(line);
                }
            }
        }

        #endregion
    }
}
