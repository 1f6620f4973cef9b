/*
 * Keeps the summary rows of a grouping grid in step with a list of report columns and their
 * Summaries flags. UpdateSummaryColumns(IList) is the entry point and works in one of two ways. It
 * either removes every row, or rebuilds one row per statistic that any column asks for, attaches
 * to each row a cell for every column requesting that statistic, and then drops rows left without
 * cells. Each cell is keyed by the row name followed by the column Id, a key RemoveSummaryColumn
 * relies on as well. Every cell is a user-defined summary, so the QueryCustomSummary handler
 * hooked up in the constructor makes the grid compute it with the delegate passed in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using CP = Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Properties.Resources;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
  public class SummaryRowsAndColumns
  {
    private GridGroupingControl m_Grid;

    /// <summary>
    /// The method used to compute the statistical summaries.
    /// </summary>
    private CreateSummaryDelegate m_CreateSummaryMethod;

    /// <summary>
    /// Defines the property to access to the grid's TableDescriptor
    /// </summary>
    private GridTableDescriptor GridTableDescriptor
    {
      get { return m_Grid.TableDescriptor; }
    }

    /// <summary>
    /// Both arguments are required. Because the handler is subscribed here, summary descriptors
    /// added at any later time still receive m_CreateSummaryMethod.
    /// </summary>
    public SummaryRowsAndColumns(GridGroupingControl grid, CreateSummaryDelegate createSummaryMethod)
    {
      if (grid == null)
        throw new ArgumentNullException("grid");
      if (createSummaryMethod == null)
        throw new ArgumentNullException("createSummaryMethod");

      m_Grid = grid;
      m_Grid.QueryCustomSummary += new GridQueryCustomSummaryEventHandler(OnQueryCustomSummary);
      m_Grid.TableOptions.RowHeaderWidth = 28;
      m_CreateSummaryMethod = createSummaryMethod;
    }

    #region Summary Rows

    /// <summary>
    /// Adds as many SummaryRows as there are different summaries in 
    /// the given column descriptors. Equal summaries are added only once.
    /// Before the summary rows were added, all existing summary rows are removed.
    /// That means that this method should only be called once, e.g. when loading a
    /// view.
    /// </summary>
    /// <param name="summarizableColumns">The columns whose summaries are to be shown.</param>
    private void AddSummaryRows(IList<ReportColumn> summarizableColumns)
    {
      if (summarizableColumns != null && summarizableColumns.Count > 0)
      {
        // OR-ing the flags of all columns yields every statistic that at least one column wants.
        // For example, one column with Sum and another with Sum | Average give Sum | Average, so
        // the Sum and Average rows are added below.
        Summaries combinedSummariesForAllColumns = Summaries.None;
        foreach (var summarizableColumn in summarizableColumns)
          combinedSummariesForAllColumns |= summarizableColumn.Summary;

        // Clearing drops the existing rows together with their cells. Each call therefore rebuilds
        // the rows from scratch, and the cells must be attached again afterwards.
        GridTableDescriptor.SummaryRows.Clear();

        if (ContainsSummary(combinedSummariesForAllColumns, Summaries.Count))
        {
          AddSummaryRowDescriptor("n", CP.NumberOfInjections, Summaries.Count, "{Count}");
        }

        if (ContainsSummary(combinedSummariesForAllColumns, Summaries.Sum))
        {
          AddSummaryRowDescriptor(String.Format(CultureInfo.CurrentCulture, "Σ"), CP.Sum, Summaries.Sum, "{Sum}");
        }

        if (ContainsSummary(combinedSummariesForAllColumns, Summaries.Average))
        {
          AddSummaryRowDescriptor(String.Format(CultureInfo.CurrentCulture, "x̄"), CP.Average, Summaries.Average, "{Average}");
        }

        if (ContainsSummary(combinedSummariesForAllColumns, Summaries.SD))
        {
          AddSummaryRowDescriptor(String.Format(CultureInfo.CurrentCulture, "σ"), CP.StandardDeviation, Summaries.SD, "{StandardDeviation}");
        }

        if (ContainsSummary(combinedSummariesForAllColumns, Summaries.Rsd))
        {
          AddSummaryRowDescriptor(String.Format(CultureInfo.CurrentCulture, "σrel"), CP.RelativeStandardDeviation, Summaries.Rsd, "{RelativeStandardDeviation}");
        }
      }
    }

    /// <summary>
    /// colDescriptorName becomes the row name, which prefixes every cell key, and also the header
    /// tooltip. The Summaries flag is kept in the Tag so that UpdateSummaryColumns can tell which
    /// statistic a row stands for. The placeholder in format names a summary property, matching
    /// StatisticsSummary members such as Sum or StandardDeviation.
    /// </summary>
    private void AddSummaryRowDescriptor(string rowTitle, string colDescriptorName, Summaries summary, string format)
    {
      GridSummaryRowDescriptor summaryRow = new GridSummaryRowDescriptor();
      summaryRow.Name = colDescriptorName;
      summaryRow.Title = String.Empty;
      summaryRow.Appearance.RowHeaderCell.Text = rowTitle;
      summaryRow.Appearance.AnyRecordFieldCell.Tag = summary;
      summaryRow.Appearance.AnyRecordFieldCell.Format = format;
      summaryRow.Appearance.SummaryRowHeaderCell.CellTipText = colDescriptorName;
      GridTableDescriptor.SummaryRows.Add(summaryRow);
    }

    #endregion Summary Rows

    #region Summary Columns

    /// <summary>
    /// The descriptor name is name + mappingName, so a row "Sum" and a column "Area" give
    /// "SumArea", the key later used with Contains and the indexer. The column Id serves as both
    /// data member and display column, which places the cell under that grid column.
    /// </summary>
    private static GridSummaryColumnDescriptor CreateGridSummaryColumnDescriptor(string name, string format, string mappingName, SummaryType summaryType)
    {
      GridSummaryColumnDescriptor colDescriptor = new GridSummaryColumnDescriptor();
      colDescriptor.Name = name + mappingName;
      colDescriptor.DataMember = mappingName;
      colDescriptor.DisplayColumn = mappingName;
      colDescriptor.Format = format;
      colDescriptor.Appearance.AnySummaryCell.HorizontalAlignment = GridHorizontalAlignment.Left;
      colDescriptor.Appearance.AnySummaryCell.CellType = GridCellTypeName.TextBox;
      colDescriptor.Appearance.AnySummaryCell.Enabled = true;
      colDescriptor.Appearance.AnySummaryCell.VerticalAlignment = GridVerticalAlignment.Middle;
      colDescriptor.SummaryType = summaryType;
      return colDescriptor;
    }

    /// <summary>
    /// When the "Summary" attributes of a data column descriptor (currently only ReportColumn)
    /// have been changed, we update all SummaryColumns accordingly. SummaryRows may have to be
    /// removed or added.
    /// </summary>
    /// <param name="column">The new data column descriptor</param>
    private void UpdateSummaryColumns(ReportColumn column)
    {
      foreach (GridSummaryRowDescriptor row in GridTableDescriptor.SummaryRows)
      {
        string summaryRowName = row.Name;
        // The cast expects the row to have been made by AddSummaryRowDescriptor, which stores a
        // Summaries value in the Tag.
        Summaries rowSummaryType = (Summaries)row.Appearance.AnyRecordFieldCell.Tag;

        // if a SummaryColumn does not exist, we add one
        if (!row.SummaryColumns.Contains(summaryRowName + column.Id) && ContainsSummary(column.Summary, rowSummaryType))
        {
          row.SummaryColumns.Add(CreateGridSummaryColumnDescriptor(
                                  summaryRowName,
                                  row.Appearance.AnyRecordFieldCell.Format,
                                  column.Id,
                                  Syncfusion.Grouping.SummaryType.UserDefinedSummary)
          );
        }

        // if a SummaryColumn exists but should no longer be in the row descriptor, we remove it again
        else if (row.SummaryColumns.Contains(summaryRowName + column.Id) && !ContainsSummary(column.Summary, rowSummaryType))
        {
          GridSummaryColumnDescriptor sumDescriptor = row.SummaryColumns[summaryRowName + column.Id];
          row.SummaryColumns.Remove(sumDescriptor);
        }
      }
    }

    /// <summary>
    /// Returns true only when every bit of checkagainst is set in combined. With combined Sum | SD,
    /// checking SD gives true and checking Average gives false.
    /// </summary>
    private static bool ContainsSummary(Summaries combined, Summaries checkagainst)
    {
      return (combined & checkagainst) == checkagainst;
    }

    /// <summary>
    /// Remove Summary Rows that are not used anymore, because no Summary Columns have them listed.
    /// </summary>
    private void RemoveNotUsedSummaryRows()
    {
      if (GridTableDescriptor == null)
        return;

      // ToList takes a snapshot, so rows can be removed from SummaryRows while the loop walks over
      // the unused ones.
      IEnumerable<GridSummaryRowDescriptor> unusedSummaryRows = GridTableDescriptor.SummaryRows.OfType<GridSummaryRowDescriptor>().Where(item => item.SummaryColumns.Count == 0).ToList();

      if (unusedSummaryRows.Count() > 0)
      {
        foreach (GridSummaryRowDescriptor summaryRow in unusedSummaryRows)
        {
          if (GridTableDescriptor.SummaryRows.Contains(summaryRow))
            GridTableDescriptor.SummaryRows.Remove(summaryRow);
        }
      }
    }

    /// <summary>
    /// Event handler to query overrided/custom summary for specific columns.
    /// Specify GridQueryCustomSummaryEventArgs.SummaryDescriptor.SummaryType = SummaryType.UserDefinedSummary;
    /// </summary>
    private void OnQueryCustomSummary(object sender, GridQueryCustomSummaryEventArgs e)
    {
      // Only user-defined descriptors get the delegate, and that is the only type
      // CreateGridSummaryColumnDescriptor is called with here. Built-in summary types are left to
      // the grid.
      if (e.SummaryDescriptor.SummaryType == SummaryType.UserDefinedSummary)
        e.SummaryDescriptor.CreateSummaryMethod = m_CreateSummaryMethod;
    }

    #endregion Summary Columns

    /// <summary>
    /// Disposes each row descriptor and then empties the collection. No summary rows are shown
    /// until UpdateSummaryColumns adds them again.
    /// </summary>
    public void RemoveAllSummaryRows()
    {
      if (GridTableDescriptor != null)
      {
        foreach (GridSummaryRowDescriptor summaryRow in GridTableDescriptor.SummaryRows)
          summaryRow.Dispose();

        GridTableDescriptor.SummaryRows.Clear();
      }
    }

    public void UpdateSummaryColumns(IList<ReportColumn> summaryColumns)
    {
      if (summaryColumns == null)
        throw new ArgumentNullException("summaryColumns");

      // A report column counts as visible when its Id equals the Name of a visible grid column.
      IEnumerable<GridVisibleColumnDescriptor> visibleSummarizableColumns = GridTableDescriptor.VisibleColumns.OfType<GridVisibleColumnDescriptor>()
                                                                   .Where(column => summaryColumns.Any(item => (item.Id == column.Name)));

      // When nothing is requested, or none of the requested columns is visible, all rows are
      // removed instead of being built. Once any requested column is visible, cells are created
      // for every listed column, visible or not.
      if (summaryColumns.Count == 0 || (visibleSummarizableColumns != null && visibleSummarizableColumns.Count() == 0))
      {
        RemoveAllSummaryRows();
        return;
      }
      else
      {
        // The order of steps matters here. Rows must exist before cells are attached, and empty
        // rows can only be judged after every column has been processed.
        AddSummaryRows(summaryColumns);

        foreach (ReportColumn column in summaryColumns)
        {
          if (column != null)
            UpdateSummaryColumns(column);
        }

        RemoveNotUsedSummaryRows();
      }
    }

    /// <summary>
    /// Removes the cell keyed by row name + columnName from each row. Rows left without cells
    /// remain until the next UpdateSummaryColumns call drops them.
    /// </summary>
    public void RemoveSummaryColumn(string columnName)
    {
      if (GridTableDescriptor != null)
      {
        foreach (GridSummaryRowDescriptor row in GridTableDescriptor.SummaryRows)
        {
          string summaryRowName = row.Name + columnName;
          if (row.SummaryColumns.Contains(summaryRowName))
          {
            GridSummaryColumnDescriptor descriptor = row.SummaryColumns[summaryRowName];
            row.SummaryColumns.Remove(descriptor);
          }
        }
      }
    }

    /// <summary>
    /// Empties every row of its cells but keeps the rows themselves.
    /// </summary>
    public void RemoveAllSummaryColumns()
    {
      if (GridTableDescriptor != null)
      {
        foreach (GridSummaryRowDescriptor row in GridTableDescriptor.SummaryRows)
        {
          row.SummaryColumns.Clear();
        }
      }
    }
  }
}
