/*
 * Parses one path record from a binary mini file. The record holds two packed 16-bit header words,
 * a double start position and 32 skipped bytes. Unless the surface code is EOF, the meridians
 * follow, each holding its zones. Construction advances the shared BinaryReader, so records must
 * be read in file order, each starting where the previous one ended. Only IsLastPath can be
 * changed after parsing.
 */
using System;
using System.IO;

namespace Theta
{
    public class clsMiniFilePath
    {
        //Path Header Data
        private bool isLastPath, isOffAxis;
        private int pathID;
        private MiniFileSurfaceParameters surfaceParameters;
        private MiniFileSurfaceCode surfaceCode;
        private int startAngle, sectors;
        private clsMiniFileMeridian[] meridians;
        private double pathStartX;

        #region Public Properties
        public clsMiniFileMeridian[] Meridians
        {
            get { return meridians; }
        }

        public double PathStartX
        {
            get { return pathStartX; }
        }

        public int Sectors
        {
            get { return sectors; }
        }

        public int StartAngle
        {
            get { return startAngle; }
        }

        public MiniFileSurfaceCode SurfaceCode
        {
            get { return surfaceCode; }
        }

        public MiniFileSurfaceParameters SurfaceParameters
        {
            get { return surfaceParameters; }
        }

        public int PathID
        {
            get { return pathID; }
        }

        public bool IsOffAxis
        {
            get { return isOffAxis; }
        }

        public bool IsLastPath
        {
            get { return isLastPath; }
            set { isLastPath = value; }
        }

        #endregion // Public Properties

        #region Public Functions
        public clsMiniFilePath(BinaryReader fp)
        {
            short readBytes = BitConverter.ToInt16(fp.ReadBytes(2), 0);

            // parse out path id, surface parameters, surface code, last path flag
            int path_id = readBytes & 0x1ff; // bits 0-8
            int surfaceParams = (readBytes >> 9) & 0x03; // bits 9-10
            int surface_code = (readBytes >> 11) & 0x000F; // bits 11-14
            // The masks keep the shifts correct for a negative short: with bit 15 set, >> 15
            // sign-extends to -1, and & 1 still yields 1.
            int last_path_flag = (readBytes >> 15) & 0x0001;  // bit 15

            pathID = path_id;
            surfaceParameters = (MiniFileSurfaceParameters)surfaceParams;
            surfaceCode = (MiniFileSurfaceCode)surface_code;
            if (last_path_flag == 1)
                isLastPath = true;

            readBytes = BitConverter.ToInt16(fp.ReadBytes(2), 0);
            // parse out start angle, sectors, offaxis
            int start_angle = readBytes & 0xff; // bits 0-7
            // Bit 8 of the second word is not read.
            int sector_code = (readBytes >> 9) & 0x1f; // bits 9-13
            int off_axis_flag = (readBytes >> 14) & 0x0001; // bit 14

            startAngle = start_angle;
            sectors = sector_code;
            // Codes 1-5 map to 24, 48, 96, 192 and 384, and 0 and 24 pass through as they are. Any
            // other code throws before the rest of the record is read.
            switch (sectors)
            {
                case 0: break;
                case 1: sectors = 24; break;
                case 2: sectors = 48; break;
                case 3: sectors = 96; break;
                case 4: sectors = 192; break;
                case 5: sectors = 384; break;
                case 24: sectors = 24; break;
                default: throw new SystemException(String.Format("Sector Error: sector code = {0}", sectors));
            }

            if (off_axis_flag == 1)
                isOffAxis = true;

            // The fixed header is 2 + 2 + 8 + 32 = 44 bytes.
            pathStartX = fp.ReadDouble();

            // Skip empty bytes
            fp.ReadBytes(32);

            //if it is an EOF marker surface code the remainder is padded with zeros
            if (surfaceCode != MiniFileSurfaceCode.EOF)
            {
                double[] coords = new double[4];
                // Allocate memory to n meridians for i paths.
                meridians = new clsMiniFileMeridian[sectors + 1];
                // There are sectors + 1 meridians; e.g. code 2 gives 48 sectors and 49 meridians,
                // and code 0 gives one. For EOF, meridians stays null.
                for (int j = 0; j <= sectors; j++)
                {
                    meridians[j] = new clsMiniFileMeridian();
                    // Each meridian is a 16-bit zone count followed by that many groups of four
                    // doubles, or 32 bytes each, passed in order to the zone constructor.
                    short segCount = fp.ReadInt16();
                    for (int k = 0; k < segCount; k++)
                    {
                        // Read 4 doubles at a time
                        for(int m=0; m<4; m++)
                            coords[m] = fp.ReadDouble();
                        meridians[j].Zones.Add(new clsMiniFileZone(coords[0], coords[1], coords[2], coords[3]));
                    }
                }
            }
        }

        #endregion // Public Functions
    }
}
