/*
 * User control with four titled panels: callers fill each panel through the read-only Grid0–Grid3
 * properties, and can set titles when constructing.
 */
using System.Windows;
using System.Windows.Controls;

namespace ThetaWPF 
{
	public partial class ctlQuadDisplay : UserControl
	{

		public ctlQuadDisplay()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Runs InitializeComponent first via this(); Titles needs at least four entries, or
		/// indexing throws, and any extra entries are ignored.
		/// </summary>
		public ctlQuadDisplay(string[] Titles)
			:this()
		{
			textBlock0.Text = Titles[0];
			textBlock1.Text = Titles[1];
			textBlock2.Text = Titles[2];
			textBlock3.Text = Titles[3];
		}

		public Grid Grid0
		{
			get { return grid0; }
		}
		public Grid Grid1
		{
			get { return grid1; }
		}
		public Grid Grid2
		{
			get { return grid2; }
		}
		public Grid Grid3
		{
			get { return grid3; }
		}

	}
}
