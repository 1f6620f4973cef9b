// Stand-in for the Syncfusion grid's view side (Syncfusion.Windows.Forms.Grid and .Grouping): the
// table control that shows a grouping grid's rows, its current cell, selection, tool tips, the
// events the grid raises while it shows, paints and is clicked, sorting and unbound fields, and
// custom cell renderers that paint cells themselves. Row i of the view is DisplayElements[i];
// column c of the view is grid column GetColumnIndentCount() + c.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Syncfusion.Collections;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Syncfusion.Collections
{
    public class ListPropertyChangedEventArgs : EventArgs { }
    public delegate void ListPropertyChangedEventHandler(object sender, ListPropertyChangedEventArgs e);
}


namespace Syncfusion.Drawing
{
    public partial class BrushInfo
    {
        /// <summary>An empty brush: no colour.</summary>
        public BrushInfo() { }
    }
}

namespace Syncfusion.Windows.Forms
{
    /// <summary>Scrolling with the middle mouse button; none is active in the stand-in.</summary>
    public class IntelliMouseDragScroll
    {
        /// <summary>
        /// Always null in this stub. Syncfusion's property returns the drag scroll that is running
        /// while the user scrolls with the middle mouse button, and gives null only when none is
        /// running.
        /// </summary>
        public static IntelliMouseDragScroll ActiveIntelliMouseDragScroll { get { return null; } }
    }
}

namespace Syncfusion.Grouping
{
    public enum ShowRelationFields { Hide, ShowDisplayFields, ShowAllRelatedFields }

    public class GroupsInDetailsCollection : List<Group> { }

    public partial class Element
    {
        /// <summary>The record the element shows, or null.</summary>
        public Record ParentRecord { get { return GetRecord(); } }
    }

    public partial class Group
    {
        /// <summary>
        /// Gives every record of the group with no filter applied. Syncfusion's FilteredRecords
        /// holds only the records that pass the table's record filters.
        /// </summary>
        public List<Record> FilteredRecords { get { return AllRecords.ToList(); } }
    }

    public partial class Record
    {
        /// <summary>The record's position in the data source.</summary>
        public int GetSourceIndex() { return ParentTable.UnsortedRecords.IndexOf(this); }

        /// <summary>The row that shows the record.</summary>
        public new int GetRowIndex() { return DisplayElement == null ? -1 : DisplayElement.GetRowIndex(); }
    }

    public class FieldValueEventArgs : EventArgs
    {
        public FieldValueEventArgs(Record record, FieldDescriptor field, Syncfusion.Windows.Forms.Grid.Grouping.GridTableDescriptor tableDescriptor)
        {
            Record = record; Field = field; TableDescriptor = tableDescriptor;
        }

        public Record Record { get; private set; }
        public FieldDescriptor Field { get; private set; }
        public Syncfusion.Windows.Forms.Grid.Grouping.GridTableDescriptor TableDescriptor { get; private set; }
        public object Value { get; set; }
    }

    public class RecordFilterDescriptorCollection : Collection<object>
    {
        public event ListPropertyChangedEventHandler Changed;
        protected override void InsertItem(int index, object item) { base.InsertItem(index, item); Changed?.Invoke(this, new ListPropertyChangedEventArgs()); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(this, new ListPropertyChangedEventArgs()); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(this, new ListPropertyChangedEventArgs()); }
    }
}

namespace Syncfusion.Windows.Forms.Grid
{
    public enum GridCellSizeKind { ActualSize, VisibleSize }

    /// <summary>The identity of a cell style: the cell it belongs to.</summary>
    public partial class GridRangeInfo
    {
        public static GridRangeInfo Cells(int top, int left, int bottom, int right) { return new GridRangeInfo(RangeType.Cells, top, left, bottom, right); }
    }

    public class GridStyleInfoIdentityBase
    {
        public GridStyleInfoIdentityBase(int rowIndex, int colIndex) { RowIndex = rowIndex; ColIndex = colIndex; }
        public int RowIndex { get; private set; }
        public int ColIndex { get; private set; }
    }

    public partial class GridStyleInfo
    {
        public GridStyleInfoIdentityBase Identity { get; internal set; }
        public GridStyleInfoIdentityBase CellIdentity { get { return Identity; } }
        public Font GdipFont { get { return Font.GdipFont; } }
        public HotkeyPrefix HotkeyPrefix { get { return Get("HotkeyPrefix", HotkeyPrefix.None); } set { Set("HotkeyPrefix", value); } }
        public StringTrimming Trimming { get { return Get("Trimming", StringTrimming.EllipsisCharacter); } set { Set("Trimming", value); } }
    }

    /// <summary>A grid control: the control that shows a grid's cells.</summary>
    public class GridControlBase : Control
    {
    }

    public partial class GridCellModelBase
    {
        public bool AllowFloating { get; set; }
        public bool AllowMerging { get; set; }

        /// <summary>The renderer that draws this model's cells in the grid control.</summary>
        public virtual GridCellRendererBase CreateRenderer(GridControlBase control) { return CreateRenderer((Control)control); }
    }

    public partial class GridCellRendererBase : IDisposable
    {
        public bool SupportsEditing { get; set; } = true;
        public bool SupportsFocusControl { get; set; } = true;

        /// <summary>Lays the cell out and draws it.</summary>
        public void Draw(Graphics graphics, Rectangle cellBounds, int rowIndex, int colIndex, GridStyleInfo style)
        {
            Rectangle inner = OnLayout(rowIndex, colIndex, style, cellBounds, new Rectangle[0]);
            OnDraw(graphics, inner, rowIndex, colIndex, style);
        }

        protected virtual Rectangle OnLayout(int rowIndex, int colIndex, GridStyleInfo style, Rectangle innerBounds, Rectangle[] buttonsBounds)
        {
            return innerBounds;
        }

        /// <summary>Draws the cell's text.</summary>
        protected virtual void OnDraw(Graphics graphics, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            using (var format = new StringFormat { Alignment = GridUtil.ConvertToStringAlignment(style.HorizontalAlignment), LineAlignment = GridUtil.ConvertToStringAlignment(style.VerticalAlignment), Trimming = style.Trimming })
            using (var brush = new SolidBrush(style.TextColor))
                graphics.DrawString(style.FormattedText, style.GdipFont, brush, clientRectangle, format);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    public static class GridUtil
    {
        public static StringAlignment ConvertToStringAlignment(GridHorizontalAlignment alignment)
        {
            return alignment == GridHorizontalAlignment.Center ? StringAlignment.Center : alignment == GridHorizontalAlignment.Right ? StringAlignment.Far : StringAlignment.Near;
        }

        public static StringAlignment ConvertToStringAlignment(GridVerticalAlignment alignment)
        {
            return alignment == GridVerticalAlignment.Middle ? StringAlignment.Center : alignment == GridVerticalAlignment.Bottom ? StringAlignment.Far : StringAlignment.Near;
        }
    }

    public class GridRowColSizeChangedEventArgs : EventArgs
    {
        public GridRowColSizeChangedEventArgs(int from, int to) { From = from; To = to; }
        public int From { get; private set; }
        public int To { get; private set; }
    }

    public class GridRowColSizeChangingEventArgs : CancelEventArgs
    {
        public GridRowColSizeChangingEventArgs(int[] values) { Values = values; }
        /// <summary>The new sizes; handlers may change them.</summary>
        public int[] Values { get; private set; }
    }

    public class GridRowColHidingEventArgs : CancelEventArgs
    {
        public int From { get; private set; }
        /// <summary>For each row or column from From on: true when it is to be hidden.</summary>
        public bool[] Values { get; private set; }
    }

    public class GridSelectionChangingEventArgs : CancelEventArgs
    {
        public GridSelectionChangingEventArgs(GridRangeInfo clickRange) { ClickRange = clickRange; }
        public GridRangeInfo ClickRange { get; private set; }
    }

    public class GridPrepareViewStyleInfoEventArgs : EventArgs
    {
        public GridPrepareViewStyleInfoEventArgs(int rowIndex, int colIndex, GridStyleInfo style) { RowIndex = rowIndex; ColIndex = colIndex; Style = style; }
        public int RowIndex { get; private set; }
        public int ColIndex { get; private set; }
        public GridStyleInfo Style { get; private set; }
    }

    public class GridActivateToolTipEventArgs : CancelEventArgs
    {
        public GridActivateToolTipEventArgs(GridStyleInfo style) { Style = style; }
        public GridStyleInfo Style { get; private set; }
    }

    public class GridCellTextEventArgs : EventArgs
    {
        public GridCellTextEventArgs(string text, GridStyleInfo style) { Text = text; Style = style; }
        public string Text { get; set; }
        public GridStyleInfo Style { get; private set; }
        public bool Handled { get; set; }
    }

    public class GridCellClickEventArgs : CancelEventArgs
    {
        public GridCellClickEventArgs(int rowIndex, int colIndex, MouseEventArgs mouseEventArgs) { RowIndex = rowIndex; ColIndex = colIndex; MouseEventArgs = mouseEventArgs; }
        public int RowIndex { get; private set; }
        public int ColIndex { get; private set; }
        public MouseEventArgs MouseEventArgs { get; private set; }
    }

    public class GridDrawCellDisplayTextEventArgs : CancelEventArgs
    {
        public GridDrawCellDisplayTextEventArgs(Graphics graphics, string displayText, Rectangle textRectangle, GridStyleInfo style)
        {
            Graphics = graphics; DisplayText = displayText; TextRectangle = textRectangle; Style = style;
        }
        public Graphics Graphics { get; private set; }
        public string DisplayText { get; set; }
        public Rectangle TextRectangle { get; private set; }
        public GridStyleInfo Style { get; private set; }
    }

    /// <summary>Copies the selected rows' texts (tab-separated) to the clipboard.</summary>
    public class GridCutPaste
    {
        private readonly GridTableModel m_Model;
        internal GridCutPaste(GridTableModel model) { m_Model = model; }

        public bool CanCopy() { return m_Model.Selections.GetSelectedRows(true, false).Count > 0; }

        /// <summary>
        /// Only whole selected rows are copied here, as plain tab-separated text. Syncfusion's Copy
        /// also copies selected cell ranges that are not whole rows.
        /// </summary>
        public void Copy()
        {
            var text = new StringBuilder();
            foreach (GridRangeInfo range in m_Model.Selections.GetSelectedRows(true, false))
                for (int row = range.Top; row <= range.Bottom; row++)
                    text.AppendLine(m_Model.GetRowText(row));
            if (text.Length > 0)
                Clipboard.SetText(text.ToString());
        }
    }

    /// <summary>The heights of a grid's rows, in pixels.</summary>
    public class GridRowHeights
    {
        private readonly GridTableModel m_Model;
        internal GridRowHeights(GridTableModel model) { m_Model = model; }

        /// <summary>Sets the rows' height to the height of their tallest text.</summary>
        public void ResizeToFit(GridRangeInfo range) { m_Model.ResizeRowsToFit(range); }
    }

    public partial class GridModel
    {
        public event EventHandler<GridRowColSizeChangedEventArgs> ColWidthsChanged;
        public event EventHandler<GridRowColHidingEventArgs> ColsHiding;
        public event EventHandler<GridRowColSizeChangingEventArgs> RowHeightsChanging;
        public event EventHandler<GridRowColSizeChangedEventArgs> RowHeightsChanged;
        public event EventHandler<GridSelectionChangingEventArgs> SelectionChanging;

        /// <summary>The control that shows the grid.</summary>
        public virtual GridControlBase ActiveGridView { get { return null; } }

        internal void OnColWidthsChanged(int col) { ColWidthsChanged?.Invoke(this, new GridRowColSizeChangedEventArgs(col, col)); }
        internal int OnRowHeightsChanging(int row, int height)
        {
            var e = new GridRowColSizeChangingEventArgs(new[] { height });
            RowHeightsChanging?.Invoke(this, e);
            return e.Cancel ? -1 : e.Values[0];
        }
        internal void OnRowHeightsChanged(int row) { RowHeightsChanged?.Invoke(this, new GridRowColSizeChangedEventArgs(row, row)); }
        internal bool OnSelectionChanging(GridRangeInfo clickRange)
        {
            var e = new GridSelectionChangingEventArgs(clickRange);
            SelectionChanging?.Invoke(this, e);
            return !e.Cancel;
        }
    }
}

namespace Syncfusion.Windows.Forms.Grid.Grouping
{
    public enum GridColumnsMaxLengthStrategy { None, MaxLength, FirstNRecords }

    public class GridGroupDropArea
    {
        public string DragColumnHeaderText { get; set; } = string.Empty;
    }

    public partial class GridTableCellStyleInfoIdentity
    {
        public GridColumnDescriptor Column { get; internal set; }
    }

    public partial class GridTableOptionsStyleInfo
    {
        public GridColumnsMaxLengthStrategy ColumnsMaxLengthStrategy { get; set; }
        public int ColumnsMaxLengthFirstNRecords { get; set; }
        public bool VerticalPixelScroll { get; set; }
        public bool AllowDragColumns { get; set; }
        public bool AllowMultiColumnSort { get; set; } = true;
        public bool ShowRecordPlusMinus { get; set; }
    }

    public partial class GridGroupOptionsStyleInfo
    {
        public bool ShowFilterBar { get; set; }
    }

    public partial class GridAppearance
    {
        public GridTableCellStyleInfo FilterBarCell { get; } = new GridTableCellStyleInfo();
    }

    public partial class GridColumnDescriptor
    {
        public GridColumnDescriptor(string name, string mappingName, string headerText, bool readOnly) : this(name, mappingName, headerText)
        {
            ReadOnly = readOnly;
        }

        public bool AllowSort { get; set; } = true;
        public bool AllowGroupByColumn { get; set; } = true;
    }

    public partial class SortColumnDescriptor
    {
        public SortColumnDescriptor(string name, ListSortDirection sortDirection) : this(name) { SortDirection = sortDirection; }
        public ListSortDirection SortDirection { get; set; }
    }

    /// <summary>
    /// Until it is changed directly, the visible columns are all columns in their order (they follow
    /// the columns collection); a name already visible is not added twice.
    /// </summary>
    public partial class GridVisibleColumnDescriptorCollection
    {
        private bool m_Following = true;
        private bool m_Updating;

        internal void Follow(GridColumnDescriptorCollection columns)
        {
            if (!m_Following) return;
            m_Updating = true;
            try
            {
                Clear();
                foreach (var column in columns)
                    Add(column.Name);
            }
            finally { m_Updating = false; }
        }

        internal void ResetToColumns(GridColumnDescriptorCollection columns)
        {
            m_Following = true;
            Follow(columns);
        }

        protected override void InsertItem(int index, GridVisibleColumnDescriptor item)
        {
            if (!m_Updating)
            {
                m_Following = false;
                if (Contains(item.Name)) return;
            }
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            if (!m_Updating) m_Following = false;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            if (!m_Updating) m_Following = false;
            base.ClearItems();
        }
    }

    public partial class GridTableDescriptor
    {
        private SortColumnDescriptorCollection m_SortedColumns;

        public SortColumnDescriptorCollection SortedColumns
        {
            get
            {
                if (m_SortedColumns == null)
                {
                    m_SortedColumns = new SortColumnDescriptorCollection();
                    m_SortedColumns.Changed += (sender, e) => OnChanged();
                }
                return m_SortedColumns;
            }
        }

        public RecordFilterDescriptorCollection RecordFilters { get; } = new RecordFilterDescriptorCollection();

        public void ResetSortedColumns() { SortedColumns.Clear(); }
        public void ResetGroupedColumns() { GroupedColumns.Clear(); }
        public void ResetVisibleColumns() { VisibleColumns.ResetToColumns(Columns); }
        public void ResetColumns() { Columns.Clear(); }
        public void ResetUnboundFields() { UnboundFields.Clear(); }
        public void ResetFields() { Fields.Clear(); }
        /// <summary>
        /// Clears only FrozenColumn and RecordFilters here. Syncfusion's ResetTableDescriptor
        /// returns the whole table descriptor to its default settings.
        /// </summary>
        public void ResetTableDescriptor() { FrozenColumn = string.Empty; RecordFilters.Clear(); }
    }

    public partial class GridTableModel
    {
        private GridCutPaste m_CutPaste;
        private GridRowHeights m_RowHeights;

        public GridCutPaste CutPaste { get { return m_CutPaste ?? (m_CutPaste = new GridCutPaste(this)); } }
        public override GridControlBase ActiveGridView { get { return m_Table.Grid.TableControl; } }
        public GridRowHeights RowHeights { get { return m_RowHeights ?? (m_RowHeights = new GridRowHeights(this)); } }

        /// <summary>The texts of the row's visible cells, tab-separated.</summary>
        internal string GetRowText(int rowIndex)
        {
            var descriptor = m_Table.TableDescriptor;
            int indent = descriptor.GetColumnIndentCount();
            return string.Join("\t", Enumerable.Range(indent, descriptor.VisibleColumns.Count).Select(col => this[rowIndex, col].FormattedText));
        }

        internal void ResizeRowsToFit(GridRangeInfo range)
        {
            var grid = m_Table.Grid;
            using (var graphics = grid.CreateGraphics())
                for (int row = range.Top; row <= range.Bottom && row < m_Table.DisplayElements.Count; row++)
                {
                    if (row < 0) continue;
                    var descriptor = m_Table.TableDescriptor;
                    int indent = descriptor.GetColumnIndentCount();
                    int height = 0;
                    for (int col = indent; col < indent + descriptor.VisibleColumns.Count; col++)
                    {
                        var style = this[row, col];
                        height = Math.Max(height, (int)Math.Ceiling(graphics.MeasureString(style.FormattedText, style.GdipFont).Height) + 4);
                    }
                    grid.SetRowHeight(row, height);
                }
        }
    }

    public partial class GridTable
    {
        internal GridGroupingControl Grid { get { return m_Grid; } }

        /// <summary>Setting it rebuilds the rows from the data source.</summary>
        public bool TableDirty
        {
            get { return m_Dirty; }
            set { if (value) { Invalidate(); m_Grid.RefreshView(); } }
        }

        public int DefaultColumnHeaderRowHeight
        {
            get { return TableDescriptor.TableOptions.ColumnHeaderRowHeight; }
            set { TableDescriptor.TableOptions.ColumnHeaderRowHeight = value; }
        }

        public int DefaultRecordRowHeight
        {
            get { return TableDescriptor.TableOptions.RecordRowHeight; }
            set { TableDescriptor.TableOptions.RecordRowHeight = value; }
        }

        public void ExpandAllGroups()
        {
            var pending = new Stack<Group>(TopLevelGroup.Groups);
            while (pending.Count > 0)
            {
                var group = pending.Pop();
                group.IsExpanded = true;
                foreach (var child in group.Groups) pending.Push(child);
            }
            m_Grid.RefreshView();
        }

        /// <summary>The records ordered by the sorted columns (values compared as numbers, dates or text).</summary>
        private List<Record> SortRecords(List<Record> records)
        {
            var sorted = TableDescriptor.SortedColumns;
            if (sorted.Count == 0)
                return records;
            IOrderedEnumerable<Record> ordered = null;
            foreach (SortColumnDescriptor sort in sorted)
            {
                var column = TableDescriptor.Columns.FindByMappingName(sort.Name) ?? TableDescriptor.Columns[sort.Name];
                string mappingName = column != null ? column.MappingName : sort.Name;
                Func<Record, object> key = record => SortKey(record, mappingName);
                bool descending = sort.SortDirection == ListSortDirection.Descending;
                ordered = ordered == null
                    ? (descending ? records.OrderByDescending(key, ValueComparer.Instance) : records.OrderBy(key, ValueComparer.Instance))
                    : (descending ? ordered.ThenByDescending(key, ValueComparer.Instance) : ordered.ThenBy(key, ValueComparer.Instance));
            }
            return ordered.ToList();
        }

        private object SortKey(Record record, string mappingName)
        {
            var descriptor = TableDescriptor;
            return descriptor.UnboundFields.Contains(mappingName) ? m_Grid.GetUnboundValue(record, descriptor.UnboundFields[mappingName]) : record.GetValue(mappingName);
        }

        private class ValueComparer : IComparer<object>
        {
            public static readonly ValueComparer Instance = new ValueComparer();

            public int Compare(object x, object y)
            {
                if (x == null || y == null) return x == null ? (y == null ? 0 : -1) : 1;
                var comparable = x as IComparable;
                if (comparable != null && x.GetType() == y.GetType())
                    return comparable.CompareTo(y);
                return string.Compare(Convert.ToString(x), Convert.ToString(y), StringComparison.CurrentCultureIgnoreCase);
            }
        }

        private class ReverseComparer : IComparer<string>
        {
            private readonly IComparer<string> m_Inner;
            public ReverseComparer(IComparer<string> inner) { m_Inner = inner; }
            public int Compare(string x, string y) { return m_Inner.Compare(y, x); }
        }
    }

    public partial class GridCurrentCell
    {
        private readonly GridTableControl m_Control;

        internal GridCurrentCell(GridTableControl control, int rowIndex, int colIndex) : this(rowIndex, colIndex) { m_Control = control; }

        public bool HasCurrentCell { get { return RowIndex >= 0 && ColIndex >= 0; } }
        /// <summary>The stand-in's cells are read-only: a cell is never being edited.</summary>
        public bool IsEditing { get { return false; } }

        public bool MoveTo(int rowIndex, int colIndex) { return m_Control != null && m_Control.MoveCurrentCell(rowIndex, colIndex); }

        public bool MoveTo(GridRangeInfo range)
        {
            return MoveTo(range.Top, range.Type == GridRangeInfo.RangeType.Rows && m_Control != null ? m_Control.TableDescriptor.GetColumnIndentCount() : range.Left);
        }
    }

    /// <summary>Where the table control's cells are on the screen.</summary>
    public class GridViewLayout
    {
        private readonly GridTableControl m_Control;
        internal GridViewLayout(GridTableControl control) { m_Control = control; }

        /// <summary>The top-left corner of the cells below the column header.</summary>
        public Point Corner
        {
            get
            {
                var header = m_Control.Table.DisplayElements.FindIndex(element => element.Kind == DisplayElementKind.ColumnHeader);
                var bounds = header >= 0 ? m_Control.GetCellBounds(header, -1) : Rectangle.Empty;
                return new Point(0, bounds.IsEmpty ? 0 : bounds.Bottom);
            }
        }

        public bool IsRowVisible(int rowIndex) { return m_Control.IsVisibleCell(rowIndex, m_Control.TableDescriptor.GetColumnIndentCount()); }

        /// <summary>
        /// Here sizeKind is ignored, and any range gives the bounds of its top row only: the whole
        /// row for a row range, or the top-left cell otherwise. In Syncfusion the rectangle covers
        /// the whole range, and VisibleSize clips it to the part that is shown.
        /// </summary>
        public Rectangle RangeInfoToRectangle(GridRangeInfo range, GridCellSizeKind sizeKind)
        {
            return m_Control.GetCellBounds(range.Top, range.Type == GridRangeInfo.RangeType.Rows ? -1 : range.Left);
        }
    }

    public class GridTableControlEventArgs<T> : EventArgs where T : EventArgs
    {
        public GridTableControlEventArgs(GridTableControl tableControl, T inner) { TableControl = tableControl; Inner = inner; }
        public GridTableControl TableControl { get; private set; }
        public T Inner { get; private set; }
    }

    public class GridTableControlKeyEventArgs : GridTableControlEventArgs<KeyEventArgs>
    {
        public GridTableControlKeyEventArgs(GridTableControl tableControl, KeyEventArgs inner) : base(tableControl, inner) { }
    }

    public class GridTableControlPrepareViewStyleInfoEventArgs : GridTableControlEventArgs<GridPrepareViewStyleInfoEventArgs>
    {
        public GridTableControlPrepareViewStyleInfoEventArgs(GridTableControl tableControl, GridPrepareViewStyleInfoEventArgs inner) : base(tableControl, inner) { }
    }

    public class GridTableControlDrawCellDisplayTextEventArgs : GridTableControlEventArgs<GridDrawCellDisplayTextEventArgs>
    {
        public GridTableControlDrawCellDisplayTextEventArgs(GridTableControl tableControl, GridDrawCellDisplayTextEventArgs inner) : base(tableControl, inner) { }
    }

    public class GridTableControlCellClickEventArgs : GridTableControlEventArgs<GridCellClickEventArgs>
    {
        public GridTableControlCellClickEventArgs(GridTableControl tableControl, GridCellClickEventArgs inner) : base(tableControl, inner) { }
    }

    public class GridTableControlCancelEventArgs : GridTableControlEventArgs<CancelEventArgs>
    {
        public GridTableControlCancelEventArgs(GridTableControl tableControl, CancelEventArgs inner) : base(tableControl, inner) { }
    }

    public partial class GridTableControl
    {
        private GridViewLayout m_ViewLayout;

        public GridTable Table { get { return m_Grid.Table; } }
        public GridTableDescriptor TableDescriptor { get { return m_Grid.TableDescriptor; } }
        public GridGroupingControl GroupingControl { get { return m_Grid; } }
        public GridViewLayout ViewLayout { get { return m_ViewLayout ?? (m_ViewLayout = new GridViewLayout(this)); } }
        public ToolTip CellToolTip { get; } = new ToolTip();

        /// <summary>The rows and columns that hold cells: from the first row to the last, from the row header to the last visible column.</summary>
        public GridRangeInfo GridCellsRange
        {
            get { return GridRangeInfo.Cells(0, 0, Math.Max(0, Table.DisplayElements.Count - 1), TableDescriptor.GetColumnIndentCount() + TableDescriptor.VisibleColumns.Count - 1); }
        }

        public event EventHandler<GridPrepareViewStyleInfoEventArgs> PrepareViewStyleInfo;
        public event EventHandler<GridActivateToolTipEventArgs> ActivateToolTip;

        public GridCurrentCell GetNestedCurrentCell() { return CurrentCell; }

        public int GetColWidth(int colIndex)
        {
            int visible = TableDescriptor.ColIndexToField(colIndex);
            if (visible < 0 || visible >= TableDescriptor.VisibleColumns.Count) return 0;
            var column = TableDescriptor.Columns[TableDescriptor.VisibleColumns[visible].Name];
            return column == null ? 0 : column.Width;
        }

        public int GetRowHeight(int rowIndex) { return m_Grid.GetRowHeight(rowIndex); }

        public bool IsVisibleCell(int rowIndex, int colIndex) { return !GetCellBounds(rowIndex, colIndex).IsEmpty; }

        public void RefreshRange(GridRangeInfo range) { m_Grid.RefreshRows(range.Top, range.Bottom); }

        public Point GridPointToClient(Point screenPoint) { return PointToClient(screenPoint); }

        public bool PointToRowCol(Point point, out int rowIndex, out int colIndex) { return m_Grid.PointToRowCol(point, out rowIndex, out colIndex); }

        public Element PointToNestedDisplayElement(Point point)
        {
            int rowIndex, colIndex;
            return PointToRowCol(point, out rowIndex, out colIndex) ? Table.GetDisplayElementAt(rowIndex) : null;
        }

        /// <summary>The cell's style as it is shown: the table's style after the PrepareViewStyleInfo handlers changed it.</summary>
        public GridTableCellStyleInfo GetTableViewStyleInfo(int rowIndex, int colIndex)
        {
            var style = Table.TableModel[rowIndex, colIndex];
            var inner = new GridPrepareViewStyleInfoEventArgs(rowIndex, colIndex, style);
            PrepareViewStyleInfo?.Invoke(this, inner);
            m_Grid.OnTableControlPrepareViewStyleInfo(new GridTableControlPrepareViewStyleInfoEventArgs(this, inner));
            return style;
        }

        internal Rectangle GetCellBounds(int rowIndex, int colIndex) { return m_Grid.GetCellBounds(rowIndex, colIndex); }

        private readonly Dictionary<GridCellModelBase, GridCellRendererBase> m_Renderers = new Dictionary<GridCellModelBase, GridCellRendererBase>();

        /// <summary>The model's renderer in this control: made once, kept until the control is disposed.</summary>
        internal GridCellRendererBase GetRenderer(GridCellModelBase model)
        {
            GridCellRendererBase renderer;
            if (!m_Renderers.TryGetValue(model, out renderer))
                m_Renderers[model] = renderer = model.CreateRenderer(this);
            return renderer;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var renderer in m_Renderers.Values)
                    renderer.Dispose();
                m_Renderers.Clear();
            }
            base.Dispose(disposing);
        }

        internal bool MoveCurrentCell(int rowIndex, int colIndex) { return m_Grid.MoveCurrentCell(rowIndex, colIndex); }

        internal bool OnActivateToolTip(GridStyleInfo style)
        {
            var e = new GridActivateToolTipEventArgs(style);
            ActivateToolTip?.Invoke(this, e);
            return e.Cancel;
        }
    }

    public partial class GridGroupingControl
    {
        private bool m_ShowGroupDropArea;
        private readonly Dictionary<int, int> m_RowHeights = new Dictionary<int, int>();

        public GridAppearance Appearance { get; } = new GridAppearance();
        public GridGroupDropArea GridGroupDropArea { get; } = new GridGroupDropArea();
        public bool ShowGroupDropArea { get { return m_ShowGroupDropArea; } set { m_ShowGroupDropArea = value; } }
        public bool CacheRecordValues { get; set; } = true;
        public bool InvalidateAllWhenListChanged { get; set; } = true;
        public int UpdateDisplayFrequency { get; set; }
        public bool BindToCurrencyManager { get; set; } = true;
        public bool AllowSetCurrentRecordOnFocus { get; set; }
        public BorderStyle BorderStyle { get; set; }
        public ShowRelationFields ShowRelationFields { get; set; }

        public event EventHandler<GridTableControlKeyEventArgs> TableControlCurrentCellKeyDown;
        public event EventHandler<GridTableControlPrepareViewStyleInfoEventArgs> TableControlPrepareViewStyleInfo;
        public event EventHandler<GridTableControlDrawCellDisplayTextEventArgs> TableControlDrawCellDisplayText;
        public event EventHandler<GridTableControlCellClickEventArgs> TableControlCellClick;
        public event EventHandler<GridTableControlCellClickEventArgs> TableControlCellDoubleClick;
        public event EventHandler<GridTableControlCancelEventArgs> TableControlCurrentCellStartEditing;
        public event EventHandler<FieldValueEventArgs> QueryValue;
        public event EventHandler<GridCellTextEventArgs> QueryCellFormattedText;


        /// <summary>The value of an unbound field, as the QueryValue handlers give it.</summary>
        internal object GetUnboundValue(Record record, FieldDescriptor field)
        {
            var e = new FieldValueEventArgs(record, field, TableDescriptor);
            QueryValue?.Invoke(this, e);
            return e.Value;
        }

        internal void OnTableControlPrepareViewStyleInfo(GridTableControlPrepareViewStyleInfoEventArgs e) { TableControlPrepareViewStyleInfo?.Invoke(this, e); }

        private void OnDataSourceListChanged(object sender, ListChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ListChangedEventHandler(OnDataSourceListChanged), sender, e);
                return;
            }
            Table.Invalidate();
            RefreshView();
        }

        private int RowHeightOf(Element element)
        {
            int rowIndex = element.GetRowIndex();
            int height;
            if (m_RowHeights.TryGetValue(rowIndex, out height)) return height;
            if (element.Kind == DisplayElementKind.ColumnHeader) return TableOptions.ColumnHeaderRowHeight;
            if (element.Kind == DisplayElementKind.Summary) return TableOptions.SummaryRowHeight;
            if (element.Kind == DisplayElementKind.Caption) return TableOptions.CaptionRowHeight;
            return TableOptions.RecordRowHeight;
        }

        internal int GetRowHeight(int rowIndex)
        {
            var element = Table.GetDisplayElementAt(rowIndex);
            return element == null ? 0 : RowHeightOf(element);
        }

        internal void SetRowHeight(int rowIndex, int height)
        {
            int changed = TableModel.OnRowHeightsChanging(rowIndex, height);
            if (changed < 0) return;
            m_RowHeights[rowIndex] = changed;
            if (rowIndex < m_View.Rows.Count) m_View.Rows[rowIndex].Height = Math.Max(2, changed);
            TableModel.OnRowHeightsChanged(rowIndex);
        }

        internal Rectangle GetCellBounds(int rowIndex, int colIndex)
        {
            if (rowIndex < 0 || rowIndex >= m_View.Rows.Count || !m_View.IsHandleCreated) return Rectangle.Empty;
            int viewColumn = colIndex < 0 ? -1 : colIndex - TableDescriptor.GetColumnIndentCount();
            if (viewColumn >= m_View.Columns.Count) return Rectangle.Empty;
            return viewColumn < 0 ? m_View.GetRowDisplayRectangle(rowIndex, false) : m_View.GetCellDisplayRectangle(viewColumn, rowIndex, false);
        }

        internal bool PointToRowCol(Point point, out int rowIndex, out int colIndex)
        {
            var hit = m_View.HitTest(point.X, point.Y);
            rowIndex = hit.RowIndex;
            colIndex = hit.ColumnIndex < 0 ? -1 : hit.ColumnIndex + TableDescriptor.GetColumnIndentCount();
            return hit.RowIndex >= 0 && hit.ColumnIndex >= 0;
        }

        internal void RefreshRows(int top, int bottom)
        {
            for (int row = Math.Max(0, top); row <= bottom && row < m_View.Rows.Count; row++)
                m_View.InvalidateRow(row);
        }

        /// <summary>Makes the cell current and selects its row.</summary>
        internal bool MoveCurrentCell(int rowIndex, int colIndex)
        {
            int viewColumn = colIndex - TableDescriptor.GetColumnIndentCount();
            if (rowIndex < 0 || rowIndex >= m_View.Rows.Count || m_View.Columns.Count == 0)
                return false;
            viewColumn = Math.Max(0, Math.Min(viewColumn, m_View.Columns.Count - 1));
            m_View.CurrentCell = m_View.Rows[rowIndex].Cells[viewColumn];
            m_View.ClearSelection();
            m_View.Rows[rowIndex].Selected = true;
            return true;
        }

        private GridTableCellStyleInfo ViewStyle(int viewRow, int viewColumn)
        {
            return TableControl.GetTableViewStyleInfo(viewRow, TableDescriptor.GetColumnIndentCount() + viewColumn);
        }

        /// <summary>Connects the view's painting, clicks, keys, selection and column changes to the grid's events.</summary>
        private void HookView(DataGridView view)
        {
            view.MultiSelect = true;
            view.ShowCellToolTips = false;
            view.AllowUserToResizeRows = false;

            view.CellFormatting += (sender, e) =>
            {
                if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
                var style = ViewStyle(e.RowIndex, e.ColumnIndex);
                var text = new GridCellTextEventArgs(style.FormattedText, style);
                QueryCellFormattedText?.Invoke(this, text);
                e.Value = text.Text;
                e.CellStyle.BackColor = style.BackColor;
                e.FormattingApplied = true;
            };

            view.CellPainting += (sender, e) =>
            {
                if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
                var style = ViewStyle(e.RowIndex, e.ColumnIndex);
                int colIndex = TableDescriptor.GetColumnIndentCount() + e.ColumnIndex;
                GridCellModelBase model = style.CellModel;
                // Cell models of other libraries (e.g. a plot cell) paint their cells themselves.
                bool custom = model != null && model.GetType().Assembly != typeof(GridGroupingControl).Assembly;
                if (custom)
                {
                    e.PaintBackground(e.CellBounds, (e.State & DataGridViewElementStates.Selected) != 0);
                    TableControl.GetRenderer(model).Draw(e.Graphics, e.CellBounds, e.RowIndex, colIndex, style);
                    e.Handled = true;
                    return;
                }
                e.Paint(e.CellBounds, DataGridViewPaintParts.All & ~DataGridViewPaintParts.ContentForeground);
                var textRectangle = Rectangle.Inflate(e.CellBounds, -2, -2);
                string displayText = Convert.ToString(e.FormattedValue);
                var draw = new GridDrawCellDisplayTextEventArgs(e.Graphics, displayText, textRectangle, style);
                TableControlDrawCellDisplayText?.Invoke(this, new GridTableControlDrawCellDisplayTextEventArgs(TableControl, draw));
                if (!draw.Cancel)
                {
                    if (style.ImageList != null && style.ImageIndex >= 0 && style.ImageIndex < style.ImageList.Images.Count)
                    {
                        var image = style.ImageList.Images[style.ImageIndex];
                        e.Graphics.DrawImage(image, textRectangle.X, textRectangle.Y + (textRectangle.Height - image.Height) / 2);
                        textRectangle = new Rectangle(textRectangle.X + image.Width + 2, textRectangle.Y, Math.Max(0, textRectangle.Width - image.Width - 2), textRectangle.Height);
                    }
                    TextRenderer.DrawText(e.Graphics, draw.DisplayText, e.CellStyle.Font, textRectangle,
                        (e.State & DataGridViewElementStates.Selected) != 0 ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor,
                        TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix |
                        (style.HorizontalAlignment == GridHorizontalAlignment.Right ? TextFormatFlags.Right : style.HorizontalAlignment == GridHorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left));
                }
                e.Handled = true;
            };

            view.CellMouseClick += (sender, e) =>
            {
                if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
                int colIndex = TableDescriptor.GetColumnIndentCount() + e.ColumnIndex;
                var click = new GridCellClickEventArgs(e.RowIndex, colIndex, new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta));
                TableControlCellClick?.Invoke(this, new GridTableControlCellClickEventArgs(TableControl, click));
                if (click.Cancel) return;
                var element = Table.GetDisplayElementAt(e.RowIndex);
                if (e.Button == MouseButtons.Left && element != null && element.Kind == DisplayElementKind.ColumnHeader)
                    SortByColumn(TableDescriptor.VisibleColumns[e.ColumnIndex].Name);
                else if (e.Button == MouseButtons.Left && element is GridCaptionRow && element.ParentGroup != null)
                {
                    element.ParentGroup.IsExpanded = !element.ParentGroup.IsExpanded;
                    RefreshView();
                }
                else
                    MoveCurrentCell(e.RowIndex, colIndex);
            };

            view.CellMouseDoubleClick += (sender, e) =>
            {
                if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
                int colIndex = TableDescriptor.GetColumnIndentCount() + e.ColumnIndex;
                var click = new GridCellClickEventArgs(e.RowIndex, colIndex, new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta));
                TableControlCellDoubleClick?.Invoke(this, new GridTableControlCellClickEventArgs(TableControl, click));
            };

            view.KeyDown += (sender, e) =>
            {
                TableControlCurrentCellKeyDown?.Invoke(this, new GridTableControlKeyEventArgs(TableControl, e));
                if (e.Control && e.KeyCode == Keys.C && TableModel.CutPaste.CanCopy())
                {
                    TableModel.CutPaste.Copy();
                    e.Handled = true;
                }
            };

            view.CellBeginEdit += (sender, e) =>
            {
                var cancel = new CancelEventArgs();
                TableControlCurrentCellStartEditing?.Invoke(this, new GridTableControlCancelEventArgs(TableControl, cancel));
                e.Cancel = cancel.Cancel || !TableDescriptor.AllowEdit;
            };

            view.CellToolTipTextNeeded += (sender, e) =>
            {
                if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
                var style = ViewStyle(e.RowIndex, e.ColumnIndex);
                if (!TableControl.OnActivateToolTip(style))
                    e.ToolTipText = style.CellTipText;
            };

            view.SelectionChanged += (sender, e) =>
            {
                if (m_Refreshing) return;
                var rows = view.SelectedRows.Cast<DataGridViewRow>().Select(row => row.Index).OrderBy(index => index).ToList();
                var selections = TableModel.Selections;
                var clickRange = view.CurrentCell == null ? null : GridRangeInfo.Row(view.CurrentCell.RowIndex);
                if (!TableModel.OnSelectionChanging(clickRange))
                    return;
                selections.Clear();
                Table.SelectedRecords.Clear();
                foreach (int row in rows)
                {
                    var element = Table.GetDisplayElementAt(row);
                    if (element == null || element.GetRecord() == null) continue;
                    selections.Add(GridRangeInfo.Row(row));
                    Table.SelectedRecords.Add(element.GetRecord());
                }
            };

            view.ColumnWidthChanged += (sender, e) =>
            {
                if (m_Refreshing) return;
                var column = TableDescriptor.Columns[TableDescriptor.VisibleColumns[e.Column.Index].Name];
                if (column != null) column.Width = e.Column.Width;
                TableModel.OnColWidthsChanged(TableDescriptor.GetColumnIndentCount() + e.Column.Index);
            };
        }

        /// <summary>A click on a column header sorts by it: ascending first, then the other way.</summary>
        private void SortByColumn(string name)
        {
            var column = TableDescriptor.Columns[name];
            if (column == null || !column.AllowSort) return;
            var current = TableDescriptor.SortedColumns.FirstOrDefault(sort => sort.Name == name);
            var direction = current != null && current.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            BeginUpdate();
            if (!TableOptions.AllowMultiColumnSort || current != null)
                TableDescriptor.SortedColumns.Clear();
            TableDescriptor.SortedColumns.Add(new SortColumnDescriptor(name, direction));
            EndUpdate(true);
        }
    }
}
