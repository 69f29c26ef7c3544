namespace Theta
{
    /// <summary>
    /// Node line scan (spatial filter, "raked") settings as TreeNode.
    /// </summary>
    public class clsNodeLineScan : clsNodeObject
    {
        private clsPoint3D point0, point1;
        private int steps;

        /// <summary>
        /// Only constructor.
        /// </summary>
        /// <param name="ID">Provides persistent ID for child-parent pairing.</param>
        public clsNodeLineScan(long ID)
        {
            this.id = ID;
            // The defaults scan along the optical axis from z = 10 to z = 110 in 101 samples,
            // which is a 1.0 step including both ends.
            this.point0 = new clsPoint3D(0.0, 0.0, 10.0);
            this.point1 = new clsPoint3D(0.0, 0.0, 110.0);
            this.steps = 101;
            this.normal = new clsVector3D(0.0, 0.0, 1.0);
        }

        /// <summary>
        /// Read-write starting point of the line scan.
        /// </summary>
        public clsPoint3D Point0
        {
            get { return point0; }
            set { point0 = value; }
        }

        /// <summary>
        /// Read-write ending point of the line scan.
        /// </summary>
        public clsPoint3D Point1
        {
            get { return point1; }
            set { point1 = value; }
        }

        /// <summary>
        /// Read-write integral (1D) array dimension.
        /// </summary>
        public int Steps
        {
            get { return steps; }
            set { steps = value; }
        }

        /// <summary>
        /// Public member function to write current configuration to XML.
        /// </summary>
        /// <returns>Enumerated string list of XML settings.</returns>
        public override System.Collections.Generic.List<string> GetXML()
        {
            System.Collections.Generic.List<string> xml = new System.Collections.Generic.List<string>()
            {
                string.Format(System.Globalization.CultureInfo.InvariantCulture, "<Point0>{0},{1},{2}</Point0>",point0.X, point0.Y, point0.Z),
                string.Format(System.Globalization.CultureInfo.InvariantCulture, "<Point1>{0},{1},{2}</Point1>",point1.X, point1.Y, point1.Z),
                string.Format("<Steps>{0}</Steps>",steps),
                string.Format(System.Globalization.CultureInfo.InvariantCulture, "<Normal>{0},{1},{2}</Normal>", normal.X, normal.Y, normal.Z)
            };
            return xml;
        }

        /// <summary>
        /// Static constructor creates a line scan from a regular tree-node object.
        /// create from XML.
        /// </summary>
        /// <param name="ID">Supplied to preserve links between parent and child nodes.</param>
        /// <param name="nodeList">XML-type child nodes constructed from TreeNode.</param>
        public static clsNodeObject GetNodeObjectFromXML(long ID, System.Xml.XmlNodeList nodeList)
        {
            int steps = 0;
            clsPoint3D point0 = null;
            clsPoint3D point1 = null;
            clsVector3D normal = null;
            string[] vals = null;
            string n;

            for (int j = 0; j < nodeList.Count; j++)
            {
                System.Xml.XmlNode node = nodeList[j];
                n = node.Name;
                switch (n)
                {
                    // "Dimensions" is accepted as another name for the steps value.
                    case "Dimensions":
                    case "Steps":
                        steps = System.Int32.Parse(node.InnerText);
                        break;
                    case "Point0":
                        vals = System.Text.RegularExpressions.Regex.Split(node.InnerText, ",");
                        point0 = new clsPoint3D(System.Double.Parse(vals[0], System.Globalization.CultureInfo.InvariantCulture), System.Double.Parse(vals[1], System.Globalization.CultureInfo.InvariantCulture),
                                                System.Double.Parse(vals[2], System.Globalization.CultureInfo.InvariantCulture));
                        break;
                    case "Point1":
                        vals = System.Text.RegularExpressions.Regex.Split(node.InnerText, ",");
                        point1 = new clsPoint3D(System.Double.Parse(vals[0], System.Globalization.CultureInfo.InvariantCulture), System.Double.Parse(vals[1], System.Globalization.CultureInfo.InvariantCulture),
                                                System.Double.Parse(vals[2], System.Globalization.CultureInfo.InvariantCulture));
                        break;
                    case "Normal":
                        vals = System.Text.RegularExpressions.Regex.Split(node.InnerText, ",");
                        normal = new clsVector3D(System.Double.Parse(vals[0], System.Globalization.CultureInfo.InvariantCulture), System.Double.Parse(vals[1], System.Globalization.CultureInfo.InvariantCulture),
                                                 System.Double.Parse(vals[2], System.Globalization.CultureInfo.InvariantCulture));
                        break;
                }
            }
            // Any element missing from the XML stays null, or 0 for Steps, and that replaces the
            // constructor defaults instead of keeping them.
            return new clsNodeLineScan(ID) { Steps = steps, Point0 = point0, Point1 = point1, Normal = normal };
        }
    }
}
