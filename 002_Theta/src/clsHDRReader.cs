/*
 * Decodes a Radiance HDR image file into floating-point RGB values. ReadHDR is called by the
 * filename constructor. It checks the "#?RADIANCE" signature and collects header lines up to the
 * blank line into FieldInformation. It then takes the height and width from the resolution line
 * that follows. Next it run-length decodes each scanline into mantissa and exponent bytes. Last,
 * it converts these into linear values exposed through RGB as [x, y, channel]. The parameterless
 * constructor only creates the empty list.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Theta
{
    public class clsHDRReader
    {
        #region Fields
        /// <summary>
        /// One entry per header line, in file order and without the line feed. The last entry is
        /// the resolution line that the image size is parsed from.
        /// </summary>
        List<string> fieldInformation;
        private int height;
        private int width;
        /// <summary>
        /// Decoded bytes per pixel, as [x, y, component]: red, green and blue mantissas, then the
        /// shared exponent.
        /// </summary>
        private double[,,] rgbe;
        private double[,,] rgb;
        #endregion
        #region Constructors
        public clsHDRReader() 
        {
            fieldInformation = new List<string>();
        }
        public clsHDRReader(string filename)
            : this()
        {
            ReadHDR(filename);
        }
        #endregion

        #region Properties
        public List<string> FieldInformation
        {
            get { return this.fieldInformation; }
        }

        public double[,,] RGB
        {
            get { return this.rgb; }
        }


        #endregion

        private void ReadHDR(string filename)
        {
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            char[] header = br.ReadChars(10);
            string test = new string(header);
            if (test == "#?RADIANCE")
            {
                // Skips the byte after the ten-character signature, so the first header line
                // starts at its first character.
                byte junk = br.ReadByte();
                List<char> temp = new List<char>();

                bool epsilonSeen = false;
                // A line feed ends a header line, and a second line feed right after it marks the
                // blank line that ends the header. Otherwise the byte just read starts the next
                // line, so it goes into the cleared buffer rather than being lost.
                while (epsilonSeen == false)
                {
                    byte c = br.ReadByte();
                    if (c == 10)
                    {
                        header = new char[temp.Count];
                        for (int i = 0; i < header.Length; i++)
                        {
                            header[i] = temp[i];
                        }
                        fieldInformation.Add(new string(header));
                        byte d = br.ReadByte();
                        if (d == 10)
                        {
                            epsilonSeen = true;
                        }
                        else
                        {
                            temp.Clear();
                            temp.Add((char)d);
                        }
                    }
                    else
                    {
                        temp.Add((char)c);
                    }
                }
                epsilonSeen = false;
                temp.Clear();
                // Reads exactly one more line, the resolution string.
                while (epsilonSeen == false)
                {
                    byte e = br.ReadByte();
                    if (e == 10)
                    {
                        header = new char[temp.Count];
                        for (int i = 0; i < header.Length; i++)
                        {
                            header[i] = temp[i];
                        }

                        fieldInformation.Add(new string(header));
                        epsilonSeen = true;
                    }
                    else
                    {
                        temp.Add((char)e);
                    }
                }

                // Expects four space-separated parts: "-Y 512 +X 768" gives a height of 512 and a
                // width of 768. The signs and axis letters are not checked.
                string[] sub = System.Text.RegularExpressions.Regex.Split(fieldInformation[fieldInformation.Count - 1], " ");
                height = int.Parse(sub[1]);
                width = int.Parse(sub[3]);
                rgbe = new double[width, height, 4];
                for (int i = 0; i < height; i++)
                {
                     byte red = br.ReadByte();
                     byte green = br.ReadByte();

                    // Each scanline must start with the bytes 2, 2 and a 16-bit big-endian count.
                    // That count serves here as the number of values per component.
                    if (red == 0x02 && green == 0x02)
                    {
                        ushort n = clsSwapEndian.GetBigEndian(br.ReadUInt16());
                        // Components are stored one after another: all red values, then green,
                        // blue and exponent, each run-length coded on its own.
                        for (int j = 0; j < 4; j++)
                        {
                            int k = 0;
                            while (k < n)
                            {
                                red = br.ReadByte();
                                // A count byte above 128 starts a run, and its low seven bits give
                                // how many copies of the next byte follow, so 0x83 0x40 yields
                                // three values of 64. Any other count, 128 included, is followed
                                // by that many literal bytes.
                                if (red > 128)
                                {
                                    int m = red & 0x7F;
                                    green = br.ReadByte();
                                    for (int l = 0; l < m; l++)
                                    {
                                        rgbe[k, i, j] = green;
                                        k++;
                                    }

                                }
                                else
                                {
                                    int m = red;
                                    for (int l = 0; l < m; l++)
                                    {
                                        green = br.ReadByte();
                                        rgbe[k, i, j] = green;
                                        k++;
                                    }
                                }
                            }
                        }

                    }
                    else
                    {
                        throw new System.SystemException("File is not adaptive run length encoded");
                    }
                }

                rgb = new double[width, height, 3];
                for (int j = 0; j < height; j++)
                {
                    for (int i = 0; i < width; i++)
                    {
                        // An exponent of 0 means black. Otherwise each channel is (mantissa + 0.5)
                        // × 2^(exponent − 136); exponent 129 with mantissa 128 gives 128.5 / 128 ≈
                        // 1.004.
                        if (rgbe[i, j, 3] == 0.0)
                        {
                            rgb[i, j, 0] = 0.0;
                            rgb[i, j, 1] = 0.0;
                            rgb[i, j, 2] = 0.0;
                        }
                        else
                        {
                            double f = System.Math.Pow(2.0, rgbe[i, j, 3] - (128.0 + 8.0));
                            rgb[i, j, 0] = f * (rgbe[i, j, 0] + 0.5);
                            rgb[i, j, 1] = f * (rgbe[i, j, 1] + 0.5);
                            rgb[i, j, 2] = f * (rgbe[i, j, 2] + 0.5);
                        }
                    }
                }
            }
            else
            {
                throw new System.SystemException("File is not an hdr Radiance file");
            }
            br.Close();
            fs.Dispose();
        }
    }
}
