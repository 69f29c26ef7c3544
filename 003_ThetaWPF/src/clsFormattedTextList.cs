/*
 * Keeps three parallel lists, one entry per text line: the line's text, its font size and its bold
 * flag. Add and AddNullLine append to all three lists together, which keeps their lengths equal.
 */
using System.Collections.Generic;

using System.Windows.Controls;
using System.Windows;

namespace ThetaWPF
{
	public class clsFormattedTextList
	{
		List<string> line;
		List<double> fontSize;
		List<bool> isBold;

		public clsFormattedTextList()
		{
			line = new List<string>();
			fontSize = new List<double>();
			isBold = new List<bool>();
		}
		public List<string> Line
		{
			set { line = value; }
			get { return line; }
		}
		public List<double> FontSize
		{
			set { fontSize = value; }
			get { return fontSize; }
		}
		public List<bool> IsBold
		{
			set { isBold = value; }
			get { return isBold; }
		}

		/// <summary>
		/// Returns the bold list's length, which matches the other two only while all three lists
		/// are changed together.
		/// </summary>
		public int Count
		{
			get { return isBold.Count; }
		}
		public void Add(string line, double fontsize, bool isBold)
		{
			this.line.Add(line);
			this.fontSize.Add(fontsize);
			this.isBold.Add(isBold);
		}
		public void AddNullLine()
		{
			line.Add("");
			fontSize.Add(12);
			isBold.Add(false);
		}
	}
}
