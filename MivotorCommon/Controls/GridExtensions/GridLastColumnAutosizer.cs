/*
 * Widens the last visible column of a grouping grid to fill the client width left by the other
 * visible columns, recomputing once on construction and again on each size change of the grid.
 */
using System;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Common.GridExtensions.Syncfusion
{
    /// <summary>Keeps the last visible column of a grouping grid as wide as the space the other columns leave.</summary>
    public class GridLastColumnAutosizer
    {
        private readonly GridGroupingControl m_Grid;

        public GridLastColumnAutosizer(GridGroupingControl grid)
        {
            m_Grid = grid;
            grid.SizeChanged += (sender, e) => Resize();
            Resize();
        }

        public void Resize()
        {
            var descriptor = m_Grid.TableDescriptor;
            int count = descriptor.VisibleColumns.Count;
            if (count == 0) return;
            int used = 0;
            for (int i = 0; i < count - 1; i++)
            {
                // Columns are found by name; a visible column without a descriptor adds nothing to
                // the used width.
                GridColumnDescriptor column = descriptor.Columns[descriptor.VisibleColumns[i].Name];
                if (column != null) used += column.Width;
            }
            GridColumnDescriptor last = descriptor.Columns[descriptor.VisibleColumns[count - 1].Name];
            if (last != null)
                last.Width = Math.Max(last.Width, m_Grid.ClientSize.Width - used - 2);
        }
    }
}
