/*
 * Builds a one-column grid of Arial text blocks, with one auto-sized row per line of a formatted
 * text list. Each block takes its font size and boldness from the list's per-line values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ThetaWPF
{
    public partial class ctlFormattedTextViewer : UserControl
    {
        public ctlFormattedTextViewer()
        {
            InitializeComponent();
        }

        public ctlFormattedTextViewer(clsFormattedTextList textList)
        {
            InitializeComponent();
            // FontSize, IsBold and Line are all read at the same index i, so each must hold at
            // least Count entries.
            int lineCount = textList.Count;

            grid.ColumnDefinitions.Add(new ColumnDefinition());

            for (int i = 0; i < lineCount; i++)
            {
                RowDefinition gridRow = new RowDefinition();
                // Auto height lets each row fit its block's font size.
                gridRow.Height = new GridLength(1, GridUnitType.Auto);
                grid.RowDefinitions.Add(gridRow);

                TextBlock block = new TextBlock();
                block.FontFamily = new System.Windows.Media.FontFamily("Arial");
                block.FontSize = textList.FontSize[i];
                if (textList.IsBold[i]) block.FontWeight = FontWeights.Bold;
                block.Text = textList.Line[i];
                Grid.SetRow(block, i);
                grid.Children.Add(block);
            }
        }
    }
}
