// Stand-in for the Syncfusion grouping grid (Syncfusion.Windows.Forms.Grid.Grouping): the table
// descriptor names the columns, grouped columns and summary rows; the table builds its rows from
// the data source; the control shows them in a plain DataGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Collections.BinaryTree;
using Syncfusion.Collections;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;

namespace Syncfusion.Windows.Forms.Grid.Grouping
{
    public enum GridTableCellType { AnyCell, RecordFieldCell, ColumnHeaderCell, GroupCaptionCell, SummaryFieldCell, SummaryRowHeaderCell, EmptyCell, AlternateRecordFieldCell, RecordRowHeaderCell, RecordPreviewCell }

    /// <summary>A collection that tells its owner when it changes.</summary>
    public class DescriptorCollection<T> : Collection<T>
    {
        public event ListPropertyChangedEventHandler Changed;
        private void OnChanged() { Changed?.Invoke(this, new ListPropertyChangedEventArgs()); }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); OnChanged(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); OnChanged(); }
        protected override void SetItem(int index, T item) { base.SetItem(index, item); OnChanged(); }
        protected override void ClearItems() { base.ClearItems(); OnChanged(); }
        public void AddRange(IEnumerable<T> items) { foreach (T item in items) Add(item); }
    }

    public partial class GridTableCellStyleInfoIdentity : GridStyleInfoIdentityBase
    {
        internal GridTableCellStyleInfoIdentity(int rowIndex, int colIndex, Element displayElement, GridTableCellType cellType)
            : base(rowIndex, colIndex)
        {
            DisplayElement = displayElement; TableCellType = cellType;
        }

        public Element DisplayElement { get; }
        public GridTableCellType TableCellType { get; }
    }

    public partial class GridTableCellStyleInfo : GridStyleInfo
    {
        public new GridTableCellStyleInfoIdentity CellIdentity { get { return Identity as GridTableCellStyleInfoIdentity; } internal set { Identity = value; } }
        public GridTableCellStyleInfoIdentity TableCellIdentity { get { return CellIdentity; } }
    }

    public class GridTableCellStyleInfoEventArgs : EventArgs
    {
        public GridTableCellStyleInfoEventArgs(GridTableCellStyleInfo style) { Style = style; }
        public GridTableCellStyleInfo Style { get; }
        public GridTableCellStyleInfoIdentity TableCellIdentity { get { return Style.CellIdentity; } }
    }

    public delegate void GridTableCellStyleInfoEventHandler(object sender, GridTableCellStyleInfoEventArgs e);

    public class GridQueryCustomSummaryEventArgs : EventArgs
    {
        public GridQueryCustomSummaryEventArgs(SummaryDescriptor summaryDescriptor) { SummaryDescriptor = summaryDescriptor; }
        public SummaryDescriptor SummaryDescriptor { get; }
    }

    public delegate void GridQueryCustomSummaryEventHandler(object sender, GridQueryCustomSummaryEventArgs e);

    /// <summary>The cell styles of one kind of grid row.</summary>
    public partial class GridAppearance
    {
        public GridTableCellStyleInfo AnyCell { get; } = new GridTableCellStyleInfo();
        public GridTableCellStyleInfo AnyRecordFieldCell { get; } = new GridTableCellStyleInfo();
        public GridTableCellStyleInfo ColumnHeaderCell { get; } = new GridTableCellStyleInfo();
        public GridTableCellStyleInfo GroupCaptionCell { get; } = new GridTableCellStyleInfo();
        public GridTableCellStyleInfo EmptyCell { get; } = new GridTableCellStyleInfo();
        public GridTableCellStyleInfo AnySummaryCell { get; } = new GridTableCellStyleInfo();
        public GridTableCellStyleInfo SummaryRowHeaderCell { get; } = new GridTableCellStyleInfo();
        public GridTableCellStyleInfo RowHeaderCell { get; } = new GridTableCellStyleInfo();
    }

    public partial class GridTableOptionsStyleInfo
    {
        public int RecordRowHeight { get; set; } = 20;
        public int SummaryRowHeight { get; set; } = 20;
        public int ColumnHeaderRowHeight { get; set; } = 22;
        public int CaptionRowHeight { get; set; } = 22;
        public int RowHeaderWidth { get; set; } = 20;
        public int DefaultColumnWidth { get; set; } = 100;
        public GridSelectionFlags AllowSelection { get; set; } = GridSelectionFlags.Any;
        public SelectionMode ListBoxSelectionMode { get; set; } = SelectionMode.None;
        public GridListBoxSelectionCurrentCellOptions ListBoxSelectionCurrentCellOptions { get; set; }
    }

    public partial class GridGroupOptionsStyleInfo
    {
        public string CaptionText { get; set; } = "{CategoryCaption}: {Category} - {RecordCount} Items";
        public bool ShowCaption { get; set; } = true;
        public bool ShowSummaries { get; set; } = true;
        public bool ShowAddNewRecordBeforeDetails { get; set; }
    }

    public interface IGridGroupOptionsSource
    {
        GridGroupOptionsStyleInfo GroupOptions { get; }
    }

    public class GridGroup : Group, IGridGroupOptionsSource
    {
        internal GridGroupingControl Grid { get; set; }

        /// <summary>The top-level group follows the control's top-level options, others its child group options.</summary>
        public GridGroupOptionsStyleInfo GroupOptions
        {
            get { return GroupLevel == 0 ? Grid.TopLevelGroupOptions : Grid.ChildGroupOptions; }
        }
    }

    public partial class GridColumnDescriptor
    {
        public GridColumnDescriptor(string name) : this(name, name) { }
        public GridColumnDescriptor(string name, string mappingName) : this(name, mappingName, name) { }
        public GridColumnDescriptor(string name, string mappingName, string headerText)
        {
            Name = name; MappingName = mappingName; HeaderText = headerText;
        }

        public string Name { get; set; }
        public string MappingName { get; set; }
        public string HeaderText { get; set; }
        public int Width { get; set; } = 80;
        public bool ReadOnly { get; set; }
        public bool AllowFilter { get; set; }
        public GridAppearance Appearance { get; } = new GridAppearance();
    }

    public partial class GridColumnDescriptorCollection : DescriptorCollection<GridColumnDescriptor>
    {
        public GridColumnDescriptor this[string name]
        {
            get { return this.FirstOrDefault(column => string.Equals(column.Name, name, StringComparison.Ordinal)); }
        }

        public GridColumnDescriptor FindByMappingName(string mappingName)
        {
            return this.FirstOrDefault(column => string.Equals(column.MappingName, mappingName, StringComparison.Ordinal));
        }

        public bool Contains(string name) { return this[name] != null; }
        public void Remove(string name) { GridColumnDescriptor column = this[name]; if (column != null) Remove(column); }
    }

    public class GridVisibleColumnDescriptor
    {
        public GridVisibleColumnDescriptor(string name) { Name = name; }
        public string Name { get; set; }
    }

    public partial class GridVisibleColumnDescriptorCollection : DescriptorCollection<GridVisibleColumnDescriptor>
    {
        public GridVisibleColumnDescriptor Add(string name)
        {
            var column = new GridVisibleColumnDescriptor(name);
            Add(column);
            return column;
        }

        public void Insert(int index, string name) { Insert(index, new GridVisibleColumnDescriptor(name)); }
        public int IndexOf(string name) { return this.ToList().FindIndex(column => column.Name == name); }
        public bool Contains(string name) { return IndexOf(name) >= 0; }
        public void Remove(string name) { int index = IndexOf(name); if (index >= 0) RemoveAt(index); }
    }

    public partial class SortColumnDescriptor
    {
        public SortColumnDescriptor(string name) { Name = name; }
        public string Name { get; set; }
    }

    public partial class SortColumnDescriptorCollection : DescriptorCollection<SortColumnDescriptor>
    {
        public void Add(string name) { Add(new SortColumnDescriptor(name)); }
    }

    /// <summary>One summary of a summary row: its Format names the summary values, e.g. "{Sum:0.00}".</summary>
    public class GridSummaryColumnDescriptor : SummaryDescriptor
    {
        public GridSummaryColumnDescriptor() { }
        public GridSummaryColumnDescriptor(string name, SummaryType summaryType, string dataMember, string format)
        {
            Name = name; SummaryType = summaryType; DataMember = dataMember; Format = format;
        }

        public string DisplayColumn { get; set; } = string.Empty;
        public string Format { get; set; } = string.Empty;
        public GridAppearance Appearance { get; } = new GridAppearance();
        internal int SummaryIndex { get; set; } = -1;

        public int GetSummaryIndex() { return SummaryIndex; }

        public string GetDisplayText(ITreeTableSummary summary)
        {
            string format = Format.Length > 0 ? Format : (SummaryType == SummaryType.Count ? "{Count}" : "{Sum}");
            return FormatSummary(summary, format);
        }

        /// <summary>The summary's text for the group the summary row belongs to.</summary>
        public string GetDisplayText(Table table, GridSummaryRow summaryRow)
        {
            ITreeTableSummary[] summaries = summaryRow.ParentGroup.GetSummaries(table);
            return GetDisplayText(summaries[GetSummaryIndex()]);
        }
    }

    public class GridSummaryColumnDescriptorCollection : DescriptorCollection<GridSummaryColumnDescriptor>
    {
        public GridSummaryColumnDescriptor this[string name]
        {
            get { return this.FirstOrDefault(column => string.Equals(column.Name, name, StringComparison.Ordinal)); }
        }

        public bool Contains(string name) { return this[name] != null; }
    }

    public class GridSummaryRowDescriptor : IDisposable
    {
        public GridSummaryRowDescriptor() : this(string.Empty) { }
        public GridSummaryRowDescriptor(string name) : this(name, string.Empty) { }
        public GridSummaryRowDescriptor(string name, string title) { Name = name; Title = title; }

        public string Name { get; set; }
        public string Title { get; set; }
        public GridSummaryColumnDescriptorCollection SummaryColumns { get; } = new GridSummaryColumnDescriptorCollection();
        public GridAppearance Appearance { get; } = new GridAppearance();
        public void Dispose() { }
    }

    public class GridSummaryRowDescriptorCollection : DescriptorCollection<GridSummaryRowDescriptor>
    {
        public int IndexOf(string name) { return this.ToList().FindIndex(row => string.Equals(row.Name, name, StringComparison.Ordinal)); }
    }

    public class GridRelationDescriptor
    {
        public string ChildTableName { get; set; } = string.Empty;
        public RelationKind RelationKind { get; set; }
    }

    public class GridRelationDescriptorCollection : DescriptorCollection<GridRelationDescriptor> { }

    public partial class GridTableDescriptor : TableDescriptor
    {
        public GridTableDescriptor()
        {
            Columns.Changed += (sender, e) => VisibleColumns.Follow(Columns);
            Columns.Changed += (sender, e) => OnChanged();
            VisibleColumns.Changed += (sender, e) => OnChanged();
            GroupedColumns.Changed += (sender, e) => OnChanged();
            SummaryRows.Changed += (sender, e) => OnChanged();
        }

        public GridColumnDescriptorCollection Columns { get; } = new GridColumnDescriptorCollection();
        public GridVisibleColumnDescriptorCollection VisibleColumns { get; } = new GridVisibleColumnDescriptorCollection();
        public SortColumnDescriptorCollection GroupedColumns { get; } = new SortColumnDescriptorCollection();
        public GridSummaryRowDescriptorCollection SummaryRows { get; } = new GridSummaryRowDescriptorCollection();
        public GridRelationDescriptorCollection Relations { get; } = new GridRelationDescriptorCollection();
        public GridTableOptionsStyleInfo TableOptions { get; } = new GridTableOptionsStyleInfo();
        public GridAppearance Appearance { get; } = new GridAppearance();
        public FieldDescriptorCollection UnboundFields { get; } = new FieldDescriptorCollection();
        /// <summary>The name of the last column that stays in place when the grid scrolls sideways; empty for none.</summary>
        public string FrozenColumn { get; set; } = string.Empty;
        /// <summary>
        /// AllowEdit, AllowNew and AllowRemove are only kept in this stub. The view is built
        /// read-only and never adds or deletes rows. In Syncfusion, these flags decide whether the
        /// user may edit, add and remove records.
        /// </summary>
        public bool AllowEdit { get; set; } = true;
        public bool AllowNew { get; set; } = true;
        public bool AllowRemove { get; set; } = true;
        public bool ForceEmptyColumns { get; set; }

        /// <summary>The index among the visible columns of grid column <paramref name="colIndex"/> (counted with the indent columns); -1 outside them.</summary>
        public int ColIndexToField(int colIndex)
        {
            int index = colIndex - GetColumnIndentCount();
            return index >= 0 && index < VisibleColumns.Count ? index : -1;
        }

        /// <summary>The grid columns before the first visible column: the row header and one per grouping level.</summary>
        public int GetColumnIndentCount() { return 1 + GroupedColumns.Count; }

        protected internal override IList<SummaryDescriptor> GetSummaryDescriptors()
        {
            var descriptors = new List<SummaryDescriptor>();
            foreach (GridSummaryRowDescriptor row in SummaryRows)
                foreach (GridSummaryColumnDescriptor column in row.SummaryColumns)
                {
                    column.SummaryIndex = descriptors.Count;
                    descriptors.Add(column);
                }
            return descriptors;
        }
    }

    public class GridColumnHeaderSection : Element
    {
        public override DisplayElementKind Kind { get { return DisplayElementKind.ColumnHeader; } }
    }

    public class GridColumnHeaderRow : Element
    {
        public GridColumnHeaderRow(GridColumnHeaderSection section)
        {
            ParentTable = section?.ParentTable;
            ParentGroup = section?.ParentGroup;
        }

        public override DisplayElementKind Kind { get { return DisplayElementKind.ColumnHeader; } }
        public new GridTableDescriptor ParentTableDescriptor { get { return (GridTableDescriptor)base.ParentTableDescriptor; } }
        public GridAppearance Appearance { get { return ParentTableDescriptor.Appearance; } }
    }

    public class GridCaptionSection : Element
    {
        public override DisplayElementKind Kind { get { return DisplayElementKind.Caption; } }
    }

    public class GridCaptionRow : Element
    {
        public GridCaptionRow(GridCaptionSection section)
        {
            ParentTable = section?.ParentTable;
            ParentGroup = section?.ParentGroup;
        }

        public override DisplayElementKind Kind { get { return DisplayElementKind.Caption; } }
        public new GridTableDescriptor ParentTableDescriptor { get { return (GridTableDescriptor)base.ParentTableDescriptor; } }
        public GridAppearance Appearance { get { return ParentTableDescriptor.Appearance; } }
    }

    public class GridSummaryRow : Element
    {
        internal GridSummaryRow(Table table, Group group, GridSummaryRowDescriptor descriptor)
        {
            ParentTable = table; ParentGroup = group; SummaryRowDescriptor = descriptor;
        }

        public override DisplayElementKind Kind { get { return DisplayElementKind.Summary; } }
        public GridSummaryRowDescriptor SummaryRowDescriptor { get; }
        public new GridTableDescriptor ParentTableDescriptor { get { return (GridTableDescriptor)base.ParentTableDescriptor; } }
    }

    public class GridEmptySection : Element
    {
        public override DisplayElementKind Kind { get { return DisplayElementKind.EmptySection; } }
        public GridAppearance Appearance { get { return ((GridTableDescriptor)ParentTableDescriptor).Appearance; } }
    }

    public class GridRecordRow : RecordRow
    {
        public GridRecordRow(RecordRowsPart part) : base(part) { }
    }

    public class GridNestedTable : NestedTable { }

    /// <summary>The cell styles of the shown rows: row 0 is the first shown element, column 0 the row header.</summary>
    public partial class GridCurrentCell
    {
        internal GridCurrentCell(int rowIndex, int colIndex) { RowIndex = rowIndex; ColIndex = colIndex; }
        public int RowIndex { get; }
        public int ColIndex { get; }
    }

    /// <summary>The column widths of a grid; ResizeToFit sizes the shown columns to their content.</summary>
    public class GridColWidths
    {
        private readonly GridTable m_Table;
        internal GridColWidths(GridTable table) { m_Table = table; }

        /// <summary>
        /// The range and options arguments are ignored here: every column of the plain view is
        /// sized to the content of all its cells. Syncfusion fits only the columns within the given
        /// range, in the way the options ask.
        /// </summary>
        public void ResizeToFit(GridRangeInfo range, GridResizeToFitOptions options)
        {
            m_Table.ResizeColumnsToFit();
        }
    }

    public partial class GridTableModel : GridModel
    {
        private readonly GridTable m_Table;

        internal GridTableModel(GridTable table) { m_Table = table; ColWidths = new GridColWidths(table); }

        public GridColWidths ColWidths { get; }

        public GridTableCellStyleInfo this[int rowIndex, int colIndex]
        {
            get { return m_Table.GetCellStyle(m_Table.GetDisplayElementAt(rowIndex), rowIndex, colIndex); }
        }
    }

    public partial class GridTable : Table
    {
        private readonly GridGroupingControl m_Grid;
        private bool m_Dirty = true;

        internal GridTable(GridGroupingControl grid)
        {
            m_Grid = grid;
            ParentTable = this;
            TableModel = new GridTableModel(this);
            grid.TableDescriptor.Changed += (sender, e) => Invalidate();
        }

        protected override TableDescriptor GetTableDescriptor() { return m_Grid.TableDescriptor; }
        internal void ResizeColumnsToFit() { m_Grid.ResizeColumnsToFit(); }
        public new GridTableDescriptor TableDescriptor { get { return m_Grid.TableDescriptor; } }
        private GridTableDescriptor GridTableDescriptor { get { return m_Grid.TableDescriptor; } }
        public GridTableModel TableModel { get; }
        public List<GridTable> RelatedTables { get; } = new List<GridTable>();

        internal bool Building { get; private set; }

        internal void Invalidate()
        {
            if (Building) return;
            m_Dirty = true;
            ResetDisplay();
        }

        public GridTableCellStyleInfo GetTableCellStyle(Record record, GridColumnDescriptor column)
        {
            Element element = record.GetRecordDisplayElement();
            int colIndex = GridTableDescriptor.GetColumnIndentCount() + GridTableDescriptor.VisibleColumns.IndexOf(column.Name);
            return GetCellStyle(element, element.GetRowIndex(), colIndex);
        }

        public GridTableCellStyleInfo GetTableCellStyle(Element element, string fieldName)
        {
            GridColumnDescriptor column = GridTableDescriptor.Columns.FindByMappingName(fieldName) ?? GridTableDescriptor.Columns[fieldName];
            int visibleIndex = column == null ? -1 : GridTableDescriptor.VisibleColumns.IndexOf(column.Name);
            return GetCellStyle(element, element.GetRowIndex(), GridTableDescriptor.GetColumnIndentCount() + visibleIndex);
        }

        public GridTableCellStyleInfo GetTableCellStyle(int rowIndex, int colIndex)
        {
            return TableModel[rowIndex, colIndex];
        }

        /// <summary>The style of one cell: the appearance of its row kind and column, with the cell's value.</summary>
        internal GridTableCellStyleInfo GetCellStyle(Element element, int rowIndex, int colIndex)
        {
            GridTableDescriptor descriptor = GridTableDescriptor;
            var style = new GridTableCellStyleInfo();
            int visibleIndex = colIndex - descriptor.GetColumnIndentCount();
            GridColumnDescriptor column = visibleIndex >= 0 && visibleIndex < descriptor.VisibleColumns.Count
                ? descriptor.Columns[descriptor.VisibleColumns[visibleIndex].Name] : null;
            GridTableCellType cellType = GridTableCellType.EmptyCell;
            style.CopyFrom(descriptor.Appearance.AnyCell);

            if (element is RecordRow && column != null)
            {
                cellType = GridTableCellType.RecordFieldCell;
                style.CopyFrom(descriptor.Appearance.AnyRecordFieldCell);
                style.CopyFrom(column.Appearance.AnyRecordFieldCell);
                FieldDescriptor field = descriptor.Fields[column.MappingName];
                if (descriptor.UnboundFields.Contains(column.MappingName))
                    style.CellValue = m_Grid.GetUnboundValue(element.GetRecord(), descriptor.UnboundFields[column.MappingName]);
                else if (field != null)
                    style.CellValue = element.GetRecord().GetValue(field);
                else
                    style.CellValue = element.GetRecord().GetValue(column.MappingName);
            }
            else if (element is GridSummaryRow summaryRow && column != null)
            {
                cellType = GridTableCellType.SummaryFieldCell;
                style.CopyFrom(descriptor.Appearance.AnySummaryCell);
                style.CopyFrom(column.Appearance.AnySummaryCell);
                GridSummaryColumnDescriptor summaryColumn = summaryRow.SummaryRowDescriptor.SummaryColumns
                    .FirstOrDefault(item => item.Name.EndsWith(column.Name, StringComparison.Ordinal));
                style.Text = summaryColumn == null ? string.Empty : summaryColumn.GetDisplayText(this, summaryRow);
            }
            else if (element is GridColumnHeaderRow && column != null)
            {
                cellType = GridTableCellType.ColumnHeaderCell;
                style.CopyFrom(descriptor.Appearance.ColumnHeaderCell);
                style.CopyFrom(column.Appearance.ColumnHeaderCell);
                style.Text = column.HeaderText;
            }
            else if (element is GridCaptionRow)
            {
                cellType = GridTableCellType.GroupCaptionCell;
                style.CopyFrom(descriptor.Appearance.GroupCaptionCell);
            }

            GridCellModelBase cellModel;
            TableModel.CellModels.TryGetValue(style.CellType, out cellModel);
            style.CellModel = cellModel;
            style.CellIdentity = new GridTableCellStyleInfoIdentity(rowIndex, colIndex, element, cellType) { Column = column };
            m_Grid.RaiseQueryCellStyleInfo(style);
            return style;
        }

        protected override void EnsureBuilt()
        {
            if (!m_Dirty) return;
            m_Dirty = false;
            Building = true;
            try { Build(); }
            finally { Building = false; }
        }

        /// <summary>Reads the records from the data source and lays out the rows: top caption, column header, groups, summaries.</summary>
        private void Build()
        {
            GridTableDescriptor descriptor = GridTableDescriptor;
            IList list = m_Grid.GetDataList();
            ResetDisplay();

            // Fields, columns and visible columns default to the data objects' properties.
            if (descriptor.Fields.Count == 0 && list.Count > 0)
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(list[0]))
                    descriptor.Fields.Add(property.Name);
            if (descriptor.Columns.Count == 0)
                foreach (FieldDescriptor field in descriptor.Fields)
                    descriptor.Columns.Add(new GridColumnDescriptor(field.Name, field.MappingName, field.Name));
            if (descriptor.VisibleColumns.Count == 0)
                foreach (GridColumnDescriptor column in descriptor.Columns)
                    descriptor.VisibleColumns.Add(column.Name);

            Dictionary<string, bool> expandedStates = CollectExpandedStates(BuiltTopLevelGroup);
            BuiltRecords = new List<Record>();
            var top = new GridGroup { Grid = m_Grid, Name = string.Empty, GroupLevel = 0, ParentTable = this };
            foreach (object data in list)
                BuiltRecords.Add(new Record(this, data));
            BuiltUnsortedRecords = BuiltRecords.ToList();
            BuiltRecords = SortRecords(BuiltRecords);
            FillGroup(top, BuiltRecords, 0, expandedStates);
            BuiltTopLevelGroup = top;

            var elements = new List<Element>();
            if (m_Grid.TopLevelGroupOptions.ShowCaption)
                elements.Add(new GridCaptionRow(new GridCaptionSection { ParentTable = this, ParentGroup = top }));
            elements.Add(new GridColumnHeaderRow(new GridColumnHeaderSection { ParentTable = this, ParentGroup = top }));
            AddGroupElements(top, elements);
            BuiltElements = elements;
            foreach (SummaryDescriptor summary in descriptor.GetSummaryDescriptors())
                if (summary.SummaryType == SummaryType.UserDefinedSummary)
                    m_Grid.RaiseQueryCustomSummary(summary);
        }

        private void FillGroup(Group group, List<Record> records, int level, Dictionary<string, bool> expandedStates)
        {
            GridTableDescriptor descriptor = GridTableDescriptor;
            if (level >= descriptor.GroupedColumns.Count)
            {
                foreach (Record record in records)
                {
                    record.ParentGroup = group;
                    record.DisplayElement = new GridRecordRow(new RecordRowsPart(record));
                    group.Records.Add(record);
                }
                return;
            }

            string groupedColumn = descriptor.GroupedColumns[level].Name;
            GridColumnDescriptor column = descriptor.Columns[groupedColumn] ?? descriptor.Columns.FindByMappingName(groupedColumn);
            string mappingName = column != null ? column.MappingName : groupedColumn;
            foreach (IGrouping<string, Record> categoryRecords in records
                         .GroupBy(record => Convert.ToString(record.GetValue(mappingName)))
                         .OrderBy(item => item.Key, descriptor.GroupedColumns[level].SortDirection == ListSortDirection.Descending
                             ? new ReverseComparer(StringComparer.CurrentCulture) : StringComparer.CurrentCulture))
            {
                var child = new GridGroup
                {
                    Grid = m_Grid, Name = mappingName, GroupLevel = level + 1, ParentGroup = group, ParentTable = this,
                    Category = categoryRecords.First().GetValue(mappingName)
                };
                bool expanded;
                if (expandedStates.TryGetValue(GroupKey(child), out expanded))
                    child.IsExpanded = expanded;
                group.Groups.Add(child);
                FillGroup(child, categoryRecords.ToList(), level + 1, expandedStates);
            }
        }

        private void AddGroupElements(Group group, List<Element> elements)
        {
            int start = elements.Count;
            foreach (Group child in group.Groups)
            {
                if (m_Grid.ChildGroupOptions.ShowCaption)
                    elements.Add(new GridCaptionRow(new GridCaptionSection { ParentTable = this, ParentGroup = child }));
                AddGroupElements(child, elements);
            }
            foreach (Record record in group.Records)
                elements.Add(record.DisplayElement);
            GridGroupOptionsStyleInfo options = group.GroupLevel == 0 ? m_Grid.TopLevelGroupOptions : m_Grid.ChildGroupOptions;
            if (options.ShowSummaries)
                foreach (GridSummaryRowDescriptor summaryRow in GridTableDescriptor.SummaryRows)
                    elements.Add(new GridSummaryRow(this, group, summaryRow));
            group.Elements.AddRange(elements.Skip(start));
        }

        private static string GroupKey(Group group)
        {
            return group.ParentGroup == null ? string.Empty : GroupKey(group.ParentGroup) + "/" + group.Name + "=" + Convert.ToString(group.Category);
        }

        private static Dictionary<string, bool> CollectExpandedStates(Group group)
        {
            var states = new Dictionary<string, bool>();
            if (group == null) return states;
            var pending = new Stack<Group>(group.Groups);
            while (pending.Count > 0)
            {
                Group current = pending.Pop();
                states[GroupKey(current)] = current.IsExpanded;
                foreach (Group child in current.Groups) pending.Push(child);
            }
            return states;
        }
    }

    public partial class GridTableControl : GridControlBase
    {
        private readonly GridGroupingControl m_Grid;
        internal GridTableControl(GridGroupingControl grid) { m_Grid = grid; }

        public GridModelSelections Selections { get { return m_Grid.Table.TableModel.Selections; } }
        public bool WantEnterKey { get; set; } = true;
        public bool WantEscapeKey { get; set; } = true;

        /// <summary>The cell the user stands on (grid column index counted with the indent columns).</summary>
        public GridCurrentCell CurrentCell { get { return new GridCurrentCell(this, m_Grid.CurrentRowIndex, m_Grid.CurrentColIndex); } }
        public GridTableModel Model { get { return m_Grid.Table.TableModel; } }

        /// <summary>The renderer of the cell's type (e.g. one that draws an image).</summary>
        public GridCellRendererBase GetCellRenderer(int rowIndex, int colIndex)
        {
            GridCellModelBase model = m_Grid.Table.TableModel[rowIndex, colIndex].CellModel;
            return model == null ? null : GetRenderer(model);
        }
    }

    /// <summary>
    /// A grouping grid: shows the records of its data source in the columns its table descriptor
    /// names, grouped, with summaries, in a read-only DataGridView (one grid row per shown element).
    /// </summary>
    public partial class GridGroupingControl : UserControl, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }

        private object m_DataSource;
        private GridTable m_Table;
        private int m_UpdateDepth;
        private bool m_Refreshing;
        private readonly DataGridView m_View;

        public GridGroupingControl()
        {
            TableDescriptor = new GridTableDescriptor();
            TableControl = new GridTableControl(this);
            m_View = new DataGridView
            {
                Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
                RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect
            };
            TableControl.Dock = DockStyle.Fill;
            TableControl.Controls.Add(m_View);
            Controls.Add(TableControl);
            HookView(m_View);
            // The view selects its first row when it is shown; the grid's own selection is shown instead.
            m_View.HandleCreated += (sender, e) => m_View.BeginInvoke(() => { if (m_Table != null) ShowSelection(); });
            TableDescriptor.Changed += (sender, e) => RefreshView();
            m_View.SelectionChanged += OnViewSelectionChanged;
        }

        public GridTableDescriptor TableDescriptor { get; }
        public GridTableControl TableControl { get; }
        public GridGroupOptionsStyleInfo TopLevelGroupOptions { get; } = new GridGroupOptionsStyleInfo { CaptionText = "{RecordCount} Items" };
        public GridGroupOptionsStyleInfo ChildGroupOptions { get; } = new GridGroupOptionsStyleInfo();
        public GridTableOptionsStyleInfo TableOptions { get { return TableDescriptor.TableOptions; } }
        public GridGroupOptionsStyleInfo NestedTableGroupOptions { get; } = new GridGroupOptionsStyleInfo();
        public bool WantTabKey { get; set; } = true;
        /// <summary>
        /// Only kept in this stub. Build reads one flat list from the data source and never fills
        /// Relations or RelatedTables. Syncfusion, with this option on, creates relations and
        /// nested tables from the relations of the data source.
        /// </summary>
        public bool AutoPopulateRelations { get; set; } = true;
        public bool ShowNestedPropertiesFields { get; set; } = true;
        public bool IsDynamicData { get; set; }
        public string VersionInfo { get; set; }
        /// <summary>
        /// These look settings are only kept in this stub. The DataGridView draws with its own
        /// look. Syncfusion applies the chosen scroll bar and grid visual styles when it draws.
        /// </summary>
        public OfficeScrollBars GridOfficeScrollBars { get; set; }
        public GridVisualStyles GridVisualStyles { get; set; }
        public bool Office2007ScrollBars { get; set; }
        public Office2007ColorScheme Office2007ScrollBarsColorScheme { get; set; }

        internal int CurrentRowIndex { get { return m_View.CurrentCell == null ? -1 : m_View.CurrentCell.RowIndex; } }
        internal int CurrentColIndex
        {
            get { return m_View.CurrentCell == null ? -1 : TableDescriptor.GetColumnIndentCount() + m_View.CurrentCell.ColumnIndex; }
        }

        internal void ResizeColumnsToFit()
        {
            m_View.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        /// <summary>With list-box selection on, the rows the user selects are the table's selected records.</summary>
        private void OnViewSelectionChanged(object sender, EventArgs e)
        {
            if (m_Refreshing || TableOptions.ListBoxSelectionMode == SelectionMode.None || m_Table == null) return;
            Table.SelectedRecords.Clear();
            foreach (DataGridViewRow row in m_View.SelectedRows)
            {
                Record record = row.Tag as Record;
                if (record != null) Table.SelectedRecords.Add(record);
            }
        }
        public GridTableModel TableModel { get { return Table.TableModel; } }
        public event GridTableCellStyleInfoEventHandler QueryCellStyleInfo;

        public GridTable Table
        {
            get { return m_Table ?? (m_Table = new GridTable(this)); }
        }

        public object DataSource
        {
            get { return m_DataSource; }
            set
            {
                var oldList = m_DataSource as IBindingList;
                if (oldList != null) oldList.ListChanged -= OnDataSourceListChanged;
                m_DataSource = value;
                var newList = m_DataSource as IBindingList;
                if (newList != null) newList.ListChanged += OnDataSourceListChanged;
                Table.Invalidate();
                RefreshView();
            }
        }

        internal IList GetDataList()
        {
            IListSource source = m_DataSource as IListSource;
            if (source != null) return source.GetList();
            IList list = m_DataSource as IList;
            if (list != null) return list;
            IEnumerable enumerable = m_DataSource as IEnumerable;
            return enumerable != null ? enumerable.Cast<object>().ToList() : new List<object>();
        }

        /// <summary>Asked for each user-defined summary when the table is built, so the handler can set its CreateSummaryMethod.</summary>
        public event GridQueryCustomSummaryEventHandler QueryCustomSummary;

        internal void RaiseQueryCustomSummary(SummaryDescriptor summary)
        {
            QueryCustomSummary?.Invoke(this, new GridQueryCustomSummaryEventArgs(summary));
        }

        internal void RaiseQueryCellStyleInfo(GridTableCellStyleInfo style)
        {
            QueryCellStyleInfo?.Invoke(this, new GridTableCellStyleInfoEventArgs(style));
        }

        public void BeginUpdate() { m_UpdateDepth++; }

        public void EndUpdate(bool refresh)
        {
            if (m_UpdateDepth > 0) m_UpdateDepth--;
            if (refresh) RefreshView();
        }

        /// <summary>Fills the view from the shown elements: captions, header, records and summaries.</summary>
        internal void RefreshView()
        {
            if (m_UpdateDepth > 0 || m_Table == null || m_Table.Building) return;
            m_Refreshing = true;
            try { FillView(); }
            finally { m_Refreshing = false; }
        }

        private void FillView()
        {
            GridTableDescriptor descriptor = TableDescriptor;
            List<Element> shown = Table.DisplayElements;
            m_View.Rows.Clear();
            m_View.Columns.Clear();
            m_View.ColumnHeadersVisible = false;
            int indent = descriptor.GetColumnIndentCount();
            for (int i = 0; i < descriptor.VisibleColumns.Count; i++)
            {
                GridColumnDescriptor column = descriptor.Columns[descriptor.VisibleColumns[i].Name];
                m_View.Columns.Add(descriptor.VisibleColumns[i].Name, column == null ? string.Empty : column.HeaderText);
                if (column != null) m_View.Columns[i].Width = column.Width;
            }
            if (m_View.Columns.Count == 0) return;
            foreach (Element element in shown)
            {
                var values = new object[m_View.Columns.Count];
                int rowIndex = element.GetRowIndex();
                if (element is GridCaptionRow)
                    values[0] = new string(' ', 2 * element.ChildTableGroupLevel) + (element.ParentGroup.IsExpanded ? "- " : "+ ") +
                                CaptionText(element.ParentGroup);
                else
                    for (int i = 0; i < values.Length; i++)
                        values[i] = Table.TableModel[rowIndex, indent + i].FormattedText;
                int added = m_View.Rows.Add(values);
                m_View.Rows[added].Height = Math.Max(2, RowHeightOf(element));
                m_View.Rows[added].Tag = element.GetRecord();
            }
            ShowSelection();
        }

        /// <summary>Highlights the rows of the selected records and of the selected row ranges.</summary>
        private void ShowSelection()
        {
            bool refreshing = m_Refreshing;
            m_Refreshing = true;
            try { SelectViewRows(); }
            finally { m_Refreshing = refreshing; }
        }

        private void SelectViewRows()
        {
            m_View.ClearSelection();
            List<Element> shown = Table.DisplayElements;
            for (int i = 0; i < shown.Count && i < m_View.Rows.Count; i++)
                if (Table.SelectedRecords.Contains(shown[i].GetRecord()) ||
                    Table.TableModel.Selections.GetSelectedRows(true, false).AnyRangeContains(GridRangeInfo.Row(i)))
                    m_View.Rows[i].Selected = true;
        }

        private static string CaptionText(Group group)
        {
            // This stub ignores the CaptionText options of TopLevelGroupOptions and
            // ChildGroupOptions. The top group always reads "N Items" and other groups read
            // "category - N Items". Syncfusion fills the placeholders of the CaptionText option
            // instead, such as {CategoryCaption}, {Category} and {RecordCount}.
            return group.GroupLevel == 0 ? group.GetFilteredRecordCount() + " Items"
                : Convert.ToString(group.Category) + " - " + group.GetFilteredRecordCount() + " Items";
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            RefreshView();
        }
    }
}
