/*
 * Declares two static cell model types and a tool-strip text box that searches a grouping grid.
 * The finder treats the displayed rows and visible columns as one linear run of cells. It starts
 * one step from the current cell, wraps around at either end, and moves the current cell to the
 * first record cell whose formatted text contains the typed text.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Common.GridExtensions.Syncfusion
{
    /// <summary>Row header cells: static cells showing the text the grid gives them.</summary>
    public class GridRowHeaderCellModel : GridStaticCellModel
    {
        public GridRowHeaderCellModel(GridModel grid) : base(grid) { }
    }

    /// <summary>Filter bar cells that offer the column's distinct values.</summary>
    public class GridMultiSelectFilterCellModel : GridStaticCellModel
    {
        public GridMultiSelectFilterCellModel(GridModel grid) : base(grid) { }
    }

    /// <summary>A text box in a tool strip; FindNext and FindPrevious move the grid's current cell to the next cell holding the text.</summary>
    public class ToolStripGridTextFinder : ToolStripControlHost
    {
        public ToolStripGridTextFinder() : base(new TextBox()) { }

        public GridTableControl Grid { get; set; }

        public TextBox TextBox { get { return (TextBox)Control; } }

        public bool FindNext() { return Find(1); }
        public bool FindPrevious() { return Find(-1); }

        private bool Find(int direction)
        {
            string text = TextBox.Text;
            if (Grid == null || string.IsNullOrEmpty(text))
                return false;
            var table = Grid.Table;
            int rows = table.DisplayElements.Count;
            // Model column indices start after the indent columns, so visible column 0 is model
            // column firstColumn.
            int firstColumn = table.TableDescriptor.GetColumnIndentCount();
            int columns = table.TableDescriptor.VisibleColumns.Count;
            if (rows == 0 || columns == 0)
                return false;
            int cells = rows * columns;
            // Maps the current cell to a linear index; model row 1 is display element 0, hence
            // RowIndex - 1. With no current cell, the search starts just before the first cell
            // going forward, or just after the last going back.
            int current = Grid.CurrentCell.HasCurrentCell
                ? (Grid.CurrentCell.RowIndex - 1) * columns + Math.Max(0, Grid.CurrentCell.ColIndex - firstColumn)
                : (direction > 0 ? -1 : cells);
            for (int step = 1; step <= cells; step++)
            {
                // The double modulo keeps the index in 0..cells-1 when it goes negative: with 12
                // cells, current 0 and direction -1 give (-1 % 12 + 12) % 12 = 11, the last cell.
                int cell = ((current + direction * step) % cells + cells) % cells;
                int row = cell / columns + 1, col = firstColumn + cell % columns;
                // Display elements that are not records are stepped over, though they still count
                // as cells for the wrap.
                if (table.DisplayElements[row - 1].Kind != global::Syncfusion.Grouping.DisplayElementKind.Record)
                    continue;
                string cellText = table.TableModel[row, col].FormattedText;
                // Case-insensitive substring match under the current culture.
                if (cellText != null && CultureInfo.CurrentCulture.CompareInfo.IndexOf(cellText, text, CompareOptions.IgnoreCase) >= 0)
                {
                    Grid.CurrentCell.MoveTo(row, col);
                    return true;
                }
            }
            return false;
        }
    }
}
