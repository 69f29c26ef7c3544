/*
 * Loads a text file of named values and bracketed numeric blocks into grids. The constructor
 * stores the path and calls Read. Read pulls the whole file into one string and finds each item by
 * searching for its key: first the spacings and the grid sizes nx and ny, then the xp and yp
 * coordinate vectors, then four xdim-by-ydim matrices. The Intensity, Phase, XDerivative and
 * YDerivative properties expose those matrices. The sizes must be parsed first, because they set
 * every array length and loop count that follows.
 */
#region Using Directives

using System;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;

#endregion

namespace Theta
{
    public class clsClearwaveReader
    {
        #region Fields

        private string filename;
        /// <summary>
        /// Spacings parsed from the deltax and deltay entries; they are stored here and not exposed
        /// by a property.
        /// </summary>
        private double dx;
        private double dy;
        /// <summary>
        /// Grid sizes from nx and ny. Every vector and matrix is allocated from them, and the first
        /// matrix index runs over xdim.
        /// </summary>
        private int xdim;
        private int ydim;

        /// <summary>
        /// Coordinate vectors read from the xp and yp blocks, holding xdim and ydim values.
        /// </summary>
        private double[] xpos;
        private double[] ypos;
        /// <summary>
        /// Matrices are indexed [column, row]. A cell whose parsed value is exactly zero holds
        /// noData instead.
        /// </summary>
        private double[,] intensity;
        private double[,] phase;
        private double[,] xDerivative;
        private double[,] yDerivative;

        /// <summary>
        /// Marker written into matrix cells whose parsed value is zero, so callers can tell empty
        /// cells from measured ones; exposed through NoData.
        /// </summary>
        private double noData = -9999;

        #endregion

        #region Constructors

        /// <summary>
        /// Parsing runs in the constructor. A missing file or malformed content makes construction
        /// throw, so an instance that exists has all its arrays filled.
        /// </summary>
        public clsClearwaveReader(string filename)
        {
            this.filename = filename;
            Read();
        }

        #endregion

        #region Properties

        public double NoData
        {
            get { return this.noData;}
        }

        public string Filename
        {
            get { return this.filename; }
        }

        public double[,] Phase 
        {
            get { return this.phase; }
        }

        public double[,] Intensity
        {
            get { return this.intensity; }
        }

        public double[,] XDerivative
        {
            get { return this.xDerivative; }
        }

        public double[,] YDerivative
        {
            get { return this.yDerivative; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Reads the whole file before parsing, because every item is found with IndexOf on the
        /// full text rather than line by line. Each search takes the first occurrence of its key
        /// anywhere in the file.
        /// </summary>
        private void Read()
        {
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs);
            string data = sr.ReadToEnd();
            sr.Close();
            fs.Dispose();

            // A scalar is the text from its key up to the next semicolon, split on '='. The last
            // piece is the value: "deltax = 0.05;" yields " 0.05", which Double.Parse accepts with
            // its surrounding spaces. The invariant culture fixes '.' as the decimal separator.
            int ind = data.IndexOf("deltax");
            int ind2 = data.IndexOf(";", ind);
            string[] sub = System.Text.RegularExpressions.Regex.Split(data.Substring(ind, ind2 - ind), "=");
            dx = Double.Parse(sub[sub.Length - 1], CultureInfo.InvariantCulture);

            ind = data.IndexOf("deltay");
            ind2 = data.IndexOf(";", ind);
            sub = System.Text.RegularExpressions.Regex.Split(data.Substring(ind, ind2 - ind), "=");
            dy = Double.Parse(sub[sub.Length - 1], CultureInfo.InvariantCulture);

            // The grid sizes are parsed like the spacings, but as integers.
            ind = data.IndexOf("nx");
            ind2 = data.IndexOf(";", ind);
            sub = System.Text.RegularExpressions.Regex.Split(data.Substring(ind, ind2 - ind), "=");
            xdim = int.Parse(sub[sub.Length - 1]);

            ind = data.IndexOf("ny");
            ind2 = data.IndexOf(";", ind);
            sub = System.Text.RegularExpressions.Regex.Split(data.Substring(ind, ind2 - ind), "=");
            ydim = int.Parse(sub[sub.Length - 1]);


            // A vector starts two characters past the first '[' after its key and ends just before
            // the next " ];". Pairs of spaces are folded to one before splitting on single spaces.
            // Only the first xdim pieces are parsed, so the block must hold at least that many
            // numbers.
            ind = data.IndexOf("xp");
            int ind3 = data.IndexOf("[", ind) + 2;
            ind2 = data.IndexOf(" ];", ind);
            sub = System.Text.RegularExpressions.Regex.Split(
                data.Substring(ind3, ind2 - ind3).Replace("  ", " "), " ");
            xpos = new double[xdim];
            for (int i = 0; i < xdim; i++)
            {
                xpos[i] = Double.Parse(sub[i], CultureInfo.InvariantCulture);
            }


            // Same layout as xp, but sized and counted by ydim.
            ind = data.IndexOf("yp");
            ind3 = data.IndexOf("[", ind) + 2;
            ind2 = data.IndexOf(" ];", ind);
            sub = System.Text.RegularExpressions.Regex.Split(
                data.Substring(ind3, ind2 - ind3).Replace("  ", " "), " ");
            ypos = new double[ydim];
            for (int i = 0; i < ydim; i++)
            {
                ypos[i] = Double.Parse(sub[i], CultureInfo.InvariantCulture);
            }


            // Matrix rows end with ';' plus CR LF, so the block is split on that sequence and must
            // contain at least ydim rows. Within a row, empty pieces left by extra spaces are
            // skipped. Counting stops after xdim values, so surplus numbers on a line are ignored.
            ind = data.IndexOf("intens");
            ind3 = data.IndexOf("[", ind) + 2;
            ind2 = data.IndexOf(" ];", ind);
            sub = System.Text.RegularExpressions.Regex.Split(
                data.Substring(ind3, ind2 - ind3).Replace("  ", " "), ";\r\n");
            intensity = new double[xdim, ydim];
            for (int j = 0; j < ydim; j++)
            {
                string[] blocks = System.Text.RegularExpressions.Regex.Split(sub[j], " ");
                int n = 0;
                for (int i = 0; i < blocks.Length; i++)
                {
                    if (blocks[i] != "" && n != xdim)
                    {
                        double num = Double.Parse(blocks[i], CultureInfo.InvariantCulture);
                        // Exact zero stands for no value. For example, a row "0 3.2" stores -9999
                        // at [0, j] and 3.2 at [1, j].
                        if (num != 0.0)
                        {
                            intensity[n, j] = num;
                        }
                        else
                        {
                            intensity[n, j] = noData;
                        }
                        n++;
                    }
                }

            }

            // Phase is parsed like intensity, but each non-zero value is multiplied by 1000, so
            // 0.0025 becomes 2.5. Zeros still become noData and are not scaled.
            ind = data.IndexOf("phase");
            ind3 = data.IndexOf("[", ind) + 2;
            ind2 = data.IndexOf(" ];", ind);
            sub = System.Text.RegularExpressions.Regex.Split(
                data.Substring(ind3, ind2 - ind3).Replace("  ", " "), ";\r\n");
            phase = new double[xdim, ydim];
            for (int j = 0; j < ydim; j++)
            {
                string[] blocks = System.Text.RegularExpressions.Regex.Split(sub[j], " ");
                int n = 0;
                for (int i = 0; i < blocks.Length; i++)
                {
                    if (blocks[i] != "" && n != xdim)
                    {
                        double num = Double.Parse(blocks[i], CultureInfo.InvariantCulture);
                        if (num != 0.0)
                        {
                            phase[n, j] = 1000.0 * num;
                        }
                        else
                        {
                            phase[n, j] = noData;
                        }
                        n++;
                    }
                }
            }


            

            
            // The derivative blocks use the intensity parsing, with no scaling and the same
            // zero-to-noData rule.
            ind = data.IndexOf("dvx");
            ind3 = data.IndexOf("[", ind) + 2;
            ind2 = data.IndexOf(" ];", ind);
            sub = System.Text.RegularExpressions.Regex.Split(
                data.Substring(ind3, ind2 - ind3).Replace("  ", " "), ";\r\n");
            xDerivative = new double[xdim, ydim];
            for (int j = 0; j < ydim; j++)
            {
                string[] blocks = System.Text.RegularExpressions.Regex.Split(sub[j], " ");
                int n = 0;
                for (int i = 0; i < blocks.Length; i++)
                {
                    if (blocks[i] != "" && n != xdim)
                    {
                        double num = Double.Parse(blocks[i], CultureInfo.InvariantCulture);
                        if (num != 0.0)
                        {
                            xDerivative[n, j] = num;
                        }
                        else
                        {
                            xDerivative[n, j] = noData;
                        }
                        n++;
                    }
                }
            }

            

            // Same parsing as dvx, filling yDerivative.
            ind = data.IndexOf("dvy");
            ind3 = data.IndexOf("[", ind) + 2;
            ind2 = data.IndexOf(" ];", ind);
            sub = System.Text.RegularExpressions.Regex.Split(
                data.Substring(ind3, ind2 - ind3).Replace("  ", " "), ";\r\n");
            yDerivative = new double[xdim, ydim];
            for (int j = 0; j < ydim; j++)
            {
                string[] blocks = System.Text.RegularExpressions.Regex.Split(sub[j], " ");
                int n = 0;
                for (int i = 0; i < blocks.Length; i++)
                {
                    if (blocks[i] != "" && n != xdim)
                    {
                        double num = Double.Parse(blocks[i], CultureInfo.InvariantCulture);
                        if (num != 0.0)
                        {
                            yDerivative[n, j] = num;
                        }
                        else
                        {
                            yDerivative[n, j] = noData;
                        }
                        n++;
                    }
                }
            }
        }

        #endregion
    }
}
