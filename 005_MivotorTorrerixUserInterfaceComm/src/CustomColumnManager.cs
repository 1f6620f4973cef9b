/*
 * Wraps a Syncfusion grouping grid to select whole columns, refresh it, classify columns as report
 * or custom-field columns by header prefix, and enable or disable tool strip items for the column
 * under the current cell. The constructor stores the grid and a summary-creation delegate, and
 * both are required. The delegate is used only when SummaryRowsColumns is first read. The instance
 * UpdateCustomColumnControls overloads resolve the column index and forward to the static
 * overload, which does the classification.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Common;
using Mivotor.Common.Controls;
using Mivotor.Common.ReportFormula;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
    /// <summary>
    /// Helper for CustomColumn Selection management.
    /// </summary>
    public class CustomColumnManager
    {
        #region Members
        private GridGroupingControl m_GroupingGrid;
        /// <summary>
        /// Handed to SummaryRowsAndColumns when it is lazily created; this class never calls it
        /// directly.
        /// </summary>
        private CreateSummaryDelegate m_CreateSummaryMethod;
        private SummaryRowsAndColumns m_SummaryRowsColumns;
        #endregion

        #region Constructors

        public CustomColumnManager(GridGroupingControl groupingGrid, CreateSummaryDelegate createSummaryMethod)
        {
            if (null == groupingGrid)
            {
                throw new ArgumentNullException("groupingGrid");
            }
            if (null == createSummaryMethod)
            {
                throw new ArgumentNullException("createSummaryMethod");
            }
            m_GroupingGrid = groupingGrid;
            m_CreateSummaryMethod = createSummaryMethod;
        }
        #endregion

        #region Properties

        private GridGroupingControl GroupingGrid
        {
            get
            {
                return m_GroupingGrid;
            }
        }

        public SummaryRowsAndColumns SummaryRowsColumns
        {
            get
            {
                // Created on first read and reused afterwards, so every caller shares one
                // SummaryRowsAndColumns bound to this grid.
                if (null == m_SummaryRowsColumns)
                {
                    m_SummaryRowsColumns = new SummaryRowsAndColumns(GroupingGrid, m_CreateSummaryMethod);
                }
                return m_SummaryRowsColumns;
            }
        }

        #endregion

        #region IsReportColumn
        /// <summary>
        /// Determines whether the column is a report column.
        /// </summary>
        /// <param name="column">The column to check.</param>
        /// <returns>true if it is a report column; otherwise false.</returns>
        public static bool IsReportColumn(GridColumnDescriptor column)
        {
            // The report prefix is compared ignoring case, unlike the custom-field check below,
            // which uses the default StartsWith (culture-sensitive and case-sensitive).
            return (null != column &&
                column.HeaderText.StartsWith(
                    ColumnVisibilityManagement.ReportColumnPrefix,
                    StringComparison.OrdinalIgnoreCase));
        }
        #endregion

        /// <summary>
        /// Determines whether the column is a custom field column.
        /// </summary>
        /// <param name="column">The column to check.</param>
        /// <returns>true if it is a custom field column; otherwise false.</returns>
        public static bool IsCustomFieldColumn(GridColumnDescriptor column)
        {
            return null != column && column.HeaderText.StartsWith(ColumnVisibilityManagement.CustomColumnPrefix);
        }

        /// <summary>
        /// Refresh all summaries
        /// </summary>
        public void RefreshGridSummaries()
        {
            GroupingGrid.Refresh();
        }

        public void SelectColumn(int colIndex)
        {
            // Clearing first leaves the given column as the only selection instead of adding it to
            // an existing range.
            GroupingGrid.TableControl.Selections.Clear();
            GroupingGrid.TableControl.Selections.SelectRange(GridRangeInfo.Col(colIndex), true);
        }

        public void SelectCurrentColumn()
        {
            SelectColumn(GroupingGrid.TableControl.CurrentCell.ColIndex);
        }

        public void UnselectAllColumn()
        {
            GroupingGrid.TableControl.Selections.Clear();
        }

        public void UpdateCustomColumnControls(IEnumerable<ToolStripItem> items, bool readOnly)
        {
            // Uses the column of the grid's current cell, so the result follows wherever the
            // current cell is.
            UpdateCustomColumnControls(items, GroupingGrid.TableControl.CurrentCell.ColIndex, readOnly);
        }

        public void UpdateCustomColumnControls(IEnumerable<ToolStripItem> items, int colIndex, bool readOnly)
        {
            if (null == items)
            {
                throw new ArgumentNullException("items");
            }
            UpdateCustomColumnControls(GroupingGrid, items, colIndex, readOnly);
        }

        public static void UpdateCustomColumnControls(GridGroupingControl grid, IEnumerable<ToolStripItem> items, int colIndex, bool readOnly)
        {
            if (null == grid)
            {
                throw new ArgumentNullException("grid");
            }
            if (null == items)
            {
                throw new ArgumentNullException("items");
            }
            bool enableControls = false;
            // Only enable the tool strip items for report columns when
            // the sequence is not read only.
            int fieldIndex = grid.TableDescriptor.ColIndexToField(colIndex);
            // ColIndexToField turns a grid column index into an index into VisibleColumns. Any
            // field index outside that list, such as a negative one, leaves enableControls false,
            // so every item ends up disabled.
            if (fieldIndex >= 0 && fieldIndex < grid.TableDescriptor.VisibleColumns.Count)
            {
                string columnName = grid.TableDescriptor.VisibleColumns[fieldIndex].Name;
                // The visible column is resolved by name to its full descriptor, which carries the
                // HeaderText that the prefix checks need.
                GridColumnDescriptor descriptor = grid.TableDescriptor.Columns[columnName];
                if (null != descriptor)
                {
                    if (IsReportColumn(descriptor) || IsCustomFieldColumn(descriptor))
                    {
                        // Example: a report column with readOnly true still ends with
                        // enableControls false.
                        if (!readOnly)
                        {
                            enableControls = true;
                        }
                    }
                }
            }
            // Every item gets the same state, so the whole collection is toggled as one group.
            foreach (var item in items)
            {
                item.Enabled = enableControls;
            }
        }
    }
}
