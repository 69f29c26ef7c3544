namespace ThetaWPF
{
    using Theta;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// Interaction logic for ctlnode.xaml
    /// This class implements a flowchart like node control.  This control consists of a border and a stackpanel.  Dynamically
    /// a node will be built up of one or more in nodes, a title, and none or as many out nodes as specified.
    /// </summary>
    public partial class ctlNode : UserControl
    {
        #region Class variables

        /// <summary>The node id.</summary>
        private long id;

        /// <summary>The node title.</summary>
        private string title;

        /// <summary>The number of out nodes in this node control.</summary>
        private int nOutNodes;

        /// <summary>The node click delegate.</summary>
        public ExpanderButtonClickDelegate expanderButtonClickDelegate;

        /// <summary>The font size for in and out nodes.</summary>
        private double nodeFontSize = 12;

        /// <summary>The background color of the node.</summary>
        private Brush background;

        /// <summary>The in nodes in this node.</summary>
        private List<clsNode> inNodes;

        /// <summary>The out nodes in this node.</summary>
        private List<clsNode> outNodes;

        /// <summary>True indicates the mouse is down.</summary>
        private bool isMouseDown;

        /// <summary>True indicates the mouse was moved.</summary>
        private bool isCtrlMoving;

        /// <summary>The left and top corner of the node.</summary>
        private Point offset;

        /// <summary>The point the mouse was down on.</summary>
        private Point startPoint;

        /// <summary>The delta that the mouse has moved.</summary>
        private double deltax, deltay;

        /// <summary>The underlaying photo canvas dimensions.</summary>
        private clsPoint2D canvasSize;

        /// <summary>The node object embedded in this control.</summary>
        private clsNodeObject nodeObject;

        #endregion

        #region Constructors

        // Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ctlNode"/> class. Constructor.
        /// </summary>
        public ctlNode()
        {
            InitializeComponent();

            inNodes = new List<clsNode>();
            outNodes = new List<clsNode>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ctlNode"/> class.  Constructor.
        /// </summary>
        /// <param name="title">The node title.</param>
        /// <param name="inNodes">List of input nodes.</param>
        /// <param name="outNodes">List of output nodes.</param>
        public ctlNode(string title, List<clsNode> inNodes, List<clsNode> outNodes)
            : this()
        {
            this.title = title;

            // A null list keeps the empty list made by the parameterless constructor, so later
            // Count loops never see null.
            if (inNodes != null)
            {
                this.inNodes = inNodes;
            }

            if (outNodes != null)
            {
                this.outNodes = outNodes;
            }

            // This captures the Background set on the border in XAML, for use on the stack panel
            // and every row. It is set only in this constructor.
            background = this.border.Background;
            // The id is the current tick count. This value is what the Delete menu item passes to
            // DeleteNodeControl.
            this.id = System.DateTime.Now.Ticks;
        }

        #endregion

        #region Properties

        /// <summary>gets or sets the node object embedded in this control.</summary>
        public clsNodeObject NodeObject
        {
            get
            {
                return this.nodeObject;
            }

            set 
            {
                this.nodeObject = value;
            }
        }

        /// <summary>Gets or sets the node control id.</summary>
        public long ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>Gets or sets the title.</summary>
        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        /// <summary>Gets the stackpanel control.</summary>
        public StackPanel Stackpanel
        {
            get { return this.stackPanel; }
        }

        /// <summary>Gets the input nodes.</summary>
        public List<clsNode> InNodes
        {
            get { return this.inNodes; }
        }

        /// <summary>Gets the output nodes.</summary>
        public List<clsNode> OutNodes
        {
            get { return this.outNodes; }
        }

        #endregion

        #region Control event handlers

        /// <summary>
        /// Hanldes the User control Loaded event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        // Event Handlers
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.nodeTitle.Text = this.title;
            this.stackPanel.Background = background;

            // populate the nodes.
            this.nOutNodes = this.outNodes.Count;
            // Out rows are added before in rows, so outputs appear above inputs.
            AddOutNodes(this.outNodes);
            AddInNodes(this.inNodes);

            // Later rows can widen the control and move the right-aligned out dots, so their
            // spots are read again once every row is in place.
            this.UpdateLayout();
            int firstOutRow = this.stackPanel.Children.Count - 1 - this.inNodes.Count - this.outNodes.Count;
            for (int i = 0; i < this.outNodes.Count; i++)
            {
                DockPanel row = (DockPanel)this.stackPanel.Children[firstOutRow + i];
                this.outNodes[i].NodeSpot = row.Children[1].TransformToAncestor(this).Transform(new Point(0, 0));
            }
        }

        /// <summary>
        /// Adds the out nodes.
        /// </summary>
        /// <param name="outNodes">The out nodes.</param>
        private void AddOutNodes(List<clsNode> outNodes)
        {
            if (outNodes != null)
            {
                for (int i = 0; i < outNodes.Count; i++)
                {
                    DockPanel dockPanel = new DockPanel();
                    dockPanel.HorizontalAlignment = HorizontalAlignment.Right;
                    dockPanel.Background = background;

                    TextBlock textBlock = new TextBlock();
                    textBlock.HorizontalAlignment = HorizontalAlignment.Stretch;
                    textBlock.TextAlignment = TextAlignment.Right;
                    textBlock.Background = background;
                    textBlock.Margin = new Thickness(3);
                    textBlock.Text = outNodes[i].NodeLabel;

                    textBlock.FontSize = this.nodeFontSize;
                    dockPanel.Children.Add(textBlock);

                    Ellipse ellipse = new Ellipse();
                    ellipse.Width = outNodes[i].NodeSize;
                    ellipse.Height = outNodes[i].NodeSize;
                    ellipse.Fill = outNodes[i].NodeFill;
                    ellipse.Stroke = Brushes.Black;
                    ellipse.StrokeThickness = 2;
                    DockPanel.SetDock(ellipse, Dock.Right);
                    dockPanel.Children.Add(ellipse);
                    // Inserting at Count - 1 keeps the expander button as the last child. The
                    // title stays first, so the final order is title, out rows, in rows, button.
                    this.stackPanel.Children.Insert(this.stackPanel.Children.Count - 1, dockPanel);

                    // Forces a layout pass so the new ellipse is measured and arranged before its
                    // position is read. Without it, TransformToAncestor would report a position
                    // from before this row was added.
                    this.UpdateLayout();
                    // NodeSpot is the ellipse's top-left corner in this control's coordinates, the
                    // same frame that MouseDown uses for hit testing. It writes through
                    // this.outNodes, which is the list passed in from UserControl_Loaded.
                    this.outNodes[i].NodeSpot = ellipse.TransformToAncestor(this).Transform(new Point(0, 0));
                }
            }
        }

        /// <summary>
        /// Adds the in nodes.
        /// </summary>
        /// <param name="inNodes">The input nodes.</param>
        private void AddInNodes(List<clsNode> inNodes)
        {
            if (inNodes != null)
            {
                for (int i = 0; i < inNodes.Count; i++)
                {
                    DockPanel dockPanel = new DockPanel();
                    dockPanel.HorizontalAlignment = HorizontalAlignment.Left;
                    dockPanel.Background = background;

                    Ellipse ellipse = new Ellipse();
                    ellipse.Width = inNodes[i].NodeSize;
                    ellipse.Height = inNodes[i].NodeSize;
                    ellipse.Fill = inNodes[i].NodeFill;
                    ellipse.Stroke = Brushes.Black;
                    ellipse.StrokeThickness = 2;
                    DockPanel.SetDock(ellipse, Dock.Left);
                    dockPanel.Children.Add(ellipse);

                    TextBlock textBlock = new TextBlock();
                    textBlock.HorizontalAlignment = HorizontalAlignment.Stretch;
                    textBlock.TextAlignment = TextAlignment.Left;
                    textBlock.Background = background;
                    textBlock.Margin = new Thickness(3);
                    textBlock.Text = inNodes[i].NodeLabel;
                    textBlock.FontSize = this.nodeFontSize;
                    dockPanel.Children.Add(textBlock);

                    this.stackPanel.Children.Insert(this.stackPanel.Children.Count - 1, dockPanel);

                    this.UpdateLayout();
                    // Same as for out rows. The spot is the top-left corner of the dot relative to
                    // this control.
                    this.inNodes[i].NodeSpot = ellipse.TransformToAncestor(this).Transform(new Point(0, 0));
                }
            }
        }

        /// <summary>
        /// Finds the ellipse position.
        /// </summary>
        /// <param name="ellipse">The ellipse.</param>
        /// <returns></returns>
        private Point FindEllipsePosition(Ellipse ellipse)
        {
            return new Point();
        }

        /// <summary>
        /// Hanldes the UserControl MouseDown event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                bool mouseInOutNodes = false;

                // The position is relative to this control, the same frame as each NodeSpot.
                Point position = e.GetPosition(this);

                // check if title was clicked.
                if (position.X >= 0 && position.X < this.nodeTitle.ActualWidth)
                {
                    if (position.Y >= 0 && position.Y < this.nodeTitle.ActualHeight)
                    {
                        // The flag is also set for a title hit, so the dot checks below are
                        // skipped and a drag never starts a link.
                        mouseInOutNodes = true;

                        // The canvas size is taken once, when the drag starts, and MouseMove
                        // bounds-checks against it. The parent must be a Canvas.
                        this.canvasSize = new clsPoint2D((this.Parent as Canvas).ActualWidth, (this.Parent as Canvas).ActualHeight);
                        // Capturing the mouse keeps MouseMove and MouseUp arriving here when a
                        // fast drag outruns the control.
                        CaptureMouse();

                        this.isMouseDown = true;
                        this.isCtrlMoving = true;
                        this.startPoint = position;
                        this.nodeTitle.Foreground = Brushes.Red;
                        // Canvas.GetLeft and Canvas.GetTop return NaN when these attached
                        // properties were never set. The node must already have Left and Top set
                        // for the drag arithmetic to work.
                        this.offset.X = Canvas.GetLeft(this);
                        this.offset.Y = Canvas.GetTop(this);
                    }
                }

                // check if a out node was clicked.
                if (!mouseInOutNodes)
                {
                    for (int i = 0; i < outNodes.Count; i++)
                    {
                        // The hit area is a NodeSize square starting at the dot's top-left corner.
                        if (position.X >= outNodes[i].NodeSpot.X && position.X < outNodes[i].NodeSpot.X + outNodes[i].NodeSize)
                        {
                            if (position.Y >= outNodes[i].NodeSpot.Y && position.Y < outNodes[i].NodeSpot.Y + outNodes[i].NodeSize)
                            {
                                ctlNodeEditor editor = this.GetEditor();
                                // The index refers to OutNodes. The false flag marks an out dot,
                                // and the in-dot branch passes true.
                                editor.CreatePath(this, i, false);
                                
                                this.isMouseDown = true;
                                CaptureMouse();
                                mouseInOutNodes = true;
                                // Setting the index to Count stops the loop, so only the first
                                // matching dot starts a path.
                                i = outNodes.Count;
                            }
                        }
                    }
                }

                // check if an in node was clicked.
                if (!mouseInOutNodes)
                {
                    for (int i = 0; i < inNodes.Count; i++)
                    {
                        if (position.X >= inNodes[i].NodeSpot.X && position.X < inNodes[i].NodeSpot.X + inNodes[i].NodeSize)
                        {
                            if (position.Y >= inNodes[i].NodeSpot.Y && position.Y < inNodes[i].NodeSpot.Y + inNodes[i].NodeSize)
                            {
                                ctlNodeEditor editor = this.GetEditor();
                                editor.CreatePath(this, i, true);

                                this.isMouseDown = true;
                                CaptureMouse();
                                mouseInOutNodes = true;
                                i = inNodes.Count;
                            }
                        }
                    }
                }
            }
            
            if (e.RightButton == MouseButtonState.Pressed)
            {
            }
        }

        /// <summary>
        /// Handles the UserControl MouseUp event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.isMouseDown)
            {
                ReleaseMouseCapture();

                this.isMouseDown = false;
                
                // isCtrlMoving tells a title drag apart from drawing a link from a dot. Both paths
                // set isMouseDown.
                if (this.isCtrlMoving)
                {
                    // The finished delta is folded into offset and then cleared, so offset again
                    // equals the node's canvas position.
                    this.offset.X += this.deltax;
                    this.offset.Y += this.deltay;
                    this.deltax = 0;
                    this.deltay = 0;
                    this.isCtrlMoving = false;
                    this.nodeTitle.Foreground = Brushes.Black;
                }
                else
                {
                    // connect out node.
                    ctlNodeEditor editor = this.GetEditor();
                    // CheckPath receives the release point in canvas coordinates, the same frame
                    // that UpdatePath gets during the move.
                    Point p = e.GetPosition(this.Parent as Canvas);
                    editor.CheckPath(p);
                }
            }
        }

        /// <summary>
        /// Handles the UserControl MouseMove event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.isMouseDown)
            {
                Canvas parent = this.Parent as Canvas;
                if (this.isCtrlMoving)
                {
                    Point position = e.GetPosition(parent);

                    // Leaving the canvas ends the drag and keeps the last valid position. The
                    // bottom edge has a 10-unit margin, so on a 600-high canvas the drag stops
                    // once the pointer passes Y 590.
                    if (position.X < 0 || position.Y < 0 || position.X > this.canvasSize.X || position.Y > this.canvasSize.Y - 10)
                    {
                        this.ReleaseMouseCapture();

                        this.offset.X += this.deltax;
                        this.offset.Y += this.deltay;
                        this.deltax = 0;
                        this.deltay = 0;
                        this.isMouseDown = false;
                        this.isCtrlMoving = false;
                        this.nodeTitle.Foreground = Brushes.Black;
                    }
                    else
                    {
                        // The delta keeps the grabbed point under the cursor. For example, with
                        // offset (100,50), a grab at (20,5) inside the control and the pointer at
                        // (150,80) on the canvas, the delta is (30,25), so Left becomes 130 and
                        // Top becomes 75.
                        this.deltax = position.X - this.offset.X - this.startPoint.X;
                        this.deltay = position.Y - this.offset.Y - this.startPoint.Y;
                        Canvas.SetLeft(this, this.offset.X + this.deltax);
                        Canvas.SetTop(this, this.offset.Y + this.deltay);
                    }

                    // Connections are refreshed on every move, including the move that ends the
                    // drag, so links follow the node.
                    ctlNodeEditor editor = this.GetEditor();
                    editor.UpdateConnections(this);
                }
                else
                {
                    // update connection.
                    ctlNodeEditor editor = this.GetEditor();
                    Point position = e.GetPosition(parent);
                    editor.UpdatePath(position);
                }
            }
        }

        /// <summary>
        /// Gets the editor.
        /// </summary>
        /// <returns></returns>
        private ctlNodeEditor GetEditor()
        {
            // This requires the fixed parent chain Canvas, ScrollViewer, Grid, then ctlNodeEditor.
            // The direct casts throw if any of the first three differ, and the final as-cast
            // yields null.
            return ((Grid)((ScrollViewer)((Canvas)this.Parent).Parent).Parent).Parent as ctlNodeEditor;
        }

        /// <summary>
        /// Handles the Click event of the MenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            // The header text must match the Header in the XAML menu item.
            if ((string)item.Header == "Delete")
            {
                ctlNodeEditor editor = this.GetEditor();
                editor.DeleteNodeControl(this.id);
            }
        }

        /// <summary>
        /// Handles the Click event of the ExpanderButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ExpanderButton_Click(object sender, RoutedEventArgs e)
        {
            // The delegate is a public field. When it is unassigned, the expander button does
            // nothing.
            if (this.expanderButtonClickDelegate != null)
            {
                this.expanderButtonClickDelegate(this);
            }
        }

        #endregion

        #region ExpanderButtonClickDelegate

        /// <summary>
        /// Expander button click delegate.
        /// </summary>
        /// <param name="node">The control node.</param>
        public delegate void ExpanderButtonClickDelegate(ctlNode node);
        
        #endregion
    }
}
