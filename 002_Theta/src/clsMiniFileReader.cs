#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

#endregion

namespace Theta
{
    /// <summary>
    /// A class for reading DataSurfer MiniFile files, which contain optics manufacturing information (Version 7)
    /// </summary>
    public class clsMiniFileReader
    {

        #region Member Variables

        // Header Data
        private string filename; //!< Path to mini file on hard disk 
        private string minifileSubDirectory; //!< Subdirectory where mini file is stored on the cluster
        private string jobNumber; //!< Job number, as written by DataSurfer
        private string dateOfOrigin; //!< The date this mini file was first saved in DataSurfer
        private string originator; //!< Name of the person who saved the mini file in DataSurfer
        private short lensesInBatch; //!< Number of lenses in the batch in DataSurfer
        private string diskDrive; //!< Information only: which block in the cluster is a local directory
        private string convexLathe; //!< Name of the convex lathe to use
        private string concaveLathe; //!< Name of the concave lathe to use
        private string machiningDataFile; //!< Nuamber of the machining file, as specified in DataSurfer
        private string fixtureDataFile; //!< Specifies the fixture
        private string multipathMachiningDataFile; //!< Specifies machining programs
        private string convexLensData; //!< Information only, comment stored in minifile
        private string concaveLensData; //!< Information only, ommment stored in minifile
        private double maxPartXDim; //!< Extent of the blank in x (before putting it on the fixture)
        private double zDimAtMaxXDim; //!< Z-coordinate of the extent of the blank in x
        private double maxPartZDim; //!< Extent of the blank in z, max
        private double minPartZDim; //!< Extent of the blank in z, min
        private double lensCenterThickness; //!< Center thickness of the finished lens
        private double firstConvexZ; //!< First point of interest in z

        // Path information
        private List<clsMiniFilePath> frontPaths; //!< List of paths on the front surface
        private List<clsMiniFilePath> backPaths; //!< List of paths on the back surface
        private clsMiniFilePath edgePath; //!< Single path representing the edge of the lens, using the front size of the part as the reference Z-plane
        private clsMiniFilePath eofPath; //!< Path including [perhaps] the extent of the lathed surfaces, EOF value and correction, edge cut surface, etc.

        // Stuff to Copy to a text file
        private List<string> summary; //!< Complete list of information in this minifile

        // Plot Data (converted from mini files)
        private clsMiniFilePathPlots pathPlots; //!< A collection of clsMiniFilePath objects

        // Error Checking
        private int errorCode; //!< Used for error checking in read methods

        #endregion

        /// <summary>
        /// Constructor: Clears the lists, sets filename, reads file
        /// </summary>
        /// <param name="filename"></param>
        public clsMiniFileReader(string filename)
        {
            errorCode = 0; // Assume success
            this.filename = filename;

            // Make new lists
            frontPaths = new List<clsMiniFilePath>();
            backPaths = new List<clsMiniFilePath>();
            summary = new List<string>();

            read(); // Read the file
        }

        #region Accessors

        /// <summary>
        /// Access the path plots
        /// </summary>
        public clsMiniFilePathPlots PathPlots
        {
            get
            {
                return pathPlots;
            }
        }

        /// <summary>
        /// Access the front paths list
        /// </summary>
        public List<clsMiniFilePath> FrontPaths
        {
            get
            {
                return frontPaths;
            }
        }

        /// <summary>
        /// Access the back paths list
        /// </summary>
        public List<clsMiniFilePath> BackPaths
        {
            get
            {
                return backPaths;
            }
        }

        /// <summary>
        /// Access the edge path
        /// </summary>
        public clsMiniFilePath EdgePath
        {
            get
            {
                return edgePath;
            }
        }

        /// <summary>
        /// Access the end of file path
        /// </summary>
        public clsMiniFilePath EOFPath
        {
            get
            {
                return eofPath;
            }
        }

        public double MaxPartXDim
        {
            get
            {
                return maxPartXDim;
            }
            set
            {
                maxPartXDim = value;
            }
        }

        /// <summary>
        /// Access the complete lists
        /// </summary>
        public List<string> Summary
        {
            get
            {
                return summary;
            }
        }

        #endregion

        /// <summary>
        /// Reads file
        /// </summary>
        private void read()
        {
            if (new FileInfo(filename).Exists) // Ensure file is valid
            {
                // "open" the file as a binary
                byte[] b = null;
                // BinaryReader uses UTF-8 by default, so each ReadChars(n) below consumes n bytes
                // as long as the header holds single-byte characters. The fixed widths add up to
                // 247 bytes after the 3-byte signature, so path data begins at offset 250.
                FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(fs);
                // The signature is three bytes. The third byte may be either a carriage return or
                // a space, and both are accepted.
                b = br.ReadBytes(3);
                
                if ((b[0] == 0x4d) && (b[1] == 0x46)) // Check for M and F
                {
                    if ((b[2] == 0x0d) || (b[2] == 0x20)) // Check for return and space
                    {
                        /* 
                         * The file format is complicated enough that reading it with a "readSeq" type of file
                         * reader is rather hopeless.  This method just explicitly states everything it reads in
                         * 
                         * Using the DataProc MiniFile Description V7
                         */

                        char[] c = null;

                        #region File Header

                        // Read minifile subdirectory
                        c = br.ReadChars(41); // Offset
                        minifileSubDirectory = new string(c);
                        // Padding is stripped from every text field, so any spaces inside a value
                        // are removed as well.
                        minifileSubDirectory = clsStringMethods.RemoveAllWhiteSpaces(minifileSubDirectory);
                        summary.Add(String.Format("Minifile Subdirectory: {0}", minifileSubDirectory));

                        // Read job number
                        c = br.ReadChars(9); // Offset
                        jobNumber = new string(c);
                        jobNumber = clsStringMethods.RemoveAllWhiteSpaces(jobNumber);
                        summary.Add(String.Format("Job Number: {0}", jobNumber));

                        // Read date of origin
                        c = br.ReadChars(12); // Offset
                        dateOfOrigin = new string(c);
                        dateOfOrigin = clsStringMethods.RemoveAllWhiteSpaces(dateOfOrigin);
                        summary.Add(String.Format("Date of Origin: {0}", dateOfOrigin));

                        // Read originator
                        c = br.ReadChars(21); // Offset
                        originator = new string(c);
                        originator = clsStringMethods.RemoveAllWhiteSpaces(originator);
                        summary.Add(String.Format("Originator: {0}", originator));

                        // Read lenses in batch
                        lensesInBatch = br.ReadInt16(); 
                        summary.Add(String.Format("Lenses in Batch: {0}", lensesInBatch));
                        
                        // Read disk drive
                        c = br.ReadChars(3); // Offset
                        diskDrive = new string(c);
                        diskDrive = clsStringMethods.RemoveAllWhiteSpaces(diskDrive);
                        summary.Add(String.Format("Disk Drive: {0}", diskDrive));

                        // Read diam lathe front
                        c = br.ReadChars(9); // Offset
                        convexLathe = new string(c);
                        convexLathe = clsStringMethods.RemoveAllWhiteSpaces(convexLathe);
                        summary.Add(String.Format("Convex Lathe: {0}", convexLathe));

                        // Read diam lathe back
                        c = br.ReadChars(9); // Offset
                        concaveLathe = new string(c);
                        concaveLathe = clsStringMethods.RemoveAllWhiteSpaces(concaveLathe);
                        summary.Add(String.Format("Concave Lathe: {0}", concaveLathe));

                        // Read machining data file
                        c = br.ReadChars(9); // Offset
                        machiningDataFile = new string(c);
                        machiningDataFile = clsStringMethods.RemoveAllWhiteSpaces(machiningDataFile);
                        summary.Add(String.Format("Machining Data File: {0}", machiningDataFile));

                        // Read fixture data file
                        c = br.ReadChars(9); // Offset
                        fixtureDataFile = new string(c);
                        fixtureDataFile = clsStringMethods.RemoveAllWhiteSpaces(fixtureDataFile);
                        summary.Add(String.Format("Fixture Data File: {0}", fixtureDataFile));

                        // Read multipath machining data file
                        c = br.ReadChars(9); // Offset
                        multipathMachiningDataFile = new string(c);
                        multipathMachiningDataFile = clsStringMethods.RemoveAllWhiteSpaces(multipathMachiningDataFile);
                        summary.Add(String.Format("Multipath Machining Data File: {0}", multipathMachiningDataFile));

                        // Read convex lens data
                        c = br.ReadChars(33); // Offset
                        convexLensData = new string(c);
                        convexLensData = clsStringMethods.RemoveAllWhiteSpaces(convexLensData);
                        summary.Add(String.Format("Convex Lens Data: {0}", convexLensData));

                        // Read concave lens data
                        c = br.ReadChars(33); // Offset
                        concaveLensData = new string(c);
                        concaveLensData = clsStringMethods.RemoveAllWhiteSpaces(concaveLensData);
                        summary.Add(String.Format("Concave Lens Data: {0}", concaveLensData));

                        // Read maximum part x dimension
                        maxPartXDim = br.ReadDouble();
                        summary.Add(String.Format("Maximum Part X Dimension: {0}", maxPartXDim));

                        // Read z dimension at maximum x
                        zDimAtMaxXDim = br.ReadDouble();
                        summary.Add(String.Format("Z Dimension at Maximum X: {0}", zDimAtMaxXDim));

                        // Read maximum part z dimension
                        maxPartZDim = br.ReadDouble();
                        summary.Add(String.Format("Maximum Part Z Dimension: {0}", maxPartZDim));

                        // Read minimum part z dimension
                        minPartZDim = br.ReadDouble();
                        summary.Add(String.Format("Minimum Part Z Dimension: {0}", minPartZDim));

                        // Read lens enter thickness
                        lensCenterThickness = br.ReadDouble();
                        summary.Add(String.Format("Lens Center Thickness: {0}", lensCenterThickness));

                        // Read first convex z (post-tool information contained in this value may overwrite values read here!
                        firstConvexZ = br.ReadDouble();
                        summary.Add(String.Format("First Convex Z: {0}", firstConvexZ));

                        #endregion

                        // ReadPath continues from the current stream position, so it must run
                        // straight after the header reads.
                        ReadPath(br);  // Parse path information
                                               
                    }
                    else // If there wasn't an 0x0d or 0x20 after MF
                    {
                        // An error code of 2 means the signature was wrong. In that case pathPlots
                        // stays null and the path lists stay empty.
                        this.errorCode = 2;
                    }
                    
                }
                else // If the characters were not "MF"
                {
                    this.errorCode = 2;
                }

                
                // The reader and stream are closed only after ReadPath has returned.
                br.Close(); // Close the reader
                fs.Dispose(); // Close the file
            }
            else // The minifile was invalid
            {
                // An error code of 1 means the file was not found. Nothing is read, and pathPlots
                // stays null.
                this.errorCode = 1;
            }
        }

        /// <summary>
        /// Reads the path information in the minifile
        /// </summary>
        /// <param name="fp"></param>
        private void ReadPath(BinaryReader fp)
        {
            bool isLastPath = false; // Used to label the last path collected

            #region File Positioning Markers
            
            long convexStart_off = -1; // File offset of convex start point
            long concaveStart_off = -1; // File offset of concave start point
            long edgeStart_off = -1; // File offset of edge path start point
            long eofStart_off = -1; // File offset of eof path start point
            long eofEnd_off = -1; // File offset of eof path end point

            #endregion

            bool done = false; // Flag used to get out of the read loop

            // This is created before any path is read, so it exists even when the file holds no
            // paths.
            pathPlots = new clsMiniFilePathPlots();

            #region Read Paths

            while (!done)
            {
                isLastPath = false;

                // The position is taken before the path is constructed, so the recorded offsets
                // point at the start of each path record.
                long currentStart = fp.BaseStream.Position;

                // Constructing the path consumes its bytes from the stream and advances the
                // position.
                clsMiniFilePath path = new clsMiniFilePath(fp);

                if ((path.PathID == 0) && (path.SurfaceCode == MiniFileSurfaceCode.Convex)) // This should be the first convex path
                {
                    convexStart_off = currentStart;
                }

                if ((path.PathID == 0) && (path.SurfaceCode == MiniFileSurfaceCode.Concave)) // This should be the first concave path
                {
                    concaveStart_off = currentStart;
                }

                if ((path.PathID == 0) && (path.SurfaceCode == MiniFileSurfaceCode.Edge)) // This should be the first edge path
                {
                    edgeStart_off = currentStart;
                }
                
                if ((path.PathID == 0) && (path.SurfaceCode == MiniFileSurfaceCode.EOF)) // This should be the first eof path
                {
                    eofStart_off = currentStart;
                    // This position is taken after the EOF path is read, so it marks where that
                    // path's record ends.
                    eofEnd_off = fp.BaseStream.Position;
                }

                isLastPath = path.IsLastPath; // Store this for use in later ifs

                // Now select the proper list to write this to
                switch (path.SurfaceCode)
                {
                    case MiniFileSurfaceCode.Convex: // Add to front list
                        frontPaths.Add(path);

                        // Every record after the first convex one is taken as convex without
                        // checking its surface code, until a path reports IsLastPath.
                        while (!isLastPath) // if this is the last path, don't read any more paths
                        {
                            frontPaths.Add(new clsMiniFilePath(fp));
                            isLastPath = frontPaths[frontPaths.Count - 1].IsLastPath; // Make sure this path is the last, (in case other erroneous paths were included after)
                        }

                        /*
                         * Add to summary information for writing to files
                         */
                        if (frontPaths != null)
                        {
                            Summary.Add("");
                            Summary.Add("Front Paths");
                            // All the front paths
                            for (int i = 0; i < frontPaths.Count; i++)
                            {
                                List<string> buff = WritePaths(frontPaths[i]);
                                // All the buffered information about these paths
                                for (int j = 0; j < buff.Count; j++)
                                {
                                    Summary.Add(buff[j]);
                                }

                                // Add path to plots
                                pathPlots.FrontPaths.Add(new clsMiniFilePathPlot(String.Format("Front: Path {0}", i)));
                                for (int j = 0; j < frontPaths[i].Meridians.Length; j++)
                                {
                                    pathPlots.FrontPaths[i].MeridianPlots.Add(pathPlots.plotPoints(frontPaths[i].Meridians[j], frontPaths[i].PathStartX));
                                }
                            }
                        }
                        
                        break;
                    case MiniFileSurfaceCode.Concave: // Add to back list
                        /* 
                         * It is possible for the last path to have more than one path in it
                         * This has been updated to ensure that all the concave paths are in the concave path list
                         */
                        backPaths.Add(path);

                        while (!isLastPath) // if this is the last path, don't read any more paths
                        {
                            // The position is saved so that a non-concave record read here can be
                            // handed back to the outer loop.
                            long currentPosition = fp.BaseStream.Position;
                            clsMiniFilePath temp = new clsMiniFilePath(fp);

                            if (temp.SurfaceCode == MiniFileSurfaceCode.Concave) // If this is still a concave path
                            {
                                backPaths.Add(temp);
                                isLastPath = backPaths[backPaths.Count - 1].IsLastPath; // Make sure this path is the last, (in case other erroneous paths were included after)
                            }
                            else // If this was not a concave path
                            {
                                // A different surface code ends the concave run, so the last
                                // concave path is marked as the final one.
                                backPaths[backPaths.Count - 1].IsLastPath = true; // set the last path to the last path and fix the file marker
                                // The stream is rewound to the start of the non-concave record, so
                                // the outer loop reads it again and files it correctly.
                                fp.BaseStream.Position = currentPosition; // Move the file pointer back to the previous location (the end of the last concave path is the beginning of the non-concave path)
                                isLastPath = true;
                            }
                        }

                        /*
                         * Add to summary information for writing to files
                         */
                        if (backPaths != null)
                        {
                            Summary.Add("");
                            Summary.Add("Back Paths");
                            // All the back paths
                            for (int i = 0; i < backPaths.Count; i++)
                            {
                                List<string> buff = WritePaths(backPaths[i]);
                                // All the buffered information about these paths
                                for (int j = 0; j < buff.Count; j++)
                                {
                                    Summary.Add(buff[j]);
                                }

                                // Add to plots
                                pathPlots.BackPaths.Add(new clsMiniFilePathPlot(String.Format("Back: Path {0}", i)));
                                for (int j = 0; j < backPaths[i].Meridians.Length; j++)
                                {
                                    pathPlots.BackPaths[i].MeridianPlots.Add(pathPlots.plotPoints(backPaths[i].Meridians[j], backPaths[i].PathStartX));
                                }
                            }
                        }

                        break;
                    case MiniFileSurfaceCode.Edge: // This is rare, but might exist

                        edgePath = path;

                        /*
                         * Add to summary information for writing to files
                         */
                        if (edgePath != null)
                        {
                            Summary.Add("");
                            Summary.Add("Edge Path");
                            List<string> buff = WritePaths(edgePath);
                            //All the buffered information about these paths
                            for (int j = 0; j < buff.Count; j++)
                            {
                                Summary.Add(buff[j]);
                            }

                            // Add to plots
                            pathPlots.EdgePath = new clsMiniFilePathPlot("Edge: Path 0");
                            // Only meridian 0 of the edge path is plotted.
                            pathPlots.EdgePath.MeridianPlots.Add(pathPlots.plotPoints(edgePath.Meridians[0], edgePath.PathStartX));
                        }

                        break;
                    case MiniFileSurfaceCode.EOF:

                        eofPath = path;

                        /*
                         * Add to summary information for writing to files
                         */
                        if (eofPath != null)
                        {
                            Summary.Add("");
                            Summary.Add("EOF Path");
                            List<string> buff = WritePaths(eofPath);
                            //All the buffered information about these paths
                            for (int j = 0; j < buff.Count; j++)
                            {
                                Summary.Add(buff[j]);
                            }
                        }

                        // The EOF path ends reading, so any bytes after it are never parsed.
                        done = true;
                        
                        break;
                    default:

                        break;
                }
            }

            #endregion

            #region Append File Info (Useful for debugging, intermediate representation tests, etc.

            Summary.Add("");

            Summary.Add("File Info");
            Summary.Add(String.Format("Convex start position:\t{0}", convexStart_off));
            Summary.Add(String.Format("Concave start position:\t{0}", concaveStart_off));
            Summary.Add(String.Format("Edge start position:\t{0}", edgeStart_off));
            Summary.Add(String.Format("EOF start position:\t{0}", eofStart_off));
            Summary.Add(String.Format("EOF end position:\t{0}", eofEnd_off));
            // The file length sits next to the EOF end offset, so any trailing bytes can be seen
            // by comparing the two.
            Summary.Add(String.Format("File Length:\t{0}", fp.BaseStream.Length));

            #endregion
        }

        /// <summary>
        /// Generates all information relevant to path
        /// Used for adding information to summaries for display and file writing
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private List<string> WritePaths(clsMiniFilePath path)
        {
            List<string> componentData = new List<string>();

            string pathInformation;

            pathInformation = String.Format("Path {0}:\t Surf Param = \t{1}\tSurf Code = \t{2}\tSectors = \t{3}" 
                + "\tStart Angle = \t{4}\tPathStartx = \t{5}\tisLastPath = \t{6}",
                path.PathID, path.SurfaceParameters, path.SurfaceCode, path.Sectors, path.StartAngle, path.PathStartX, path.IsLastPath.ToString());
            componentData.Add(pathInformation);

            if (path.Meridians != null)
            {
                for (int i = 0; i < path.Meridians.Length; i++)
                {
                    List<string> buff = WriteMeridians(path.Meridians[i], i);

                    for (int j = 0; j < buff.Count; j++)
                    {
                        componentData.Add(buff[j]);
                    }
                }
            }

            return componentData;
        }

        /// <summary>
        /// Produces a meridian heading line followed by one line per zone, in zone order.
        /// </summary>
        private List<string> WriteMeridians(clsMiniFileMeridian meridian, int meridNum)
        {
            List<string> componentData = new List<string>();
            string meridianInformation;

            meridianInformation = String.Format("\tMeridian {0}", meridNum);
            componentData.Add(meridianInformation);

            for (int i = 0; i < meridian.Zones.Count; i++)
            {
                string zoneInformation = WriteZones(meridian.Zones[i], i);
                componentData.Add(zoneInformation);
            }

            return componentData;
        }

        /// <summary>
        /// Formats a zone as one line. A zone type outside the three listed cases gets only its
        /// "Zone n:" prefix.
        /// </summary>
        private string WriteZones(clsMiniFileZone zone, int zoneNum)
        {
            List<string> componentData = new List<string>();


            string zoneInformation;

            zoneInformation = String.Format("\t\tZone {0}: ", zoneNum);

            switch (zone.Type)
            {
                case MiniFileZoneType.line:
                    zoneInformation += String.Format("Line:\t\t\t m = \t{0}\tb = \t{1}\tex = \t{2}", zone.M, zone.B, zone.Ex);
                    break;
                case MiniFileZoneType.spherical:
                    zoneInformation += String.Format("Sphere:\t R = \t{0}\tcx = \t{1}\tcz = \t{2}\tex = \t{3}", zone.R, zone.Cx, zone.Cz, zone.Ex);
                    break;
                case MiniFileZoneType.verticalLine:
                    zoneInformation += String.Format("Vertical Line:\t\t\t\tez = \t{0}\t\tx = \t{1}", zone.Ez, zone.Ex);
                    break;
            }

            return zoneInformation;
        }

        #region Zone Plotting

        public clsPoint2D[] GetBackProfile()
        {
            return GetBackProfile(0);
        }

        /// <summary>
        /// Samples the last back path only. Zone 0 supplies just the starting x. Each later zone
        /// gives 10 points from the previous Ex toward its own Ex, and the end point is left out.
        /// For example, going from Ex 10 to Ex 5 gives step 0.5 and x = 10, 9.5, ..., 5.5.
        /// </summary>
        public clsPoint2D[] GetBackProfile(int meridian)
        {
            List<clsPoint2D> points = new List<clsPoint2D>();

            int numZones = backPaths[backPaths.Count - 1].Meridians[meridian].Zones.Count;
            int numPtsPerZone = 10;

            for (int i = 1; i < numZones; i++)
            {               
                double step = (backPaths[backPaths.Count - 1].Meridians[meridian].Zones[i - 1].Ex - backPaths[backPaths.Count - 1].Meridians[meridian].Zones[i].Ex);
                step = step / numPtsPerZone;

                double zValue_mm = 0;

                double radius = backPaths[backPaths.Count - 1].Meridians[meridian].Zones[i].R;
                for (int j = 0; j < numPtsPerZone; j++)
                {
                    double xValue_mm = backPaths[backPaths.Count - 1].Meridians[meridian].Zones[i - 1].Ex - j * step;
                    // R == 0 is how the zone constructor marks a line zone (see clsMiniFileZone).
                    if (radius == 0) //if its a line, use equation of a line
                    {
                        double m = backPaths[backPaths.Count - 1].Meridians[meridian].Zones[i].M;
                        double b = backPaths[backPaths.Count - 1].Meridians[meridian].Zones[i].B;
                        zValue_mm = m * xValue_mm + b;
                    }
                    else //it is a sphere so use the use the equation of a sphere
                    {
                        double cx = backPaths[backPaths.Count - 1].Meridians[meridian].Zones[i].Cx;
                        double cz = backPaths[backPaths.Count - 1].Meridians[meridian].Zones[i].Cz;
                        // A positive R takes the lower half of the circle, below the center. A
                        // negative R takes the upper half. R*R is the same for either sign.
                        if (radius > 0)
                            zValue_mm = cz - Math.Sqrt(radius * radius - (xValue_mm - cx) * (xValue_mm - cx));
                        else
                            zValue_mm = cz + Math.Sqrt(radius * radius - (xValue_mm - cx) * (xValue_mm - cx));
                    }
                    points.Add(new clsPoint2D(xValue_mm, zValue_mm));
                }
            }

            int okay = points.Count;

            clsPoint2D[] array = new clsPoint2D[okay];

            for (int i = 0; i < okay; i++)
            {
                array[i] = points[i];
            }

            return array;
        }

        public clsPoint2D[] GetFrontProfile()
        {
            return GetFrontProfile(0);
        }

        /// <summary>
        /// Samples the last front path in the same way as GetBackProfile. A zone with R == 0 is
        /// evaluated as a line using its M and B, and any other zone as a circle using R, Cx and Cz.
        /// </summary>
        public clsPoint2D[] GetFrontProfile(int meridian)
        {
            List<clsPoint2D> points = new List<clsPoint2D>();

            int numZones = frontPaths[frontPaths.Count - 1].Meridians[meridian].Zones.Count;
            int numPtsPerZone = 10;

            for (int i = 1; i < numZones; i++)
            {               
                double step = (frontPaths[frontPaths.Count - 1].Meridians[meridian].Zones[i - 1].Ex - frontPaths[frontPaths.Count - 1].Meridians[meridian].Zones[i].Ex);
                step = step / numPtsPerZone;

                double zValue_mm = 0;

                double cx = frontPaths[frontPaths.Count - 1].Meridians[meridian].Zones[i].Cx;
                double cz = frontPaths[frontPaths.Count - 1].Meridians[meridian].Zones[i].Cz;
                double radius = frontPaths[frontPaths.Count - 1].Meridians[meridian].Zones[i].R;

                for (int j = 0; j < numPtsPerZone; j++)
                {
                    double xValue_mm = frontPaths[frontPaths.Count - 1].Meridians[meridian].Zones[i - 1].Ex - j * step;
                    if (radius == 0) //if its a line, use equation of a line
                        zValue_mm = frontPaths[frontPaths.Count - 1].Meridians[meridian].Zones[i].M * xValue_mm + frontPaths[frontPaths.Count - 1].Meridians[meridian].Zones[i].B;
                    else if (radius > 0)
                        zValue_mm = cz - Math.Sqrt(radius * radius - (xValue_mm - cx) * (xValue_mm - cx));
                    else
                        zValue_mm = cz + Math.Sqrt(radius * radius - (xValue_mm - cx) * (xValue_mm - cx));

                    points.Add(new clsPoint2D(xValue_mm, zValue_mm));
                }
            }

            int okay = points.Count;

            clsPoint2D[] array = new clsPoint2D[okay];

            for (int i = 0; i < okay; i++)
            {
                array[i] = points[i];
            }

            return array;
        }

        /// <summary>
        /// Walks the edge zones starting from PathStartX with z = 0. Each zone gives 10 points, and
        /// both ends are included (9 intervals). For example, going from x = 20 to Ex = 22.7 gives
        /// step 0.3. The end point of one zone is repeated as the first point of the next.
        /// </summary>
        public clsPoint2D[] GetEdgeProfile()
        {
            List<clsPoint2D> points = new List<clsPoint2D>();

            int numZones = edgePath.Meridians[0].Zones.Count;
            int numPtsPerZone = 10;

            double lastX = edgePath.PathStartX;
            double lastZ = 0;

            for (int i = 0; i < numZones; i++)
            {
                // the step is the physical dimension required to step between zones
                double step = edgePath.Meridians[0].Zones[i].Ex - lastX;
                // Dividing by numPtsPerZone - 1 is what makes the last sample land exactly on Ex.
                step = step / (numPtsPerZone - 1);
                double x = 0;
                double z = 0;
                switch (edgePath.Meridians[0].Zones[i].Type)
                {
                    case MiniFileZoneType.line:
                        double m = edgePath.Meridians[0].Zones[i].M;
                        double b = edgePath.Meridians[0].Zones[i].B;
                        for (int j = 0; j < numPtsPerZone; j++)
                        {
                            x = lastX + j * step;
                            z = m * x + b;
                            points.Add(new clsPoint2D(x, z));
                        }
                        break;
                    case MiniFileZoneType.spherical:
                        double cx = edgePath.Meridians[0].Zones[i].Cx;
                        double cz = edgePath.Meridians[0].Zones[i].Cz;
                        double radius = edgePath.Meridians[0].Zones[i].R;
                        for (int j = 0; j < numPtsPerZone; j++)
                        {
                            x = lastX + j * step;
                            if (radius > 0)
                                z = cz - Math.Sqrt(radius * radius - (x - cx) * (x - cx));
                            else
                                z = cz + Math.Sqrt(radius * radius - (x - cx) * (x - cx));

                            points.Add(new clsPoint2D(x, z));

                        }
                        break;
                    case MiniFileZoneType.verticalLine:
                        // A vertical line keeps x fixed and steps z from the previous zone's final
                        // z to Ez, with both ends included.
                        step = (lastZ - edgePath.Meridians[0].Zones[i].Ez) / (numPtsPerZone - 1);
     
                        x = edgePath.Meridians[0].Zones[i].Ex; // Should never change
                        for (int j = 0; j < numPtsPerZone; j++)
                        {
                            z = lastZ - j * step;
                            points.Add(new clsPoint2D(x, z));
                        }
                        break;
                }

                // The last sample of this zone becomes the start of the next one. A zone of
                // unknown type leaves x and z at 0.
                lastX = x;
                lastZ = z;
            }

            int numPoints = points.Count;

            clsPoint2D[] array = new clsPoint2D[numPoints];

            for (int i = 0; i < numPoints; i++)
            {
                array[i] = points[i];
            }

            return array;
        }

        /// <summary>
        /// This is the general form of the edge walk for any surface. pathNum must be a valid index
        /// into the chosen list. The method returns null when that list is empty or when there is
        /// no edge path.
        /// </summary>
        public clsPoint2D[] GetProfile(MiniFileSurface surface, int pathNum, int meridian)
        {
            clsMiniFilePath temp = null;

            switch (surface)
            {
                case MiniFileSurface.back:
                    if (backPaths.Count > 0)
                        temp = backPaths[pathNum];
                    break;
                case MiniFileSurface.front:
                    if (frontPaths.Count > 0)
                        temp = frontPaths[pathNum];
                    break;
                case MiniFileSurface.edge:
                    temp = edgePath;
                    // The edge path is always sampled on meridian 0, whatever meridian was asked
                    // for.
                    meridian = 0;
                    break;
            }

            if (temp != null)
            {
                List<clsPoint2D> points = new List<clsPoint2D>();

                int numZones = temp.Meridians[meridian].Zones.Count;
                int numPtsPerZone = 10;

                double lastX = temp.PathStartX;
                double lastZ = 0;

                for (int i = 0; i < numZones; i++)
                {
                    // the step is the physical dimension required to step between zones
                    double step = temp.Meridians[meridian].Zones[i].Ex - lastX;
                    step = step / (numPtsPerZone - 1);
                    double x = 0;
                    double z = 0;
                    switch (temp.Meridians[meridian].Zones[i].Type)
                    {
                        case MiniFileZoneType.line:
                            double m = temp.Meridians[meridian].Zones[i].M;
                            double b = temp.Meridians[meridian].Zones[i].B;
                            for (int j = 0; j < numPtsPerZone; j++)
                            {
                                x = lastX + j * step;
                                z = m * x + b;
                                points.Add(new clsPoint2D(x, z));
                            }
                            break;
                        case MiniFileZoneType.spherical:
                            double cx = temp.Meridians[meridian].Zones[i].Cx;
                            double cz = temp.Meridians[meridian].Zones[i].Cz;
                            double radius = temp.Meridians[meridian].Zones[i].R;
                            for (int j = 0; j < numPtsPerZone; j++)
                            {
                                x = lastX + j * step;
                                if (radius > 0)
                                    z = cz - Math.Sqrt(radius * radius - (x - cx) * (x - cx));
                                else
                                    z = cz + Math.Sqrt(radius * radius - (x - cx) * (x - cx));

                                points.Add(new clsPoint2D(x, z));

                            }
                            break;
                        case MiniFileZoneType.verticalLine:
                            step = (lastZ - temp.Meridians[meridian].Zones[i].Ez) / (numPtsPerZone - 1);
     
                            x = temp.Meridians[meridian].Zones[i].Ex; // Should never change
                            for (int j = 0; j < numPtsPerZone; j++)
                            {
                                z = lastZ - j * step;
                                points.Add(new clsPoint2D(x, z));
                            }
                            break;
                    }

                    lastX = x;
                    lastZ = z;
                }

                int numPoints = points.Count;

                clsPoint2D[] array = new clsPoint2D[numPoints];

                for (int i = 0; i < numPoints; i++)
                {
                    array[i] = points[i];
                }

                return array;
            }
            else
                return null;
        }

        #endregion

    }

}
