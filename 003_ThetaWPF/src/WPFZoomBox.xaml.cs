/*
 * Hosts four WPF pieces and two node-editor data classes. wpfZoomBox shows a bitmap in a zoom box
 * inside a ribbon window, relabels the ribbon application-menu button, and can turn the image
 * gray. wpfPALSelector lists the PALnumber names and loads a clsProgressiveLens for whichever one
 * is picked. ctlZaber drives a stage on a serial port through native ZABER_* calls, and each
 * action opens the port, sends commands and closes it again. clsNodeConnection wraps a Path
 * between two ctlNode controls, highlights it on hover, and deletes itself through the
 * ctlNodeEditor it finds by walking up its visual parents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Theta;

namespace ThetaWPF
{
	/// <summary>
	/// Interaction logic for WPFZoomBox.xaml
	/// </summary>
	public partial class wpfZoomBox :System.Windows.Controls.Ribbon.RibbonWindow
	{
		public wpfZoomBox()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Chains to this() so that InitializeComponent has created zoomboxImage before the bitmap
		/// is converted with clsWPFImage and assigned as its source.
		/// </summary>
		public wpfZoomBox(System.Drawing.Bitmap bmp)
			: this()
		{
			zoomboxImage.Source = clsWPFImage.Bitmap2BitmapImage(bmp);
		}

		/// <summary>
		/// The ribbon menu's template exists only once the window is loaded, so the visual-tree
		/// lookups by child index happen here. FitToBounds then sizes the image to the zoom box.
		/// </summary>
		private void mainWindow_Loaded(object sender, RoutedEventArgs e)
		{
			ReplaceRibbonApplicationMenuButtonContent(this.ribbonApplicationMenu);
			zoombox.FitToBounds();
		}

		/// <summary>
		/// Reaches into the menu template by fixed indexes: the first visual child is a Grid,
		/// Children[0] is the toggle button and Children[2] is the popup. The popup's content only
		/// exists once it opens, so a one-shot Opened handler relabels the popup's own toggle
		/// button on the first opening. If the template's layout differs, these casts throw.
		/// </summary>
		void ReplaceRibbonApplicationMenuButtonContent(System.Windows.Controls.Ribbon.RibbonApplicationMenu menu)
		{
			Grid grid = (Grid)VisualTreeHelper.GetChild(menu, 0);
			System.Windows.Controls.Ribbon.RibbonToggleButton toggleButton = (System.Windows.Controls.Ribbon.RibbonToggleButton)grid.Children[0];
			ReplaceRibbonToggleButtonContent(toggleButton, menu.Label);

			System.Windows.Controls.Primitives.Popup popup = (System.Windows.Controls.Primitives.Popup)grid.Children[2];
			// Declared and set to null first so that the anonymous method can refer to itself to
			// unsubscribe after its first run.
			EventHandler popupOpenedHandler = null;

			popupOpenedHandler = delegate
			{
				Decorator decorator = (Decorator)popup.Child;
				Grid popupGrid = (Grid)decorator.Child;
				Canvas canvas = (Canvas)popupGrid.Children[1];
				System.Windows.Controls.Ribbon.RibbonToggleButton popupToggleButton = (System.Windows.Controls.Ribbon.RibbonToggleButton)canvas.Children[0];
				ReplaceRibbonToggleButtonContent(popupToggleButton, menu.Label);
				popup.Opened -= popupOpenedHandler;
			};

			popup.Opened += popupOpenedHandler;
		}

		/// <summary>
		/// Expects the toggle button's first visual child to be a Grid. Its child 1 is a Border,
		/// dimmed to half opacity, and its child 2 is a StackPanel whose content is replaced by one
		/// white TextBlock holding the text.
		/// </summary>
		private void ReplaceRibbonToggleButtonContent(System.Windows.Controls.Ribbon.RibbonToggleButton toggleButton, string text)
		{
			Grid grid = (Grid)VisualTreeHelper.GetChild(toggleButton, 0);
			Border border = (Border)grid.Children[1];
			border.Opacity = 0.5;

			StackPanel panel = (StackPanel)grid.Children[2];
			UIElementCollection panelContent = panel.Children;
			// Removing from 0 through Count clears all existing content, so repeated calls never
			// stack labels.
			panelContent.RemoveRange(0, panelContent.Count);

			TextBlock content = new TextBlock(new Run(text));
			content.Foreground = System.Windows.Media.Brushes.White;
			panelContent.Add(content);
		}


		void ExitButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		void RibbonButton_Executed(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Round-trips the displayed image: the source goes back to a System.Drawing.Bitmap, is
		/// converted by Channel with RGB2Gray, and comes back as a new source. The cast requires
		/// the current source to be a BitmapSource.
		/// </summary>
		void MenuItem1Button_Executed(object sender, RoutedEventArgs e)
		{
			System.Drawing.Bitmap bmp = clsWPFImage.BitmapSource2Bitmap((BitmapSource)zoomboxImage.Source);
			System.Drawing.Bitmap grayBmp = Theta.clsImage.Channel(bmp, Theta.ChannelType.RGB2Gray);
			zoomboxImage.Source = clsWPFImage.Bitmap2BitmapImage(grayBmp);
		}

		void MenuItem2Button_Executed(object sender, RoutedEventArgs e)
		{
		}
	}


	/// <summary>
	/// Interaction logic for wpfPALSelector.xaml
	/// </summary>
	public partial class wpfPALSelector :System.Windows.Window
	{
		/// <summary>
		/// Stays null until LensCombo_SelectionChanged loads a lens. After that it holds the lens
		/// for the latest selection.
		/// </summary>
		private Theta.clsProgressiveLens pal = null;

		public wpfPALSelector()
		{
			InitializeComponent();

			// Each item's text is exactly an enum member name, because the selection handler
			// parses that text back with Enum.Parse.
			string[] palnames = Enum.GetNames(typeof(PALnumber));
			for (int cntr = 0; cntr < palnames.Length; cntr++)
			{
				System.Windows.Controls.ComboBoxItem cbi = new ComboBoxItem();
				System.Windows.Controls.TextBlock tb = new System.Windows.Controls.TextBlock();
				tb.Text = palnames[cntr];
				cbi.Content = tb;
				this.LensCombo.Items.Add(cbi);
			}
			LensCombo.SelectedIndex = 0;
		}

		/// <summary>
		/// Read by the caller after the dialog closes. OK sets DialogResult to true. Cancel closes
		/// without setting it, so ShowDialog returns false.
		/// </summary>
		public Theta.clsProgressiveLens PAL
		{
			get { return this.pal; } 
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
			this.Close();
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void LensCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Every change builds a new clsProgressiveLens, loads it for the chosen member, and
			// shows its Title and Comments.
			ComboBox cb = sender as ComboBox;
			ComboBoxItem cbi = (ComboBoxItem)cb.SelectedItem;
			string lensID = ((TextBlock)cbi.Content).Text;
			this.pal = new clsProgressiveLens();
			this.pal.Load((PALnumber)(Enum.Parse(typeof(PALnumber),lensID)));
			LensTitle.Content = this.pal.Title;
			LensComments.Text = this.pal.Comments;
			return;
		}
	}

	public partial class ctlZaber : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// The port number that every open call uses. It is set from the first port name in the
		/// constructor and again on each combo change.
		/// </summary>
		private int currentPort;

		public ctlZaber()
		{
			InitializeComponent();
			string[] comPorts = System.IO.Ports.SerialPort.GetPortNames();
			for (int cntr=0;cntr<comPorts.Length;cntr++)
			{
				ComboBoxItem cbi = new ComboBoxItem();
				System.Windows.Controls.TextBlock tb = new System.Windows.Controls.TextBlock();
				tb.Text = comPorts[cntr];
				cbi.Content = tb;
				this.COMCombo.Items.Add(cbi);
			}
			if (comPorts.Length > 0)
			{
				COMCombo.SelectedIndex = 0;
				// Port names are taken to start with "COM": "COM4" gives 4. With no ports present,
				// no port is chosen.
				currentPort = Int32.Parse(comPorts[0].Substring(3));
			}
			// Initialize always runs, but the position is read only when at least one port was
			// found.
			this.Initialize();
			if (comPorts.Length > 0)
				this.GetCurrentPosition();
		}

		/// <summary>
		/// Native entry points. The port, unit and command are passed as short, so OpenZaber
		/// narrows its int argument.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("Zaber.dll")]
		public static extern int ZABER_Initialize();

		[System.Runtime.InteropServices.DllImport("Zaber.dll")]
		public static extern short ZABER_Open(short comport);

		[System.Runtime.InteropServices.DllImport("Zaber.dll")]
		public static extern int ZABER_Close();

		[System.Runtime.InteropServices.DllImport("Zaber.dll")]
		public static extern int ZABER_Send(short unit, short command, int data);

		[System.Runtime.InteropServices.DllImport("Zaber.dll")]
		public static extern int ZABER_Receive(ref int outdata);

		public void Initialize()
		{
			ZABER_Initialize();
		}

		public void OpenZaber(int COMPort)
		{
			ZABER_Open((short)COMPort);
		}

		public void CloseZaber()
		{
			ZABER_Close();
		}

		/// <summary>
		/// The command goes to unit 1, with the enum value cast to short as the command code. The
		/// result is true whatever ZABER_Send returns.
		/// </summary>
		public bool SendZaber(ZaberCommands ZaberCommand,int clicks)
		{
			short unit = 1;
			short command = (short)ZaberCommand;
			ZABER_Send(unit, command, clicks);
			return true;
		}

		/// <summary>
		/// Returns whatever the native call wrote into data, or 0 if it wrote nothing.
		/// </summary>
		public int ReceiveZaber()
		{
			int data = 0;
			ZABER_Receive(ref data);
			return data;
		}

		/// <summary>
		/// Initializes, opens the selected port, sends an absolute move to 50000, then requests and
		/// reads the position 100 times. Each read overwrites the label with the bare number.
		/// </summary>
		private void GoButton_Click(object sender, RoutedEventArgs e)
		{
			string[] ports = System.IO.Ports.SerialPort.GetPortNames();

			// This control itself is used, and the port selected in the combo is opened.
			ctlZaber zaber = this;
			zaber.Initialize();
			zaber.OpenZaber(this.currentPort);  // selected com port
			zaber.SendZaber(ZaberCommands.MoveAbsolute, 50000); // absolute

			for (int cntr = 0; cntr < 100; cntr++)
			{
				zaber.SendZaber(ZaberCommands.ReturnPosition, 0);
				int position = zaber.ReceiveZaber();
				postitonLabel.Text = position.ToString();
				postitonLabel.InvalidateVisual();
			}

			zaber.CloseZaber();
		}

		private void MoveToButton_Click(object sender, RoutedEventArgs e)
		{
			// The port is opened before the text is checked. Empty or non-integer input only leads
			// to the close and the position readout. For example, "1200" sends MoveAbsolute 1200
			// and then waits 2 seconds.
			OpenZaber(this.currentPort);
			bool valid = true;
			int targetPosition = 0;
			try
			{
				if (MoveToBox.Text == "")
					valid = false;
				else
					targetPosition = Int32.Parse(MoveToBox.Text);
			}
			catch
			{
				valid = false;
			}
			if (valid)
			{
				SendZaber(ZaberCommands.MoveAbsolute, targetPosition);
				// Wait returns only after its timer ticks, so the close and the position read
				// follow the move.
				Wait(2.0);
			}
			CloseZaber();
			GetCurrentPosition();
		}

		/// <summary>
		/// Moves the stage by the number of clicks in MoveBox, as MoveToButton moves it to a
		/// position.
		/// </summary>
		private void MoveButton_Click(object sender, RoutedEventArgs e)
		{
			int clicks;
			// Text that is not an integer returns before the port is touched. Negative clicks are
			// passed through unchanged as a relative move.
			if (!Int32.TryParse(MoveBox.Text, out clicks)) return;
			OpenZaber(this.currentPort);
			SendZaber(ZaberCommands.MoveRelative, clicks);
			CloseZaber();
			GetCurrentPosition();
		}

		/// <summary>
		/// Moves the stage StepsBox times by ClicksBox clicks, pausing PauseBox seconds after each
		/// move.
		/// </summary>
		private void MoveMultipleButton_Click(object sender, RoutedEventArgs e)
		{
			int steps, clicks;
			double pause;
			// Short-circuit checks: any box that fails to parse, or a negative pause, returns
			// before the port opens. With steps of 0 or less, the loop is skipped but the port is
			// still opened, closed and read.
			if (!Int32.TryParse(StepsBox.Text, out steps) || !Int32.TryParse(ClicksBox.Text, out clicks)
				|| !Double.TryParse(PauseBox.Text, out pause) || pause < 0) return;
			OpenZaber(this.currentPort);
			for (int i = 0; i < steps; i++)
			{
				SendZaber(ZaberCommands.MoveRelative, clicks);
				// Sleep blocks the UI thread for the whole run. For example, 5 steps with a 0.5
				// second pause block for about 2.5 seconds.
				System.Threading.Thread.Sleep(TimeSpan.FromSeconds(pause));
			}
			CloseZaber();
			GetCurrentPosition();
		}

		private void COMCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The item text is taken to be "COM" plus a number: "COM7" becomes Substring(3) = "7",
			// which gives 7.
			ComboBoxItem cbi = this.COMCombo.SelectedItem as ComboBoxItem;
			TextBlock tb = cbi.Content as TextBlock;
			this.currentPort = Int32.Parse(tb.Text.Substring(3)); // strip off "COM"
		}

		/// <summary>
		/// Each call opens the port, requests and receives the position, shows it, and closes the
		/// port, so the port is never held open between actions.
		/// </summary>
		private void GetCurrentPosition()
		{
			OpenZaber(this.currentPort);
			SendZaber(ZaberCommands.ReturnPosition, 0);
			int position = ReceiveZaber();
			postitonLabel.Text = string.Format("Absolute Position: {0}", (position));
			CloseZaber();
		}

		/// <summary>
		/// Starts a one-shot DispatcherTimer that stops itself on its first tick. It pumps messages
		/// until then, so the caller waits.
		/// </summary>
		private void Wait(double seconds)
		{
			System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
			timer.Interval = TimeSpan.FromSeconds(seconds);
			timer.Tick += timer_Tick;
			System.Windows.Threading.DispatcherFrame frame = new System.Windows.Threading.DispatcherFrame();
			// The frame travels in the timer's Tag so that the shared tick handler can end the
			// right nested loop.
			timer.Tag = frame;
			timer.Start();
			// PushFrame runs a nested message loop, so input and rendering continue, and returns
			// only once the frame's Continue becomes false. Wait(2.0) returns about 2 seconds
			// later.
			System.Windows.Threading.Dispatcher.PushFrame(frame);
		}

		/// <summary>
		/// Stop prevents further ticks, and setting Continue to false lets PushFrame in Wait
		/// return.
		/// </summary>
		private void timer_Tick(object sender, EventArgs e)
		{
			System.Windows.Threading.DispatcherTimer timer = sender as System.Windows.Threading.DispatcherTimer;
			timer.Stop();
			((System.Windows.Threading.DispatcherFrame)timer.Tag).Continue = false;
		}
	}

	/// <summary>
	/// Holds one node's display data: a label, fill, in/out flag and multiple-connection flag. The
	/// size defaults to 10 and the background to LightGray.
	/// </summary>
	public class clsNode
	{
		private int nodeSize;
		private string nodeLabel;
		private bool isInNode;
		private bool hasMultipleConnections;
		private System.Windows.Media.Brush background;
		private System.Windows.Media.Brush nodeFill;
		private System.Windows.Point nodeSpot;  // the spot being clicked to make the connection relative to the nodectl's row0col0 position

		public clsNode(string nodeLabel, System.Windows.Media.Brush nodeFill, bool isInNode, bool hasMultipleConnections)
		{
			this.nodeLabel = nodeLabel;
			this.nodeFill = nodeFill;
			this.isInNode = isInNode;
			this.hasMultipleConnections = hasMultipleConnections;
			this.nodeSize = 10;
			this.background = System.Windows.Media.Brushes.LightGray;
		}

		public System.Windows.Point NodeSpot 
		{
			get { return this.nodeSpot; }
			set { this.nodeSpot = value; }
		}

		public System.Windows.Media.Brush NodeFill
		{
			get { return this.nodeFill; }
			set { this.nodeFill = value; }
		}

		public System.Windows.Media.Brush Background
		{
			get { return this.background; }
			set { this.background = value; }
		}

		public bool HasMultipleConnections
		{
			get { return this.hasMultipleConnections; }
			set { this.hasMultipleConnections = value; }
		}

		public bool IsInNode
		{
			get { return this.isInNode; }
			set { this.isInNode = value; }
		}

		public string NodeLabel
		{
			get { return this.nodeLabel; }
			set { this.nodeLabel = value; }
		}

		public int NodeSize
		{
			get { return this.nodeSize; }
			set { this.nodeSize = value; }
		}
	}

	/// <summary>
	/// Links node iinNode of inNodeCtl to node ioutNode of outNodeCtl through a Path that it owns.
	/// The mouse and context-menu handlers are attached to that Path in the constructor.
	/// </summary>
	public class clsNodeConnection
	{
		private System.Windows.Shapes.Path cpath;
		private ctlNode inNodeCtl;
		private int iinNode; // in node of the node ctl containing the connection
		private ctlNode outNodeCtl;
		private int ioutNode; // out node of the node ctl containing the connection
		private bool isMouseDown;
		private bool isEndPoint;   // is being moved
		private System.Windows.Media.Brush highlightBrush = System.Windows.Media.Brushes.IndianRed;
		/// <summary>
		/// Taken from the path's Stroke at construction and restored when the mouse leaves, undoing
		/// the highlight set on enter.
		/// </summary>
		private System.Windows.Media.Brush defaultBrush;
		private long id;

		public clsNodeConnection(System.Windows.Shapes.Path path, ctlNode inNodeCtl, int iinNode, ctlNode outNodeCtl, int ioutNode)
		{
			this.cpath = path;
			cpath.MouseDown += new System.Windows.Input.MouseButtonEventHandler(Cpath_MouseDown);
			cpath.MouseUp += new System.Windows.Input.MouseButtonEventHandler(Cpath_MouseUp);
			cpath.MouseMove += new System.Windows.Input.MouseEventHandler(Cpath_MouseMove);
			cpath.MouseEnter += new System.Windows.Input.MouseEventHandler(Cpath_MouseEnter);
			cpath.MouseLeave += new System.Windows.Input.MouseEventHandler(Cpath_MouseLeave);

			// add context menu
			System.Windows.Controls.ContextMenu contextMenu = new System.Windows.Controls.ContextMenu();
			System.Windows.Controls.MenuItem deleteMenuItem = new System.Windows.Controls.MenuItem();
			deleteMenuItem.Header = "Delete";
			deleteMenuItem.Click += new System.Windows.RoutedEventHandler(DeleteMenuItem_Click);
			contextMenu.Items.Add(deleteMenuItem);
			cpath.ContextMenu = contextMenu;

			// assign a tag and and id
			System.DateTime now = System.DateTime.Now;
			// The ID comes from DateTime.Now.Ticks and is also stored in the path's Tag, so the
			// editor can match a path to its connection. Two connections created on the same tick
			// value would share it.
			this.id = now.Ticks;
			cpath.Tag = id;
			this.inNodeCtl = inNodeCtl;
			this.iinNode = iinNode;
			this.outNodeCtl = outNodeCtl;
			this.ioutNode = ioutNode;
			this.defaultBrush = cpath.Stroke;
		}

		public long ID
		{
			get { return this.id; }
		}

		public System.Windows.Shapes.Path cPath
		{
			get { return this.cpath; }
			set { this.cpath = value; }
		}

		public ctlNode InNodeCtl
		{
			get { return this.inNodeCtl; }
			set { this.inNodeCtl = value; }
		}

		public ctlNode OutNodeCtl
		{
			get { return this.outNodeCtl; }
			set { this.outNodeCtl = value; }
		}

		public int iInNode
		{
			get { return this.iinNode; }
			set { this.iinNode = value; }
		}

		public int iOutNode
		{
			get { return this.ioutNode; }
			set { this.ioutNode = value; }
		}

		private void Cpath_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			this.cpath.Stroke = this.defaultBrush;
		}

		private void Cpath_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			this.cpath.Stroke = this.highlightBrush;
		}

		/// <summary>
		/// Asks the enclosing editor to remove the connection by ID.
		/// </summary>
		private void DeleteMenuItem_Click(object sender, RoutedEventArgs e)
		{
			ctlNodeEditor editor = GetEditor();
			editor.DeleteConnection(this.id);
		}

		private void Cpath_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{

		}

		private void Cpath_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{

		}

		private void Cpath_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{

		}

		/// <summary>
		/// Walks Parent from Path to Canvas to ScrollViewer to Grid to ctlNodeEditor. If a level
		/// has another type, "as" gives null and the next Parent access throws. If the Grid's
		/// parent is not a ctlNodeEditor, the result is null.
		/// </summary>
		private ctlNodeEditor GetEditor()
		{
			System.Windows.Controls.Canvas canvas = cpath.Parent as System.Windows.Controls.Canvas;
			System.Windows.Controls.ScrollViewer sv = canvas.Parent as System.Windows.Controls.ScrollViewer;
			System.Windows.Controls.Grid g = sv.Parent as System.Windows.Controls.Grid;
			ctlNodeEditor editor = g.Parent as ctlNodeEditor;
			return editor;
		}

		/// <summary>
		/// Returns two element strings, in then out, that the caller must place in a document. For
		/// example, iinNode 2 with an in-control ID of 42 gives &lt;InNodeCtlID
		/// NodeNumber="2"&gt;42&lt;/InNodeCtlID&gt;.
		/// </summary>
		public List<string> GetXML()
		{
			List<string> xmlStrings = new List<string>();
			xmlStrings.Add(string.Format("<InNodeCtlID NodeNumber=\"{0}\">{1}</InNodeCtlID>",
				this.iinNode, this.inNodeCtl.ID));
			xmlStrings.Add(string.Format("<OutNodeCtlID NodeNumber=\"{0}\">{1}</OutNodeCtlID>",
				this.ioutNode, this.outNodeCtl.ID));
			return xmlStrings;
		}
	}
}
