#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.CommonControls;
using Mivotor.Torrerix.CommonControls.Printing;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Properties;
using Mivotor.Common.Controls;
using Syncfusion.Collections.BinaryTree;
using Syncfusion.Grouping;
using Syncfusion.Styles;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

#endregion

namespace Mivotor.Torrerix.UserInterface.VisualComponents.Printing.GroupingGridConverter
{
    /// <summary>
    /// Writes a grouping grid into an ISheet starting at a given row and column. Each exporter
    /// returns the number of sheet rows it used, and every cell write beyond the sheet's last row
    /// is refused.
    /// </summary>
    internal class GroupingGridConverter
    {
        /// <summary>
        ///     The grouping control that is being converted.
        /// </summary>
        private GridGroupingControl m_GridGroupingControl;

        /// <summary>
        /// This is the Name value of the last exported record. It is compared with the next record
        /// to blank repeated values, and it persists between ConvertToSheet calls.
        /// </summary>
        private string m_ComponentName;

        /// <summary>
        ///     Maps the tables of the specified <see cref="m_GridGroupingControl" /> table.
        ///     The key is the name of the grouping grid table.
        /// </summary>
        private readonly GridTableDictionary m_TableDictionary = new GridTableDictionary();

        /// <summary>
        ///     Converts as much as possible from the specified <see cref="GridGroupingControl" /> to a
        ///     Chromeleon sheet.
        /// </summary>
        /// <param name="grouping">
        ///     The <see cref="GridGroupingControl" /> that should be converted.
        /// </param>
        /// <param name="sheet">
        ///     The <see cref="ISheet" /> the converted <see cref="GridGroupingControl" /> will be
        ///     written to.
        /// </param>
        /// <param name="row"> The row the top-left corner of the grouping grid will be inserted at.</param>
        /// <param name="col">
        ///     The column the top-left corner of the grouping grid will be inserted at.
        /// </param>
        /// <param name="options">
        ///     The options used to determine what gets exported and how it is
        ///     exported.
        /// </param>
        /// <returns>The number of rows that have been created.</returns>
        public int ConvertToSheet(
            GridGroupingControl grouping, ISheet sheet, int row, int col, ConverterOptions options)
        {
            if (grouping == null)
            {
                throw new ArgumentNullException("grouping");
            }

            if (sheet == null)
            {
                throw new ArgumentNullException("sheet");
            }
            m_GridGroupingControl = grouping;
            AddGridTablesToDictionary(grouping.Table);

            int groupsCount;
            IList<CaptionCell> captionCellList = new List<CaptionCell>();
            // In visible mode only what the grid currently displays is exported, and collapsed
            // groups stay collapsed.
            if ((options & ConverterOptions.Visible) != 0)
            {
                // export only what is displayed
                groupsCount = ExportElements(
                    grouping.Table.NestedDisplayElements, sheet, row, col, options, 0, captionCellList);
            }
            else
            {
                // Layout and painting are held while groups are expanded for export and collapsed
                // again. They must be resumed in this reverse order after the groups are restored.
                grouping.SuspendLayout();
                grouping.BeginUpdate();
                // Only groups that were collapsed are recorded, so restoring them afterwards
                // leaves the groups the user had open untouched.
                IEnumerable<Group> expandedGroups = ExpandGroups(grouping.Table.Elements);
                groupsCount = ExportElements(
                    grouping.Table.Elements, sheet, row, col, options, 0, captionCellList);
                CollapseGroups(expandedGroups);
                grouping.EndUpdate(true);
                grouping.ResumeLayout();
            }

            // This unhides groupsCount + 5 rows starting at the insert row.
            sheet.UnhideRows(row, groupsCount + 5);
            // Captions are collected during the whole recursion and written only after all other
            // cells and styles.
            foreach (CaptionCell captionCell in captionCellList)
            {
                // A caption row past the end of the sheet is skipped. CheckMaxRows then writes the
                // end-of-sheet message instead.
                if (CheckMaxRows(sheet, captionCell.Row))
                {
                    sheet.CellRenderer.SetValue(
                        captionCell.Row, captionCell.Column, captionCell.Caption);
                }
            }

            return groupsCount;
        }

        /// <summary>
        ///     Converts the specified elements. This is done by converting all the elements
        ///     one-by-one.
        /// </summary>
        /// <param name="arrElements"> The elements of the <see cref="GridGroupingControl" /> to convert.</param>
        /// <param name="sheet"> The sheet to write the converted grid to.</param>
        /// <param name="row">
        ///     The row the top-left corner of the grouping grid will be inserted at.
        /// </param>
        /// <param name="col">
        ///     The column the top-left corner of the grouping grid will be inserted at.
        /// </param>
        /// <param name="options">
        ///     The options used to determine what gets exported and how it is exported.
        /// </param>
        /// <param name="iGroupLevel">
        ///     The group level that we are currently working on. Does not include the records
        ///     row.
        /// </param>
        /// <param name="captionCellList">The cell for the caption.</param>
        /// <returns>The number of rows that have been created.</returns>
        private int ExportElements(
            IList arrElements, ISheet sheet, int row, int col, ConverterOptions options, int iGroupLevel, 
            IList<CaptionCell> captionCellList)
        {
            if (arrElements == null)
            {
                throw new ArgumentNullException("arrElements");
            }

            if (sheet == null)
            {
                throw new ArgumentNullException("sheet");
            }

            if (row < 0)
            {
                throw new ArgumentOutOfRangeException("row");
            }

            if (col < 0)
            {
                throw new ArgumentOutOfRangeException("col");
            }

            // safety check
            if (arrElements.Count == 0)
            {
                return 0;
            }

            Element firstElement = (Element)arrElements[0];

            // All elements in the list are assumed to belong to one table. The descriptor and
            // column count come from the first element.
            GridTableDescriptor tableDescriptor = (GridTableDescriptor)firstElement.ParentTable.TableDescriptor;

            // GridTableDescriptor.VisibleColumns gives us the columns we really want to show
            GridTableModel tableModel = 
                    m_TableDictionary.GetGridTable(tableDescriptor.Name).TableModel;
            int colCount = tableDescriptor.VisibleColumns.Count;
            int recordRowIndexInGroup = 0;

            int rowsWritten = 0;
            // Row counts are relative to the row argument. startRow is 0, so the result equals
            // rowsWritten.
            int startRow = rowsWritten;
            int skipRows = 0;

            foreach (Element element in arrElements)
            {
                // The previous exporter reported rows it already wrote through skipRows. That many
                // following elements are dropped so they are not exported twice.
                if (skipRows > 0)
                {
                    skipRows--;
                    continue;
                }
                if ((options & ConverterOptions.Visible) == ConverterOptions.Visible)
                {
                    // In visible mode, nested tables arrive as one flat list of display elements.
                    // The level is therefore looked up per element from its table's dictionary
                    // entry.
                    iGroupLevel = m_TableDictionary.GetTableLevel(element.ParentTable);
                }
                switch (element.Kind)
                {
                    case DisplayElementKind.RecordPreview:
                        // silently skip
                        break;
                    case DisplayElementKind.GroupHeader:
                        // silently skip
                        break;
                    case DisplayElementKind.GroupFooter:
                        // silently skip
                        break;
                    case DisplayElementKind.GroupPreview:
                        // silently skip
                        break;
                    case DisplayElementKind.NestedTable:
                        // recurse further
                        GridTable gridTable = element as GridTable;

                        IList childElements;
                        // Visible mode walks display elements only. Otherwise all elements are
                        // walked, including those of collapsed groups.
                        if ((options & ConverterOptions.Visible) != 0)
                        {
                            childElements = gridTable.DisplayElements;
                        }
                        else
                        {
                            childElements = gridTable.Elements;
                        }
                        rowsWritten +=
                            ExportElements(
                                childElements, sheet, row + rowsWritten, col, options, 
                                iGroupLevel, captionCellList);
                        break;
                    case DisplayElementKind.EmptySection:
                        GridEmptySection gridEmptySection = element as GridEmptySection;

                        // This is just a container for empty records.
                        rowsWritten +=
                            ExportEmptyCells(
                                sheet, row + rowsWritten, col, gridEmptySection.Appearance.EmptyCell, 
                                colCount, iGroupLevel);
                        break;
                    case DisplayElementKind.Record:
                        var recordRow = element as RecordRow;
                        if (recordRow == null)
                        {
                            // A record element that is not itself a RecordRow is wrapped so
                            // ExportRecordRow gets a uniform type.
                            recordRow = new RecordRow(new RecordRowsPart(element.GetRecord()));
                        }

                        var printRecordRow = true;
                        if ((options & ConverterOptions.SelectedRows) == ConverterOptions.SelectedRows)
                        {
                            // A record counts as selected if it is in the table's selected records
                            // or its grid row lies in a selected row range.
                            printRecordRow =
                                element.ParentTable.SelectedRecords.Contains(recordRow.ParentRecord) ||
                                tableModel.Selections.GetSelectedRows(true, false).AnyRangeContains(
                                    GridRangeInfo.Row(element.GetRowIndex()));
                        }

                        if (printRecordRow)
                        {
                            rowsWritten += ExportRecordRow(
                                recordRow, sheet, row + rowsWritten, col, options, recordRowIndexInGroup, 
                                iGroupLevel, out skipRows, captionCellList);
                        }
                        break;
                    case DisplayElementKind.Summary:
                        var summaryRow = element as GridSummaryRow;
                        if (summaryRow != null)
                        {
                            rowsWritten +=
                                ExportSummary(
                                    summaryRow, sheet, row + rowsWritten, col, iGroupLevel, out skipRows);
                        }
                        break;

                    case DisplayElementKind.ColumnHeader:
                        var headerSection = element as GridColumnHeaderSection;
                        GridColumnHeaderRow headerRow;
                        if (headerSection != null)
                        {
                            headerRow = new GridColumnHeaderRow(headerSection);
                        }
                        else
                        {
                            headerRow = element as GridColumnHeaderRow;
                        }
                        rowsWritten +=
                            ExportColumnHeader(
                                headerRow, sheet, row + rowsWritten, col, iGroupLevel, out skipRows);
                        break;
                    case DisplayElementKind.Caption:
                        // Captions of the top level, group level 0, are not exported, and neither
                        // are the rows following them that they would head.
                        if (element.ChildTableGroupLevel > 0)
                        {
                            // The index within the group restarts at each exported caption.
                            recordRowIndexInGroup = 0;
                            var captionSection = element as GridCaptionSection;
                            GridCaptionRow captionRow;
                            if (captionSection != null)
                            {
                                captionRow = new GridCaptionRow(captionSection);
                            }
                            else
                            {
                                captionRow = element as GridCaptionRow;
                            }
                            rowsWritten += ExportCaption(
                                captionRow, sheet, row + rowsWritten, col, iGroupLevel, captionCellList);

                            // the content of a collapsed group is not exported when only the visible part is printed:
                            // its rows are not among the display elements, and the groups after it still are.
                        }
                        break;
                }
            }

            // make a line below the table finished
            var style = new GridStyleInfo();

            // change in the visible or hidden borders by table frame border
            style.CopyFrom(tableDescriptor.Appearance.AnyRecordFieldCell);

            // colored by black border for the end of the grid control
            style.Borders.Bottom = new GridBorder(
                GridBorderStyle.Standard, Color.Black, GridBorderWeight.Medium);

            // The closing bottom border goes on the last row written and spans the table's visible
            // columns from col.
            CellRange cellRange = new CellRange(
                col, row + rowsWritten - 1, col + colCount - 1, row + rowsWritten - 1);
            // Only the last row is checked, so the border is dropped once it would fall past the
            // sheet end.
            if (CheckMaxRows(sheet, cellRange.Bottom))
            {
                GridStyleConverter.CopyBorders(style, sheet, cellRange);
            }

            return rowsWritten - startRow;
        }

        /// <summary>
        ///     Creates empty cells, using the supplied style, so that
        ///     the width of the columns does not change.
        /// </summary>
        /// <param name="sheet">The sheet the cells will be in.</param>
        /// <param name="row">The row where the empty cells begin.</param>
        /// <param name="col">The column where the empty cells begin.</param>
        /// <param name="style">The style of the cells.</param>
        /// <param name="iColumnCount"> The number of columns which the empty records actually occupy</param>
        /// <param name="iGroupLevel"> The number of outer table levels</param>
        /// <returns>The number of rows in the sheet that have been created</returns>
        private int ExportEmptyCells(ISheet sheet, int row, int col, GridTableCellStyleInfo style, int iColumnCount, int iGroupLevel)
        {
            if (sheet == null)
            {
                throw new ArgumentNullException("sheet");
            }

            if (row < 0)
            {
                throw new ArgumentOutOfRangeException("row");
            }

            if (col < 0)
            {
                throw new ArgumentOutOfRangeException("col");
            }

            if (iColumnCount > 0)
            {
                // The empty row spans the visible columns plus the indent columns of the outer
                // levels. Example: 5 columns at level 1 cover col through col + 5.
                CellRange range = new CellRange(col, row, col + iColumnCount + iGroupLevel - 1, row);

                GridStyleConverter.CopyStyle(style, sheet, range);
            } 
            // else empty cells section does not extend over any visible columns. So make nothing

            return 1;
        }

        /// <summary>
        ///     Exports the record row that contains the element. The height of the
        ///     row is taken from GridTableOptionsStyleInfo.RecordRowHeight
        /// </summary>
        /// <param name="recordRow">Contains the information about the records.</param>
        /// <param name="sheet"> The sheet the converted row will be written to.</param>
        /// <param name="row">
        ///     The row the record row will be inserted at.
        /// </param>
        /// <param name="col">
        ///     The column the record row will be inserted at.
        /// </param>
        /// <param name="options">
        ///     The options used to determine what gets exported and how it gets exported.
        /// </param>
        /// <param name="iIndexInGroup">
        ///     The index of the row in the current group.
        /// </param>
        /// <param name="iGroupLevel">
        ///     The group level of this row.
        /// </param>
        /// <param name="iSkipRecordRows">
        ///     The number of rows to be skipped in enumerator to avoid exporting them again.
        /// </param>
        /// <param name="captionCellList">The cell for the caption.</param>
        /// <returns>The number of rows in the sheet that have been created.</returns>
        private int ExportRecordRow(
            RecordRow recordRow, ISheet sheet, int row, int col, ConverterOptions options, int iIndexInGroup,
            int iGroupLevel, out int iSkipRecordRows, IList<CaptionCell> captionCellList)
        {
            if (recordRow == null)
            {
                throw new ArgumentNullException("recordRow");
            }

            if (sheet == null)
            {
                throw new ArgumentNullException("sheet");
            }

            if (row < 0)
            {
                throw new ArgumentOutOfRangeException("row");
            }

            if (col < 0)
            {
                throw new ArgumentOutOfRangeException("col");
            }

            if (iIndexInGroup < 0)
            {
                throw new ArgumentOutOfRangeException("iIndexInGroup");
            }

            var gridTableDescriptor = recordRow.ParentTableDescriptor as GridTableDescriptor;
            Record record = Element.GetRecord(recordRow);
            GridTableOptionsStyleInfo gridTableOptionsStyleInfo = gridTableDescriptor.TableOptions;
            
            // Make the line thinner
            sheet.SetRowHeight(new CellRange(col, row), gridTableOptionsStyleInfo.RecordRowHeight - 4);

            int rowsWritten = 1;

            CellRange periodCellRange = null;
            CellRange retentionTimeCellRange = null;
            bool componentNameAlreadyShown = false;
            // counter for columns
            int columnIndex = 0;
            int currentGroupLevel = iGroupLevel;

            int visibleColsCount = gridTableDescriptor.VisibleColumns.Count;
            while (columnIndex < visibleColsCount)
            {
                // currentGroupLevel starts at the group level and grows by one per column. Column
                // i is therefore written at col + iGroupLevel + i.
                var cellRange = new CellRange(col + currentGroupLevel, row);
                GridVisibleColumnDescriptor visibleColumn = gridTableDescriptor.VisibleColumns[columnIndex];

                string fieldName = visibleColumn.Name;
                GridColumnDescriptor column = gridTableDescriptor.Columns[fieldName];
                GridTableModel tableModel = 
                    m_TableDictionary.GetGridTable(gridTableDescriptor.Name).TableModel;

                // reduce the column width slightly
                double colWidth = column.Width - column.Width / 6.25;

                // The width is set again for every record row, so the last exported row of a
                // column decides its width.
                sheet.SetColumnWidth(cellRange, colWidth, false);
                
                FieldDescriptor fieldDescriptor = recordRow.ParentTable.TableDescriptor.Fields[column.MappingName];
                string cellStringValue = string.Empty;

                GridTableCellStyleInfo styleInfo;
                // A column with no field descriptor is unbound, so its text and check state come
                // from the rendered grid cell rather than the record.
                if (fieldDescriptor == null)
                {
                    // it is an unbound column
                    styleInfo = m_TableDictionary.GetGridTable(gridTableDescriptor.Name).GetTableCellStyle(record, column);
                    GridTableCellStyleInfo style = tableModel[styleInfo.CellIdentity.RowIndex, styleInfo.CellIdentity.ColIndex];
                    if (style.CellModel is GridCheckBoxCellModel)
                    {
                        AddCheckBoxIconToCell(sheet, gridTableOptionsStyleInfo, style, style.Text, colWidth, cellRange);
                    }
                    else
                    {
                        cellStringValue = style.FormattedText;
                    }
                }
                else
                {
                    // bound column
                    styleInfo = m_TableDictionary.GetGridTable(gridTableDescriptor.Name).GetTableCellStyle(
                        record.GetRecordDisplayElement(), fieldDescriptor.Name);
                    GridTableCellStyleInfo style = tableModel[styleInfo.CellIdentity.RowIndex, styleInfo.CellIdentity.ColIndex];

                    if (style.CellModel is GridCheckBoxCellModel)
                    {
                        AddCheckBoxIconToCell(sheet, gridTableOptionsStyleInfo, style, Convert.ToString(record.GetValue(fieldDescriptor), System.Globalization.CultureInfo.CurrentCulture), colWidth, cellRange);
                    }
                    else
                    {
                        cellStringValue = style.GetFormattedText(record.GetValue(fieldDescriptor));
                    }

                    if ((options & ConverterOptions.Units) == ConverterOptions.Units)
                    {
                        // The typed value is read from the field name without the "_BindingValue"
                        // suffix. A unit is added only when that field holds an IValue.
                        IValue typedValue = record.GetValue(fieldDescriptor.MappingName.Replace("_BindingValue", string.Empty)) as IValue;
                        if (typedValue != null)
                        {
                            cellStringValue = GetFormattedText(typedValue, cellStringValue);
                        }
                    }
                }

                // m_ComponentName is kept across rows and calls on this instance. A record whose
                // Name matches the previous record's Name is marked as a repeat.
                if (string.Equals(fieldName, "Name", StringComparison.Ordinal))
                {
                    // hide duplicate values that are vertical adjacent for ComponentName and Charge (in same row)
                    if (m_ComponentName != cellStringValue)
                    {
                        m_ComponentName = cellStringValue;
                        componentNameAlreadyShown = false;
                    }
                    else
                    {
                        // remove duplicate
                        componentNameAlreadyShown = true;
                    }
                    // The Name and RetentionTime cells are remembered so a later Charge column in
                    // the same row can blank them.
                    periodCellRange = cellRange;
                }
                else if (string.Equals(fieldName, "RetentionTime", StringComparison.Ordinal))
                {
                    retentionTimeCellRange = cellRange;
                }

                // check whether the cell renderer provides an image
                IImageCell imageCell = m_GridGroupingControl.TableControl.GetCellRenderer(styleInfo.CellIdentity.RowIndex, styleInfo.CellIdentity.ColIndex) as IImageCell;
                if (imageCell == null)
                {
                    // The image list is used only when ImageIndex is within the list's bounds.
                    if (styleInfo.ImageList != null && styleInfo.ImageList.Images.Count > 0 &&
                        styleInfo.ImageIndex >= 0 && styleInfo.ImageIndex < styleInfo.ImageList.Images.Count)
                    {
                        // If a text cell has an image index, we need to create a picture in the sheet and add the text as well.
                        AddTextImageToCell(sheet, styleInfo, gridTableOptionsStyleInfo, colWidth, cellRange);

                        // Check, if we reach the maximum number of rows, before adding the text
                        if (CheckMaxRows(sheet, cellRange.Top))
                        {
                            // we add several spaces before the text, so the text does not overlap the graphic
                            sheet.CellRenderer.SetValue(cellRange.Top, cellRange.Left, "      " + cellStringValue);
                        }
                    }
                    else
                    {
                        // Check, if we reach the maximum number of rows, before inserting an empty string
                        if (CheckMaxRows(sheet, cellRange.Top))
                        {
                            // hide duplicate entries in vertical table
                            if (componentNameAlreadyShown
                                && (string.Equals(fieldName, "Charge", StringComparison.Ordinal)))
                            {
                                // clear the duplicate values of the preceding columns
                                if (periodCellRange != null)
                                {
                                    sheet.CellRenderer.SetValue(
                                        periodCellRange.Top, periodCellRange.Left, string.Empty);
                                }
                                if (retentionTimeCellRange != null)
                                {
                                    sheet.CellRenderer.SetValue(
                                        retentionTimeCellRange.Top, retentionTimeCellRange.Left, string.Empty);
                                }
                            }
                            sheet.CellRenderer.SetValue(cellRange.Top, cellRange.Left, cellStringValue);
                        }
                    }
                }
                else
                {
                    // we have an image cell and finally have access to the GridTable to retrieve the image
                    Image image = imageCell.GetImage(styleInfo.CellIdentity.RowIndex, styleInfo.CellIdentity.ColIndex);

                    if (image != null)
                    {
                        AddImageToCell(sheet, gridTableOptionsStyleInfo, colWidth, cellRange, image);
                    }
                    else
                    {
                        // Check, if we reach the maximum number of rows, before inserting an empty string
                        if (CheckMaxRows(sheet, cellRange.Top))
                        {
                            sheet.CellRenderer.SetValue(cellRange.Top, cellRange.Left, cellStringValue);
                        }
                    }
                }
                // Check, if we reach the maximum number of rows, before copying the borders
                if (CheckMaxRows(sheet, cellRange.Bottom))
                {
                    // The grid style is copied first. The black left and right borders below then
                    // overwrite its side borders.
                    GridStyleConverter.CopyStyle(styleInfo, sheet, cellRange);
                }
                var gridStyle = new GridStyleInfo();

                // change in visible or hidden borders by frame setting of table grid
                gridStyle.CopyFrom(styleInfo);

                // black left and right borders
                gridStyle.Borders.Right = new GridBorder(
                    GridBorderStyle.Standard, Color.Black, GridBorderWeight.Medium);
                gridStyle.Borders.Left = new GridBorder(GridBorderStyle.Standard, Color.Black, GridBorderWeight.Medium);
                // Check, if we reach the maximum number of rows, before copying the borders
                if (CheckMaxRows(sheet, cellRange.Bottom))
                {
                    GridStyleConverter.CopyBorders(gridStyle, sheet, cellRange);
                }

                columnIndex++;
                currentGroupLevel++;
            }

            // A record row uses one sheet row, so no following elements are skipped.
            iSkipRecordRows = rowsWritten - 1;


            // In visible mode, nested rows come through the display element list. Recursing here
            // as well would export them twice.
            bool noNestedTable = (ConverterOptions.Visible & options) == ConverterOptions.Visible;
            if (noNestedTable)
            {
                return rowsWritten;
            }

            NestedTablesCollection nestedTables = record.NestedTables;

            int countElements = nestedTables.Count;
            if (countElements > 0)
            {
                // Nested tables are exported one indent level deeper than their parent record.
                iGroupLevel++;
            }

            for (int idxElem = 0; idxElem < countElements; idxElem++)
            {
                // Each nested table's rows follow directly below the record and each other,
                // advancing the row by what was written.
                var nested = (GridNestedTable)nestedTables[idxElem];
                rowsWritten +=
                    ExportElements(
                        nested.ChildTable.Elements, sheet, row + rowsWritten, col, options, iGroupLevel, 
                        captionCellList);
            }

            return rowsWritten;
        }

        /// <summary>
        ///     Exports a single summary representation to the sheet.
        /// </summary>
        /// <param name="summaryRow">The table summary to export.</param>
        /// <param name="sheet"> The sheet the converted caption will be written to.</param>
        /// <param name="row"> The row the converted caption will be inserted at.</param>
        /// <param name="col"> The column the converted caption will be inserted at.</param>
        /// <param name="groupLevel"> The current group level.</param>
        /// <param name="skipCount">The number of rows that should be skipped.</param>
        /// <returns>The number of rows that have been created.</returns>
        private int ExportSummary(GridSummaryRow summaryRow, ISheet sheet, int row, int col, int groupLevel, out int skipCount)
        {
            if (summaryRow == null)
            {
                throw new ArgumentNullException("summaryRow");
            }

            if (sheet == null)
            {
                throw new ArgumentNullException("sheet");
            }

            if (row < 0)
            {
                throw new ArgumentOutOfRangeException("row");
            }

            if (col < 0)
            {
                throw new ArgumentOutOfRangeException("col");
            }

            GridTableDescriptor tableDescriptor = summaryRow.ParentTableDescriptor;
            GridTableOptionsStyleInfo gridTableOptionsStyleInfo = tableDescriptor.TableOptions;
            sheet.SetRowHeight(new CellRange(col, row), gridTableOptionsStyleInfo.SummaryRowHeight);
            // This is the grid row of the summary, used together with the indent count to find the
            // grid cell's style.
            int summaryRowIndex = summaryRow.ParentDisplayElement.GetRowIndex();

            // number of indent columns in front of the visible columns
            int indentCount = tableDescriptor.GetColumnIndentCount();

            // a summary always takes one row
            int rowsWritten = 1;

            int visibleColsCount = tableDescriptor.VisibleColumns.Count;

            // reset colIndex
            int columnIndex = 0;

            int currentGroupLevel = groupLevel;
            while (columnIndex < visibleColsCount)
            {
                GridVisibleColumnDescriptor column = tableDescriptor.VisibleColumns[columnIndex];

                // A summary column belongs to the first summary column whose name ends with the
                // visible column's name.
                GridSummaryColumnDescriptor summaryColumn =
                    summaryRow.SummaryRowDescriptor.SummaryColumns.OfType<GridSummaryColumnDescriptor>().
                        FirstOrDefault(item => item.Name.EndsWith(column.Name));

                string displayText = string.Empty;
                if (summaryColumn != null)
                {
                    displayText = summaryColumn.GetDisplayText(summaryRow.ParentTable, summaryRow);
                }
                else if (columnIndex == 0)
                {
                    displayText = summaryRow.SummaryRowDescriptor.Appearance.SummaryRowHeaderCell.CellTipText;
                }
                var cellRange = new CellRange(col + currentGroupLevel, row);
                
                if (CheckMaxRows(sheet, cellRange.Top))
                {
                    sheet.CellRenderer.SetValue(cellRange.Top, cellRange.Left, displayText);
                }
                // The indent columns come before the visible columns in the grid, so they are
                // added to reach the matching grid column.
                int columnIndexWithIndentCount = columnIndex + indentCount;

                GridTableCellStyleInfo gridTableCellStyleInfo =
                    m_TableDictionary.GetGridTable(tableDescriptor.Name).GetTableCellStyle(
                        summaryRowIndex, columnIndexWithIndentCount);
                // This style copy is not guarded by CheckMaxRows, unlike the value and border
                // writes.
                GridStyleConverter.CopyStyle(gridTableCellStyleInfo, sheet, cellRange);

                var gridStyle = new GridStyleInfo();

                // change in visible or hidden borders by frame setting of table grid
                gridStyle.CopyFrom(gridTableCellStyleInfo);

                // black left and right borders
                gridStyle.Borders.Right = new GridBorder(
                    GridBorderStyle.Standard, Color.Black, GridBorderWeight.Medium);
                gridStyle.Borders.Left = new GridBorder(GridBorderStyle.Standard, Color.Black, GridBorderWeight.Medium);

                // Check, if we reach the maximum number of rows, before copying the borders
                if (CheckMaxRows(sheet, cellRange.Bottom))
                {
                    GridStyleConverter.CopyBorders(gridStyle, sheet, cellRange);
                }

                columnIndex++;
                currentGroupLevel++;
            }

            // A summary always writes one row, so the skip count is 0.
            skipCount = rowsWritten - 1;
            return rowsWritten;
        }

        /// <summary>
        ///     Exports a single GridColumnHeaderRow.
        /// </summary>
        /// <param name="headerRow">The headerRow to export to the sheet.</param>
        /// <param name="sheet"> The sheet the column header will be written to.</param>
        /// <param name="row">
        ///     The row the column header will be inserted at.
        /// </param>
        /// <param name="col">
        ///     The column the column header will be inserted at.
        /// </param>
        /// <param name="iGroupLevel"> The current group level.</param>
        /// <param name="iSkipCount"> Defines the number of rows that shouldn't be printed.</param>
        /// <returns>The number of rows that have been created.</returns>
        private int ExportColumnHeader(GridColumnHeaderRow headerRow, ISheet sheet, int row, int col, int iGroupLevel, out int iSkipCount)
        {
            if (headerRow == null)
            {
                throw new ArgumentNullException("headerRow");
            }

            if (sheet == null)
            {
                throw new ArgumentNullException("sheet");
            }

            if (row < 0)
            {
                throw new ArgumentOutOfRangeException("row");
            }

            if (col < 0)
            {
                throw new ArgumentOutOfRangeException("col");
            }

            GridTableDescriptor tableDescriptor = headerRow.ParentTableDescriptor;
            var style = new GridStyleInfo();
            style.CopyFrom(headerRow.Appearance.ColumnHeaderCell);
            // All borders are reset to standard before the header row range gets its style.
            style.Borders.All = new GridBorder(GridBorderStyle.Standard);
            var headerCellRange = new CellRange(
                col + iGroupLevel, row, col + iGroupLevel + tableDescriptor.VisibleColumns.Count - 1, row);

            // Check, if we reach the maximum number of rows, before copying the style
            if (CheckMaxRows(sheet, headerCellRange.Bottom))
            {
                GridStyleConverter.CopyStyle(style, sheet, headerCellRange);
            }
            
            GridTableOptionsStyleInfo gridTableOptionsStyleInfo = tableDescriptor.TableOptions;
            sheet.SetRowHeight(new CellRange(col, row), gridTableOptionsStyleInfo.ColumnHeaderRowHeight);

            // a column header always takes one row
            int rowsWritten = 1;

            int columnsCount = tableDescriptor.VisibleColumns.Count;

            // reset colIndex
            int columnIndex = 0;
            int currentGroupLevel = iGroupLevel;
            while (columnIndex < columnsCount)
            {
                GridVisibleColumnDescriptor headerSection = tableDescriptor.VisibleColumns[columnIndex];

                string headerName = headerSection.Name;
                GridColumnDescriptor descriptor = tableDescriptor.Columns[headerName];
                GridStyleInfo columnHeaderStyle = descriptor.Appearance.ColumnHeaderCell;
                descriptor.Appearance.ColumnHeaderCell.TextColor =
                    descriptor.Appearance.ColumnHeaderCell.TextColor;

                // currentGroupLevel starts at the group level and grows by one per column, so header
                // i lands at col + iGroupLevel + i, above the record cells of its column.
                var cellRange = new CellRange(col + currentGroupLevel, row);
                
                if (CheckMaxRows(sheet, cellRange.Top))
                {
                    sheet.CellRenderer.SetValue(cellRange.Top, cellRange.Left, descriptor.HeaderText);

                    // sheet has Borders colored in frame style
                    var gridStyle = new GridStyleInfo();

                    // change in visible or hidden borders by frame setting of table grid
                    gridStyle.CopyFrom(columnHeaderStyle);

                    // black left and right borders
                    gridStyle.Borders.Right = new GridBorder(
                        GridBorderStyle.Standard, Color.Black, GridBorderWeight.Medium);
                    gridStyle.Borders.Left = new GridBorder(
                        GridBorderStyle.Standard, Color.Black, GridBorderWeight.Medium);

                    // Header text is always bold, whatever the grid's header style says.
                    gridStyle.Font.Bold = true;

                    gridStyle.BackColor = descriptor.Appearance.ColumnHeaderCell.BackColor;
                    gridStyle.HorizontalAlignment = descriptor.Appearance.ColumnHeaderCell.HorizontalAlignment;
                    gridStyle.VerticalAlignment = descriptor.Appearance.ColumnHeaderCell.VerticalAlignment;
                    gridStyle.WrapText = descriptor.Appearance.ColumnHeaderCell.WrapText;

                    GridStyleConverter.CopyStyle(gridStyle, sheet, cellRange);
                }

                columnIndex++;
                currentGroupLevel++;
            }

            // A header always writes one row, so the skip count is 0.
            iSkipCount = rowsWritten - 1;
            return rowsWritten;
        }

        /// <summary>
        ///     Exports a single caption to the sheet.
        /// </summary>
        /// <param name="captionRow">The caption to export.</param>
        /// <param name="sheet"> The sheet the converted caption will be written to.</param>
        /// <param name="row"> The row the converted caption will be inserted at.</param>
        /// <param name="col"> The column the converted caption will be inserted at.</param>
        /// <param name="iCurrentGroupLevel"> The current group level of the caption.</param>
        /// <param name="captionCellList">The cell for the caption.</param>
        /// <returns>The number of rows that have been created.</returns>
        private int ExportCaption(GridCaptionRow captionRow, ISheet sheet, int row, int col, int iCurrentGroupLevel, IList<CaptionCell> captionCellList)
        {
            if (captionRow == null)
            {
                throw new ArgumentNullException("captionRow");
            }

            if (sheet == null)
            {
                throw new ArgumentNullException("sheet");
            }

            if (row < 0)
            {
                throw new ArgumentOutOfRangeException("row");
            }

            if (col < 0)
            {
                throw new ArgumentOutOfRangeException("col");
            }

            GridTableDescriptor tableDescriptor = captionRow.ParentTableDescriptor;

            string captionText = GetCaptionText(captionRow);

            var captionCellRange = new CellRange(
                iCurrentGroupLevel + col, row, iCurrentGroupLevel + col + tableDescriptor.VisibleColumns.Count - 1, 
                row); 
            // Only the caption's position is styled now. Its text is written by ConvertToSheet
            // after all rows.
            captionCellList.Add(new CaptionCell(captionText, captionCellRange.Top, captionCellRange.Left));

            var style = new GridStyleInfo();
            style.CopyFrom(captionRow.Appearance.GroupCaptionCell);
            style.BackColor = captionRow.Appearance.GroupCaptionCell.BackColor;
            style.Borders.All = new GridBorder(GridBorderStyle.Standard);
            style.Font.Bold = true;
            // Wrapping is turned off so a long caption runs across the caption range instead of
            // growing the row.
            style.WrapText = false;

            // Check, if we reach the maximum number of rows, before copying the style
            if (CheckMaxRows(sheet, captionCellRange.Bottom))
            {
                GridStyleConverter.CopyStyle(style, sheet, captionCellRange);
            }

            // title in the upper cell of the table
            return 1;
        }

        /// <summary>
        ///     Gets the text that the specified caption would show in the user interface with the
        ///     caption format the group has.
        /// </summary>
        /// <param name="caption">The caption to get the text from.</param>
        /// <returns>The display text of the caption.</returns>
        public static string GetCaptionText(GridCaptionRow caption)
        {
            return GetGroupCaptionText(caption.ParentGroup);
        }

        /// <summary>
        ///     Gets the text that the supplied group would show in the user interface with the group
        ///     caption format it has.
        /// </summary>
        /// <param name="group"> The group to get the text from.</param>
        /// <returns>The display text of the group.</returns>
        public static string GetGroupCaptionText(Group group)
        {
            var options = group as IGridGroupOptionsSource;
            string format = options != null
                                ? options.GroupOptions.CaptionText
                                : "{CategoryCaption}: {Category} - {RecordCount} Items";
            return GetGroupCaptionDisplayText(group, format);
        }

        /// <summary>
        ///     Gets the display text that the supplied category would show in the user interface.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="format">The caption text format.</param>
        /// <returns>The display text of the group.</returns>
        public static string GetGroupCaptionDisplayText(Group group, string format)
        {
            var table = (GridTableDescriptor)group.ParentTableDescriptor;

            var values = new ArrayList();

            // replace
            int pos = format.IndexOf("{", StringComparison.Ordinal);
            var sb = new StringBuilder();

            int start = 0;
            if (pos == -1)
            {
                sb.Append(format);
            }
            else
            {
                // Text up to and including the first '{' is copied as is. Each placeholder name is
                // then replaced by its index into values, which turns the caption format into a
                // string.Format pattern. Example: "{CategoryCaption}: {Category} - {RecordCount}
                // Items" becomes "{0}: {1} - {2} Items".
                sb.Append(format.Substring(0, pos + 1));
            }

            while (pos != -1)
            {
                start = format.IndexOf("}", pos, StringComparison.Ordinal);

                if (pos != -1 && start != -1 && start > pos)
                {
                    // The name ends at the first '}' or ':'. Whatever follows the name, such as
                    // ":N2}", is copied later, so a format specifier survives. Example:
                    // "{RecordCount:N0}" becomes "{4:N0}" when it is the fifth placeholder.
                    int endexcl = format.IndexOfAny(new[] { '}', ':' }, pos);

                    // The name is the text between '{' and the end found above.
                    string symbol = format.Substring(pos + 1, endexcl - pos - 1);
                    // The index is appended before the value is added, so the index always equals
                    // the position of the value in values.
                    sb.Append(values.Count.ToString(System.Globalization.CultureInfo.CurrentCulture));

                    object valueToAdd = "";

                    switch (symbol)
                    {
                        case "TableName":
                            valueToAdd = ((SourceListDescriptor)group.ParentTableDescriptor).Name;
                            break;
                        case "CategoryName":
                            valueToAdd = group.Name;
                            break;
                        case "CategoryCaption":
                            {
                                string categoryValue = group.Name;
                                GridColumnDescriptor col =
                                    group.GroupLevel >= 0 ? table.Columns.FindByMappingName(categoryValue) : null;
                                valueToAdd = col != null ? col.HeaderText : categoryValue;
                            }
                            break;
                        case "Category":
                            valueToAdd = group.Category;
                            break;
                        case "RecordCount":
                            valueToAdd = group.GetFilteredRecordCount();
                            break;
                        default:
                            {
                                // may be "Summaries.Sum"
                                // check if there's a group caption summary
                                var gridTableDescriptor = (GridTableDescriptor)group.ParentTableDescriptor;

                                int indexOfSummary;

                                // "Summary.Column" selects that summary row. A bare name is looked
                                // up in the summary row named "GroupCaption".
                                int indexOfDot = symbol.IndexOf('.');
                                if (indexOfDot != -1)
                                {
                                    string summaryName = symbol.Substring(0, indexOfDot);
                                    symbol = symbol.Substring(indexOfDot + 1);
                                    indexOfSummary = gridTableDescriptor.SummaryRows.IndexOf(summaryName);
                                }
                                else
                                {
                                    indexOfSummary = gridTableDescriptor.SummaryRows.IndexOf("GroupCaption");
                                }

                                if (indexOfSummary != -1)
                                {
                                    GridSummaryColumnDescriptor sdesc =
                                        gridTableDescriptor.SummaryRows[indexOfSummary].SummaryColumns[symbol];
                                    if (sdesc != null)
                                    {
                                        Group grp = group;
                                        ITreeTableSummary[] summaries = grp.GetSummaries(group.ParentTable);
                                        int index = sdesc.GetSummaryIndex();
                                        // The summary values are taken for this group within its
                                        // parent table and picked by the descriptor's summary
                                        // index.
                                        valueToAdd = sdesc.GetDisplayText(summaries[index]);
                                    }
                                }
                            }
                            break;
                    }

                    values.Add(valueToAdd);

                    // The next placeholder is searched for from the closing brace of the current
                    // one.
                    pos = format.IndexOf("{", start, StringComparison.Ordinal);

                    // replace folding characters
                    if (pos == -1)
                    {
                        // After the last placeholder, the rest of the format is copied from the
                        // terminator onward, including the '}' or ':' that closes the placeholder.
                        sb.Append(format.Substring(endexcl));
                    }
                    else
                    {
                        // Before the next placeholder, the text from the terminator up to and
                        // including the next '{' is copied.
                        sb.Append(format.Substring(endexcl, pos - endexcl + 1));
                    }
                }
                else
                {
                    // too many '}' or '{'. Might be an error in the format
                    break;
                }
            }

            string formatString = sb.ToString();
            string text;
            try
            {
                // Literal braces or any other malformed pattern make string.Format throw. The
                // caption then shows the pattern and the exception message instead of failing the
                // export.
                text = string.Format(formatString, values.ToArray());
            }
            catch (Exception exception)
            {
                text = formatString + ": " + exception.Message;
            }

            return text;
        }

        /// <summary>
        ///     Adds the specified table to the dictionary. Child tables will also be added.
        /// </summary>
        /// <param name="table">The table that should be added to the dictionary.</param>
        private void AddGridTablesToDictionary(GridTable table)
        {
            // main table is on level 0
            m_TableDictionary.Add(table, 0);

            // related tables start on level 1
            int level = 1;
            AddRelatedTablesToDictionary(table, level);
        }

        /// <summary>
        ///     Adds the tables that are related to the specified table. Is used recursivly until no
        ///     more related tables are found.
        /// </summary>
        /// <param name="table">The table whose related tables should be added.</param>
        /// <param name="level">The level for addition</param>
        private void AddRelatedTablesToDictionary(GridTable table, int level)
        {
            foreach (GridTable relatedTable in table.RelatedTables)
            {
                bool toAdd = false;
                // find in relations
                foreach (GridRelationDescriptor relation in table.TableDescriptor.Relations)
                {
                    // Only the first relation whose child name matches decides whether the table
                    // is added.
                    if (relation.ChildTableName == relatedTable.TableDescriptor.Name)
                    {
                        // correct item found
                        if (relation.RelationKind == RelationKind.RelatedMasterDetails ||
                            relation.RelationKind == RelationKind.UniformChildList)
                        {
                            toAdd = true;
                        }
                        break;
                    }
                }

                if (toAdd)
                {
                    m_TableDictionary.Add(relatedTable, level);
                    // The level is raised for the child's own related tables and lowered again, so
                    // siblings keep the same level. Example: a root at 0, a child at 1, and the
                    // child's children at 2.
                    AddRelatedTablesToDictionary(relatedTable, ++level);
                    level--;
                }
            }
        }

        /// <summary>
        ///     Expands the grouping grid so that all rows are displayed.
        /// </summary>
        /// <param name="arrElements">The elements whose groups should be expanded.</param>
        /// <returns>The collapsed groups that have been expanded.</returns>
        private static IEnumerable<Group> ExpandGroups(IList arrElements)
        {
            IList<Group> expandedGroups = new List<Group>();

            foreach (Element element in arrElements)
            {
                Group group = element.ParentGroup;
                if (group != null && !(group.IsExpanded))
                {
                    // expand the group
                    group.IsExpanded = true;
                    expandedGroups.Add(group);
                }
            }

            return expandedGroups;
        }


        /// <summary>
        ///     Collapses the supplied groups.
        /// </summary>
        /// <param name="groupsToCollapse">The groups to collapse.</param>
        private static void CollapseGroups(IEnumerable<Group> groupsToCollapse)
        {
            foreach (Group group in groupsToCollapse)
            {
                group.IsExpanded = false;
            }
        }

        /// <summary>
        ///     Gets the string correspondent to the <see cref="IValue" /> object
        /// </summary>
        /// <param name="typedValue">The <see cref="IValue" /> object</param>
        /// <param name="strValue">The current formatted cell value</param>
        /// <returns>The corresponding string.</returns>
        private string GetFormattedText(IValue typedValue, string strValue)
        {
            var numericType = typedValue.ChromeleonType as ITypeNumeric;
            // A unit is added only for numeric types with a default unit. Text that names a
            // discrete value is left as is. Example: "12.5" with unit "min" gives "12.5 [min]".
            if (numericType != null && numericType.DefaultUnit.Length > 0)
            {
                IDiscreteValue<double> discrete = numericType.DiscreteValues.FindByName(strValue);
                if (discrete == null)
                {
                    strValue = strValue + " [" + numericType.DefaultUnit + "]";
                }
            }

            return strValue;
        }

        #region AddImageToCell methods

        /// <summary>
        /// In case we have a <see cref="IImageCell"/>, this method returns the vertical image padding
        /// </summary>
        /// <param name="image">The image that will be exported.</param>
        /// <param name="rowHeight">The height of a row in the GridControl.</param>
        /// <returns>The vertical offset at the beginning of the image.</returns>
        private static double GetVerticalImagePadding(Image image, double rowHeight)
        {
            // This is a fraction of a row height, not pixels. Example: rowHeight 20 and image
            // height 16 give (20 - 16) / 2 / 20 = 0.1 row above and below. An image taller than
            // the row gives a negative value.
            double relativeHeightDifference = (rowHeight - image.Height) / 2 / rowHeight;
            return relativeHeightDifference;
        }

        /// <summary>
        /// Gets the horizontal image padding. This means a padding at the beginning and the end of an image.
        /// </summary>
        /// <param name="colWidth">The width of this column.</param>
        /// <returns>The horizontal offset of the beginning of the image.</returns>
        private static double GetHorizontalImagePadding(double colWidth)
        {
            // This is one unit of width as a fraction of the column. Example: colWidth 80 gives
            // 0.0125 of a cell on each side.
            return 1.0 / colWidth;
        }

        /// <summary>
        /// To take care of the maximum row number of sheet. It checks, if we reach the maximum number of rows, before adding the data to it.
        /// Writes a message to the end of the sheet if the size is to small
        /// </summary>
        /// <param name="sheet">The sheet the data will be added to.</param>
        /// <param name="row">The row where the data will be created.</param>
        private static bool CheckMaxRows(ISheet sheet, int row)
        {
            int maxRows = sheet.CellRenderer.MaximumRow;

            // Rows 0 to MaximumRow - 1 are writable. For any later row, the end-of-sheet message
            // goes into row MaximumRow, column 0, and false is returned so the caller skips its
            // write. Each overflowing call writes that same cell again, so the message appears
            // once however many writes are refused.
            if (row > maxRows - 1)
            {
                // We need to write back message to the customer, that the end of the sheet was reached.
                sheet.CellRenderer.SetValue(maxRows, 0, Resources.EndOfSheetWasReached);

                // We are not allowed to write in this cell any more.
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        ///     Exports the checkbox cell.
        /// </summary>
        /// <param name="sheet">The sheet the image will be added to.</param>
        /// <param name="tableStyleInfo">The grid information about the table.</param>
        /// <param name="styleInfo">The grid information about the image cell.</param>
        /// <param name="value">The value of the cell.</param>
        /// <param name="colWidth">The width of this column.</param>
        /// <param name="cellRange">The range where the image will be added.</param>
        private static void AddCheckBoxIconToCell(ISheet sheet, GridTableOptionsStyleInfo tableStyleInfo,
                                                    GridTableCellStyleInfo styleInfo, string value, double colWidth, CellRange cellRange)
        {
            Image image;

            // Any value other than the checked or indeterminate value is shown as unchecked.
            if (string.Equals(value, styleInfo.CheckBoxOptions.CheckedValue))
            {
                image = Resources.Checked_16x16;
            }
            else if (string.Equals(value, styleInfo.CheckBoxOptions.IndetermValue))
            {
                image = Resources.Indeterminate_16x16;
            }
            else
            {
                image = Resources.UnChecked_16x16;
            }

            if (image != null)
            {
                double verticalPadding = GetVerticalImagePadding(image, tableStyleInfo.RecordRowHeight);

                // relative width of the image in the cell
                double relativeWidthDifference = (double)image.Width / colWidth;

                // Correct the image if width is larger as cell width
                double horizontalPadding = GetHorizontalImagePadding(colWidth);

                // An image wider than the cell is shrunk to the cell width minus one padding.
                if (relativeWidthDifference > 1)
                {
                    relativeWidthDifference = 1.0 - horizontalPadding;
                }

                // The image is centred horizontally in fractional column coordinates. Example:
                // Left 5, Width 1 and relative width 0.2 give a left edge of 5 + 0.5 - 0.1 = 5.4
                // and a right edge of 5.6.
                double graphicsRangeLeft = cellRange.Left + (cellRange.Width / 2) - (relativeWidthDifference / 2);
                var graphicalObjectRange = new GraphicalObjectCellRange(
                    graphicsRangeLeft, cellRange.Top + verticalPadding, graphicsRangeLeft + relativeWidthDifference,
                    cellRange.Bottom + 1 - verticalPadding);

                AddImageToCell(sheet, graphicalObjectRange, image);
            }
        }

        /// <summary>
        ///     Exports the image to the grouping grid.
        /// </summary>
        /// <param name="sheet">The sheet the image will be added to.</param>
        /// <param name="style">The grid information about the image cell.</param>
        /// <param name="tableStyleInfo">The grid information about the table.</param>
        /// <param name="colWidth">The width of this column.</param>
        /// <param name="cellRange">The range where the image will be added.</param>
        private static void AddTextImageToCell(
            ISheet sheet, GridTableCellStyleInfo style, GridTableOptionsStyleInfo tableStyleInfo, double colWidth,
            CellRange cellRange)
        {
            Image image = style.ImageList.Images[style.ImageIndex];
            double verticalPadding = GetVerticalImagePadding(image, tableStyleInfo.RecordRowHeight);

            // relative width of the image in the cell
            double relativeWidthDifference = (double)image.Width / colWidth;

            // Correct the image if width is larger as cell width
            double horizontalPadding = GetHorizontalImagePadding(colWidth);

            if (relativeWidthDifference > 1)
            {
                relativeWidthDifference = 1.0 - horizontalPadding;
            }

            // Unlike a check box, a text image sits at the left edge, leaving room for the text
            // after it.
            var graphicalObjectRange = new GraphicalObjectCellRange(
                cellRange.Left + horizontalPadding, cellRange.Top + verticalPadding,
                cellRange.Left + relativeWidthDifference, cellRange.Bottom + 1 - verticalPadding);

            AddImageToCell(sheet, graphicalObjectRange, image);
        }

        /// <summary>
        ///     Exports the image to the grouping grid.
        /// </summary>
        /// <param name="sheet">The sheet the image will be added to.</param>
        /// <param name="cellRange">The range where the image will be added.</param>
        /// <param name="colWidth">The width of this column.</param>
        /// <param name="tableStyleInfo">The grid information about the table.</param>
        /// <param name="image">The image that will be exported.</param>
        private static void AddImageToCell(
            ISheet sheet, GridTableOptionsStyleInfo tableStyleInfo, double colWidth,
            CellRange cellRange, Image image)
        {
            // The vertical padding is one unit of the record row height, as a fraction of the row.
            // Example: RecordRowHeight 20 gives 0.05. The bottom is reduced by twice that.
            double verticalImagePadding = 1.0 / tableStyleInfo.RecordRowHeight;
            double horizontalImagePadding = GetHorizontalImagePadding(colWidth);

            // Right + 1 and Bottom + 1 are the far edges of the cell in graphical coordinates, so
            // the image fills the cell minus the paddings.
            var graphicalObjectRange = new GraphicalObjectCellRange(
                cellRange.Left + horizontalImagePadding, cellRange.Top + verticalImagePadding,
                cellRange.Right + 1 - horizontalImagePadding, cellRange.Bottom + 1 - 2 * verticalImagePadding);

            AddImageToCell(sheet, graphicalObjectRange, image);
        }

        /// <summary>
        ///     Adds an image to graphical object cell range
        /// </summary>
        /// <param name="sheet">The sheet the picture will be created within.</param>
        /// <param name="graphicRange">Range to place the picture in the sheet</param>
        /// <param name="image">Image which will be used within the picture cell</param>
        private static void AddImageToCell(ISheet sheet, GraphicalObjectCellRange graphicRange, Image image)
        {
            // Check, if we reach the maximum number of rows, before updating the image
            if (CheckMaxRows(sheet, (int)graphicRange.Bottom))
            {
                // Create empty picture in the sheet
                string visualObjectKey = sheet.GraphicalObjectRenderer.CreatePicture(graphicRange);

                // Add image to the picture cell
                sheet.GraphicalObjectRenderer.UpdatePicture(visualObjectKey, image);

                // Make the picture cell transparent
                sheet.GraphicalObjectRenderer.SetObjectOutline(
                    visualObjectKey, new LineFormat(Color.Transparent, LineStyle.None, 0));
            }
        }

        #endregion AddImageToCell methods
    }
}
