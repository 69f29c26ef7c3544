/*
 * Lets the user place node controls on a canvas and join their output spots to input spots with
 * Bezier curves. A drag runs in a fixed order: CreatePath records the starting spot and adds a
 * zero-length curve, UpdatePath(Point) stretches it to the cursor, and CheckPath hit-tests the
 * drop point, then hands the curve to CheckValidConnection or removes it. The current* fields and
 * path carry the drag state between these calls. Accepted connections are redrawn by
 * UpdateConnections when a node moves, and the Delete methods remove nodes, connections and their
 * canvas shapes together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using HelixToolkit.Wpf;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for ctlNodeEditor.xaml
    /// </summary>
    public partial class ctlNodeEditor : UserControl
    {
        /// <summary>
        /// The curve of the drag in progress; it is cleared once a connection takes it over.
        /// </summary>
        Path path;
        /// <summary>
        /// Origin of the current drag: the node control, the spot index, and whether that index
        /// refers to InNodes or OutNodes.
        /// </summary>
        ctlNode currentCtlNode;
        int currentiNode;
        bool currentIsInNode;

        /// <summary>
        /// Every node added through AddNode; CheckPath searches these for drop targets.
        /// </summary>
        List<ctlNode> nodeCtls;
        public List<ctlNode> NodeCtls
        {
            get { return nodeCtls; }
        }

        List<clsNodeConnection> connections;
        public List<clsNodeConnection> Connections
        {
            get { return connections; }
        }

        public ctlNodeEditor()
        {
            InitializeComponent();
            path = null;
            nodeCtls = new List<ctlNode>();
            connections = new List<clsNodeConnection>();
        }

        /// <summary>
        /// Measures with unbounded space so DesiredSize is known, then centres the node in the
        /// editor's current ActualWidth and ActualHeight; a 200x100 editor and a 60x40 node give
        /// Left 70 and Top 30.
        /// </summary>
        public void AddNode(ctlNode node)
        {
            nodeCtls.Add(node);

            node.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            canvas.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            

            canvas.Children.Add(node);
            Canvas.SetLeft(node, this.ActualWidth / 2 - node.DesiredSize.Width / 2);
            Canvas.SetTop(node, this.ActualHeight / 2 - node.DesiredSize.Height / 2);
        }

        //path stuffs
        public void CreatePath(ctlNode nodeCtrl, int iNode, bool isInNode)
        {
            currentCtlNode = nodeCtrl;
            currentiNode = iNode;
            currentIsInNode = isInNode;

            // Spot positions are relative to the node, so the node's canvas position is added,
            // plus half the spot size to reach the spot's centre; a node at (40,20) with a spot at
            // (5,10) of size 8 starts at (49,34).
            Point startPoint = new Point(Canvas.GetLeft(nodeCtrl), Canvas.GetTop(nodeCtrl));

            if (isInNode)
            {
                startPoint.X += nodeCtrl.InNodes[iNode].NodeSpot.X + 0.5 * nodeCtrl.InNodes[iNode].NodeSize;
                startPoint.Y += nodeCtrl.InNodes[iNode].NodeSpot.Y + 0.5 * nodeCtrl.InNodes[iNode].NodeSize;
            }
            else
            {
                startPoint.X += nodeCtrl.OutNodes[iNode].NodeSpot.X + 0.5 * nodeCtrl.OutNodes[iNode].NodeSize;
                startPoint.Y += nodeCtrl.OutNodes[iNode].NodeSpot.Y + 0.5 * nodeCtrl.OutNodes[iNode].NodeSize;
            }

            path = new Path();
            path.Stroke = Brushes.White;
            path.StrokeThickness = 2;

            // All three control points sit on the start, so the curve has zero length until
            // UpdatePath moves them.
            BezierSegment ghostBezier = new BezierSegment(startPoint, startPoint, startPoint, true);
            PathFigure figure = new PathFigure();
            figure.StartPoint = startPoint;
            figure.Segments.Add(ghostBezier);

            PathGeometry geo = new PathGeometry();
            geo.Figures.Add(figure);

            path.Data = geo;

            // From here the ghost path is the last canvas child, which CheckPath relies on when it
            // discards a failed drag.
            canvas.Children.Add(path);
        }

        public void UpdatePath(Point endPoint)
        {
            // Keeps the start recorded by CreatePath and only moves the end, so CreatePath must
            // have run first.
            Point currentPathStartPoint = ((PathGeometry)path.Data).Figures[0].StartPoint;
            UpdatePath(path, currentPathStartPoint, endPoint);
        }

        public void UpdatePath(Path currentPath, Point startPoint, Point endPoint)
        {
            PathGeometry currentGeo = currentPath.Data as PathGeometry;
            PathFigure currentFigure = currentGeo.Figures[0];
            currentFigure.StartPoint = startPoint;
            BezierSegment currentPath1Bezier = currentFigure.Segments[0] as BezierSegment;

            // Both handles are pushed horizontally by the X distance capped at 30, pointing toward
            // the other end, so curves leave and enter spots sideways; start (100,50) to end
            // (110,80) gives handles (110,50) and (100,80), while end (20,80) gives offset -30 and
            // handles (70,50) and (50,80).
            double bezierXOffset = Math.Min(Math.Abs(endPoint.X - startPoint.X), 30);
            if (endPoint.X < startPoint.X)
                bezierXOffset *= -1;

            currentPath1Bezier.Point1 = new Point(startPoint.X + bezierXOffset, startPoint.Y);
            currentPath1Bezier.Point2 = new Point(endPoint.X - bezierXOffset, endPoint.Y);
            currentPath1Bezier.Point3 = endPoint;
        }

        /// <summary>
        /// Called on drop; it only looks for spots of the opposite kind to the drag's origin, since
        /// an input may only join an output.
        /// </summary>
        public void CheckPath(Point endPoint)
        {
            bool success = false;
            for (int iCtl = 0; iCtl < nodeCtls.Count; iCtl++)
            {
                if (currentIsInNode)
                {
                    if (nodeCtls[iCtl].OutNodes != null)
                    {
                        for (int iOut = 0; iOut < nodeCtls[iCtl].OutNodes.Count; iOut++)
                        {
                            // The node origin is taken through the visual tree here, and a spot
                            // counts as hit when endPoint lies in the half-open square from the
                            // spot corner to corner plus size.
                            Point outSpot = nodeCtls[iCtl].TransformToAncestor(canvas).Transform(new Point(0, 0));
                            outSpot.X += nodeCtls[iCtl].OutNodes[iOut].NodeSpot.X;
                            outSpot.Y += nodeCtls[iCtl].OutNodes[iOut].NodeSpot.Y;
                            double outSpotSize = nodeCtls[iCtl].OutNodes[iOut].NodeSize;

                            if (endPoint.X >= outSpot.X && endPoint.X < outSpot.X + outSpotSize && endPoint.Y >= outSpot.Y && endPoint.Y < outSpot.Y + outSpotSize)
                            {
                                //found ending point
                                outSpot.X += 0.5 * outSpotSize;
                                outSpot.Y += 0.5 * outSpotSize;

                                // The curve is snapped to the hit spot's centre before validation;
                                // if validation fails, the curve is still removed below.
                                UpdatePath(outSpot);

                                if (CheckValidConnection(currentCtlNode, currentiNode, nodeCtls[iCtl], iOut))
                                {
                                    success = true;
                                }

                                // Setting the index to Count ends the loop; a hit that fails
                                // validation stops scanning this node, but the outer loop goes on
                                // to other nodes.
                                iOut = nodeCtls[iCtl].OutNodes.Count;
                            }
                        }

                        if (success)
                        {
                            iCtl = nodeCtls.Count;
                        }
                    }
                }
                else
                {
                    if (nodeCtls[iCtl].InNodes != null)
                    {
                        for (int iIn = 0; iIn < nodeCtls[iCtl].InNodes.Count; iIn++)
                        {
                            Point inSpot = nodeCtls[iCtl].TransformToAncestor(canvas).Transform(new Point(0, 0));
                            inSpot.X += nodeCtls[iCtl].InNodes[iIn].NodeSpot.X;
                            inSpot.Y += nodeCtls[iCtl].InNodes[iIn].NodeSpot.Y;
                            double inSpotSize = nodeCtls[iCtl].InNodes[iIn].NodeSize;

                            if (endPoint.X >= inSpot.X && endPoint.X < inSpot.X + inSpotSize && endPoint.Y >= inSpot.Y && endPoint.Y < inSpot.Y + inSpotSize)
                            {
                                //found ending point
                                inSpot.X += 0.5 * inSpotSize;
                                inSpot.Y += 0.5 * inSpotSize;

                                UpdatePath(inSpot);

                                // The arguments are swapped compared with the branch above, so the
                                // input side always comes first, whichever end the drag started
                                // from.
                                if (CheckValidConnection(nodeCtls[iCtl], iIn, currentCtlNode, currentiNode))
                                {
                                    success = true;
                                }

                                iIn = nodeCtls[iCtl].InNodes.Count;
                            }
                        }

                        if (success)
                        {
                            iCtl = nodeCtls.Count;
                        }
                    }
                }
            }

            if (!success)
            {
                // Removes the last canvas child, expected to be the ghost path that CreatePath
                // added.
                canvas.Children.RemoveAt(canvas.Children.Count - 1);
            }
        }

        /// <summary>
        /// Rejects links within one node (equal IDs) and between spots whose NodeFill differs; on
        /// acceptance the drag's Path moves into the new connection and the drag state is reset, so
        /// path no longer refers to it.
        /// </summary>
        public bool CheckValidConnection(ctlNode inNode, int iinNode, ctlNode outNode, int ioutNode)
        {
            bool success = false;
            if (inNode.ID != outNode.ID)
            {
                if (inNode.InNodes[iinNode].NodeFill == outNode.OutNodes[ioutNode].NodeFill)
                {
                    success = true;
                    //valid connection, accept it
                    clsNodeConnection newConnection = new clsNodeConnection(path, inNode, iinNode, outNode, ioutNode);
                    connections.Add(newConnection);
                    path = null;
                    currentCtlNode = null;
                    currentiNode = -1;
                    currentIsInNode = false;
                }
            }

            return success;
        }

        /// <summary>
        /// For every connection touching the moved node, recomputes the centres of both spots and
        /// redraws the curve from the output spot to the input spot.
        /// </summary>
        public void UpdateConnections(ctlNode movingNode)
        {
            for (int i = 0; i < connections.Count; i++)
            {
                if (connections[i].InNodeCtl.ID == movingNode.ID || connections[i].OutNodeCtl.ID == movingNode.ID)
                {
                    Point inSpot = connections[i].InNodeCtl.TransformToAncestor(canvas).Transform(new Point(0, 0));
                    inSpot.X += connections[i].InNodeCtl.InNodes[connections[i].iInNode].NodeSpot.X + 0.5 * connections[i].InNodeCtl.InNodes[connections[i].iInNode].NodeSize;
                    inSpot.Y += connections[i].InNodeCtl.InNodes[connections[i].iInNode].NodeSpot.Y + 0.5 * connections[i].InNodeCtl.InNodes[connections[i].iInNode].NodeSize;

                    Point outSpot = connections[i].OutNodeCtl.TransformToAncestor(canvas).Transform(new Point(0, 0));
                    outSpot.X += connections[i].OutNodeCtl.OutNodes[connections[i].iOutNode].NodeSpot.X + 0.5 * connections[i].OutNodeCtl.OutNodes[connections[i].iOutNode].NodeSize;
                    outSpot.Y += connections[i].OutNodeCtl.OutNodes[connections[i].iOutNode].NodeSpot.Y + 0.5 * connections[i].OutNodeCtl.OutNodes[connections[i].iOutNode].NodeSize;
                    
                    UpdatePath(connections[i].cPath, outSpot, inSpot);
                }
            }
        }

        /// <summary>
        /// Matches only children whose runtime type is exactly ctlNode, and stops after the first
        /// node with this ID.
        /// </summary>
        public void DeleteNodeControl(long nodeID)
        {
            for (int iCh = 0; iCh < this.canvas.Children.Count; iCh++)
            {
                Type tp = canvas.Children[iCh].GetType();
                if (tp == typeof(ctlNode))
                {
                    ctlNode testNode = canvas.Children[iCh] as ctlNode;
                    if (testNode.ID == nodeID)
                    {
                        canvas.Children.RemoveAt(iCh);
                        nodeCtls.Remove(testNode);

                        //was this a connected node?  Delete it too, if so!
                        for (int jConnection = 0; jConnection < connections.Count; jConnection++)
                        {
                            // Every connection with the deleted node at either end is removed too;
                            // its curve is found as the Path whose Tag equals the connection ID.
                            if (connections[jConnection].InNodeCtl.ID == nodeID || connections[jConnection].OutNodeCtl.ID == nodeID)
                            {
                                long connectionID = connections[jConnection].ID;

                                //delete associated canvas objects
                                for (int iConnection = 0; iConnection < this.canvas.Children.Count; iConnection++)
                                {
                                    tp = canvas.Children[iConnection].GetType();
                                    if (tp == (new System.Windows.Shapes.Path()).GetType())
                                    {
                                        Path checkPath = canvas.Children[iConnection] as Path;
                                        if (connectionID == (long)checkPath.Tag)
                                        {
                                            canvas.Children.RemoveAt(iConnection);
                                            // Only the first Path with that Tag is removed.
                                            iConnection = canvas.Children.Count;
                                        }
                                    }
                                }

                                connections.RemoveAt(jConnection);
                                // Stepping back keeps the connection that shifted into this index
                                // from being skipped.
                                jConnection--;
                            }
                        }

                        iCh = canvas.Children.Count;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the first connection with this ID and the first Path whose Tag matches; an
        /// unknown ID changes nothing.
        /// </summary>
        public void DeleteConnection(long ID)
        {
            for (int iConnection = 0; iConnection < connections.Count; iConnection++)
            {
                if (connections[iConnection].ID == ID)
                {
                    //delete canvas objects
                    for (int iCh = 0; iCh < this.canvas.Children.Count; iCh++)
                    {
                        Type tp = canvas.Children[iCh].GetType();
                        if (tp == (new System.Windows.Shapes.Path()).GetType())
                        {
                            Path checkPath = canvas.Children[iCh] as Path;
                            if ((long)checkPath.Tag == ID)
                            {
                                canvas.Children.RemoveAt(iCh);
                                iCh = canvas.Children.Count;
                            }
                        }
                    }

                    connections.RemoveAt(iConnection);
                    iConnection = connections.Count;
                }
            }
        }

        public void ClearAll()
        {
            path = null;
            // New lists replace the old ones, so lists obtained earlier through NodeCtls or
            // Connections keep their old contents.
            nodeCtls = new List<ctlNode>();
            connections = new List<clsNodeConnection>();
            canvas.Children.Clear();
        }

        private void UserControl_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

    }
}
