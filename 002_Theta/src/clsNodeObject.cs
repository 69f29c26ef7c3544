namespace Theta
{
    /// <summary>
    /// Base class of the node-editor objects (clsNodeMask, clsNodeLineScan): an ID that links
    /// parent and child nodes, and a local frame given by an origin, a normal (local z) and an
    /// up direction (local y).
    /// </summary>
    public abstract class clsNodeObject
    {
        /// <summary>
        /// Persistent ID; the node editor uses DateTime.Now.Ticks.
        /// </summary>
        protected long id;
        protected clsPoint3D origin;
        protected clsVector3D normal;
        protected clsVector3D up;
        /// <summary>
        /// 4x4 homogeneous transforms between the node's local frame and global coordinates,
        /// [row, column]; null until origin, normal and up are all set.
        /// </summary>
        protected double[,] local2global, global2local;

        public clsPoint3D Origin
        {
            get { return origin; }
            set { origin = value; CalculateTransforms(); }
        }

        public clsVector3D Normal
        {
            get { return normal; }
            set { normal = value; CalculateTransforms(); }
        }

        public clsVector3D Up
        {
            get { return up; }
            set { up = value; CalculateTransforms(); }
        }

        /// <summary>
        /// Rebuilds the local/global transforms: local y is up, local x is up x normal and local
        /// z completes the right-handed frame (normal, made perpendicular to up). A node that
        /// has no origin, normal or up yet (a line scan has no up) keeps no transform.
        /// </summary>
        protected void CalculateTransforms()
        {
            if (origin == null || normal == null || up == null)
            {
                local2global = null;
                global2local = null;
                return;
            }
            clsCoordinateSystem cs = new clsCoordinateSystem(origin, clsVector3D.Cross(up, normal), up, CoordinateSystemHandedness.righthanded);
            clsVector3D[] axes = { cs.V1, cs.V2, cs.V3 };
            double[] o = { cs.Origin.X, cs.Origin.Y, cs.Origin.Z };
            local2global = new double[4, 4];
            global2local = new double[4, 4];
            for (int i = 0; i < 3; i++)
            {
                double[] a = { axes[i].X, axes[i].Y, axes[i].Z };
                for (int j = 0; j < 3; j++)
                {
                    // The axes are orthonormal, so the inverse rotation is the transpose.
                    local2global[j, i] = a[j];
                    global2local[i, j] = a[j];
                }
                local2global[i, 3] = o[i];
                global2local[i, 3] = -(a[0] * o[0] + a[1] * o[1] + a[2] * o[2]);
            }
            local2global[3, 3] = 1;
            global2local[3, 3] = 1;
        }

        /// <summary>
        /// The node's settings as XML element lines.
        /// </summary>
        public abstract System.Collections.Generic.List<string> GetXML();
    }
}
