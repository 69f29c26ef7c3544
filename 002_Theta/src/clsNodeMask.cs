namespace Theta
{
    /// <summary>
    /// Node class for mask settings (PSF or CCF illuminattion) as TreeNode.
    /// </summary>
    public class clsNodeMask : clsNodeObject
    {
        private int xDimension, yDimension;
        private double xScale, yScale;
        private MaskType type;
        private System.Collections.Generic.List<double> ddata;

        /// <summary>
        /// Only constructor. Fills in some sensible defaults.
        /// </summary>
        /// <param name="ID">Preserves linking between parent and child nodes.</param>
        public clsNodeMask(long ID)
        {
            this.id = ID;
            this.xDimension = 201;
            this.yDimension = 201;
            this.xScale = 0.25;
            // The default mask is a 201 x 201 kernel at 0.25 per sample, which spans 50 units on
            // each axis.
            this.yScale = this.xScale;
            this.origin = new clsPoint3D();
            this.normal = new clsVector3D(0, 0, 1);
            this.up = new clsVector3D(0, 1, 0);
            // The transforms are calculated from origin, normal and up as they are set here. Later
            // changes to those properties go through setters not shown in this file.
            this.CalculateTransforms();

            // Supported masks include cylinder and rectangle.
            this.type = MaskType.Rect;

            // ddata carries dimensions required for masks. Different types require different data.
            this.ddata = new System.Collections.Generic.List<double>();
            // These are the default Rect width and height of 1 x 1. A Rect needs ddata[0] and
            // ddata[1]; a Cyl needs only ddata[0], its diameter.
            this.ddata.Add(1);
            this.ddata.Add(1);
        }

        /// <summary>
        /// Read-write masks data. Length depends upon mask type.
        /// </summary>
        public System.Collections.Generic.List<double> DData
        {
            get { return ddata; }
            set { ddata = value; }
        }

        /// <summary>
        /// Read-write mask type. Supported include cylinder and rectangle.
        /// </summary>
        public MaskType Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Read-write trace mask x-scale.
        /// </summary>
        public double XScale
        {
            get { return xScale; }
            set { xScale = value; }
        }

        /// <summary>
        /// Read-write trace mask y-scale.
        /// </summary>
        public double YScale
        {
            get { return yScale; }
            set { yScale = value; }
        }

        /// <summary>
        /// Read-write trace mask x-dimension (kernel).
        /// </summary>
        public int XDimension
        {
            get { return xDimension; }
            set { xDimension = value; }
        }
        
        /// <summary>
        /// Read-write trace mask y-dimension (kernel).
        /// </summary>
        public int YDimension
        {
            get { return yDimension; }
            set { yDimension = value; }
        }

        /// <summary>
        /// Gets mask value (i.e. a complex number associated with a spatial sample.
        /// All gets and sets should be done for this to make sense.
        /// </summary>
        /// <param name="pt">An in-mask point to sample mask amplitude and phase.</param>
        /// <returns>A complex number associated with the mask sample.</returns>
        public clsComplex GetValue(clsPoint3D pt)
        {
            clsComplex complex = new clsComplex();
            double width = 0.0, height = 0.0, radius = 0.0;
            switch (type)
            {
                case MaskType.Rect:
                    width = ddata[0];
                    height = ddata[1];
                    // The rectangle is centred on the origin and its edges are inclusive. Points
                    // outside it keep the default clsComplex.
                    if (pt.X >= -0.5 * width && pt.X <= 0.5 * width && pt.Y >= -0.5 * height && pt.Y <= 0.5 * height)
                        complex = new clsComplex(1.0, 0.0);
                    break;
                case MaskType.Cyl:
                    // ddata[0] holds the diameter, so it is halved to get the radius. For example,
                    // a diameter of 1 admits points within 0.5 of the axis.
                    radius = 0.5 * ddata[0];
                    if (System.Math.Sqrt((pt.X * pt.X) + (pt.Y * pt.Y)) <= radius)
                        complex = new clsComplex(1.0, 0.0);
                    break;
            }
            return complex;
        }

        /// <summary>
        /// Public member function to write current configuration to XML.
        /// </summary>
        /// <returns>Enumerated string list of XML settings.</returns>
        public override System.Collections.Generic.List<string> GetXML()
        {
            System.Collections.Generic.List<string> xml = new System.Collections.Generic.List<string>();
            xml.Add(string.Format("<Dimensions>{0},{1}</Dimensions>", this.xDimension, this.yDimension));
            xml.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "<Scale>{0},{1}</Scale>", this.xScale, this.yScale));
            xml.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "<Origin>{0},{1},{2}</Origin>", this.origin.X, this.origin.Y, this.origin.Z));
            xml.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "<Normal>{0},{1},{2}</Normal>",this.normal.X,this.normal.Y,this.normal.Z));
            xml.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "<Up>{0},{1},{2}</Up>", this.up.X, this.up.Y, this.up.Z));

            switch (this.type)
            {
                case MaskType.Rect:
                    xml.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "<Mask type=\"Rect\">{0},{1}</Mask>",this.ddata[0],this.ddata[1]));
                    break;
                case MaskType.Cyl:
                    xml.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "<Mask type=\"Cyl\">{0}</Mask>", this.ddata[0]));
                    break;
            }

            return xml;
        }

        /// <summary>
        /// Static constructor creates a scanning mask from a regular tree-node object.
        /// Constructs a reasonable model mask.
        /// </summary>
        /// <param name="ID">Supplied to preserve links between parent and child nodes.</param>
        /// <param name="nodeList">XML-type child nodes constructed from TreeNode.</param>
        public static clsNodeObject GetNodeObjectFromXML(long ID, System.Xml.XmlNodeList nodeList)
        {
            double xScale = 0.0, yScale = 0.0;
            int xDim = 0, yDim = 0;
            clsPoint3D origin = null;
            clsVector3D normal = null;
            clsVector3D up = null;
            string s = "";
            string[] vals = null;
            clsNodeMask maskNode = null;
            string n;

            for (int j = 0; j < nodeList.Count; j++)
            {
                System.Xml.XmlNode node = nodeList[j];
                n = node.Name;
                switch (n)
                {
                    case "Dimensions":
                        s = node.InnerText;
                        vals = System.Text.RegularExpressions.Regex.Split(s, ",");
                        xDim = System.Int32.Parse(vals[0]);
                        yDim = System.Int32.Parse(vals[1]);
                        break;
                    case "Scale":
                        s = node.InnerText;
                        vals = System.Text.RegularExpressions.Regex.Split(s, ",");
                        xScale = System.Double.Parse(vals[0], System.Globalization.CultureInfo.InvariantCulture);
                        yScale = System.Double.Parse(vals[1], System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "Origin":
                        s = node.InnerText;
                        vals = System.Text.RegularExpressions.Regex.Split(s, ",");
                        origin = new clsPoint3D(System.Double.Parse(vals[0], System.Globalization.CultureInfo.InvariantCulture), System.Double.Parse(vals[1], System.Globalization.CultureInfo.InvariantCulture),
                                                System.Double.Parse(vals[2], System.Globalization.CultureInfo.InvariantCulture));
                        break;
                    case "Normal":
                        s = node.InnerText;
                        vals = System.Text.RegularExpressions.Regex.Split(s, ",");
                        normal = new clsVector3D(System.Double.Parse(vals[0], System.Globalization.CultureInfo.InvariantCulture), System.Double.Parse(vals[1], System.Globalization.CultureInfo.InvariantCulture),
                                                System.Double.Parse(vals[2], System.Globalization.CultureInfo.InvariantCulture));
                        break;
                    case "Up":
                        s = node.InnerText;
                        vals = System.Text.RegularExpressions.Regex.Split(s, ",");
                        up = new clsVector3D(System.Double.Parse(vals[0], System.Globalization.CultureInfo.InvariantCulture), System.Double.Parse(vals[1], System.Globalization.CultureInfo.InvariantCulture),
                                              System.Double.Parse(vals[2], System.Globalization.CultureInfo.InvariantCulture));
                        break;
                    case "Mask":
                        // The mask type is taken from the first attribute only, so the type
                        // attribute must come first.
                        switch (node.Attributes[0].Value)
                        {
                            case "Rect":
                                s = node.InnerText;
                                vals = System.Text.RegularExpressions.Regex.Split(s, ",");
                                maskNode = LoadRect(ID, System.Double.Parse(vals[0], System.Globalization.CultureInfo.InvariantCulture), System.Double.Parse(vals[1], System.Globalization.CultureInfo.InvariantCulture));
                                break;
                            case "Cyl":
                                s = node.InnerText;
                                maskNode = LoadCyl(ID, System.Double.Parse(s, System.Globalization.CultureInfo.InvariantCulture));
                                break;
                        }
                        break;
                }
            }
            // maskNode is only created by a "Mask" element with type Rect or Cyl. The XML must
            // contain one, or these assignments fail on null.
            maskNode.XDimension = xDim;
            maskNode.YDimension = yDim;
            maskNode.XScale = xScale;
            maskNode.YScale = yScale;
            maskNode.Origin = origin;
            maskNode.Normal = normal;
            maskNode.Up = up;
            return maskNode;
        }

        /// <summary>
        /// Static member function to load new rectangular mask parameters.
        /// </summary>
        /// <param name="width">Width of rectangular mask.</param>
        /// <param name="height">Height of rectangular mask.</param>
        /// <returns>An updated node mask object.</returns>
        public static clsNodeMask LoadRect(long ID, double width, double height)
        {
            clsNodeMask maskNode = new clsNodeMask(ID){ Type = MaskType.Rect };
            // Clear removes the 1, 1 defaults from the constructor, so DData holds only the values
            // for this mask type.
            maskNode.Clear();
            maskNode.DData.Add(width);
            maskNode.DData.Add(height);
            return maskNode;
        }

        /// <summary>
        /// Static member function to load new cylindrical mask parameters.
        /// </summary>
        /// <param name="diameter">Mask diameter.</param>
        /// <returns>An updated node mask object.</returns>
        public static clsNodeMask LoadCyl(long ID, double diameter)
        {
            clsNodeMask maskNode = new clsNodeMask(ID){ Type = MaskType.Cyl };
            maskNode.Clear();
            maskNode.DData.Add(diameter);
            return maskNode;
        }
        
        /// <summary>
        /// Public member function to clear all mask data.
        /// </summary>
        public void Clear()
        {
            this.ddata.Clear();
        }
    }
}
