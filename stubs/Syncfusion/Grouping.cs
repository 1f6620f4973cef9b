// Stand-in for the Syncfusion grouping engine (Syncfusion.Grouping): a table of records read from a
// data source, grouped by the grouped columns, with summaries; its elements are the rows a grid
// shows (captions, column header, records, summaries).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Syncfusion.Collections.BinaryTree;

namespace Syncfusion.Collections.BinaryTree
{
    /// <summary>
    /// Imitates the grouping engine's element model. A Table exposes Records, Elements and
    /// DisplayElements, and each is read through EnsureBuilt, which a subclass implements to fill
    /// the Built lists and the top-level group. DisplayElements is cached after filtering by
    /// IsShown, and the cache is cleared when a group's IsExpanded changes or ResetDisplay is
    /// called, so GetRowIndex and GetDisplayElementAt follow the current expanded state. Field
    /// values are read from each record's data object through TypeDescriptor properties named by
    /// MappingName. A group's summaries come from the table descriptor's summary descriptors,
    /// computed over the group's own records and those of its sub-groups.
    /// </summary>
    public interface ITreeTableSummary { }
}

namespace Syncfusion.Grouping
{
    public enum DisplayElementKind { None, Caption, ColumnHeader, Record, RecordPreview, Summary, NestedTable, EmptySection, GroupHeader, GroupFooter, GroupPreview }
    public enum RelationKind { None, RelatedMasterDetails, UniformChildList, ForeignKeyReference, ListItemReference }
    public enum SummaryType { Count, DoubleAggregate, Int32Aggregate, UserDefinedSummary }

    /// <summary>One row of a table as the grid shows it.</summary>
    public abstract partial class Element
    {
        public abstract DisplayElementKind Kind { get; }
        public Table ParentTable { get; internal set; }
        public Group ParentGroup { get; internal set; }
        public virtual TableDescriptor ParentTableDescriptor { get { return ParentTable?.TableDescriptor; } }
        public Element ParentDisplayElement { get { return this; } }

        /// <summary>The grouping level of the group the element belongs to (0 is the table's top level).</summary>
        public int ChildTableGroupLevel { get { return ParentGroup == null ? 0 : ParentGroup.GroupLevel; } }

        /// <summary>The element's grid row, its index in DisplayElements (0 for the first shown row), or -1 when it is not shown.</summary>
        public int GetRowIndex() { return ParentTable == null ? -1 : ParentTable.GetRowIndexOf(this); }

        public virtual Record GetRecord() { return null; }
        public static Record GetRecord(Element element) { return element?.GetRecord(); }
    }

    public partial class Record : Element
    {
        private readonly object m_Data;

        internal Record(Table table, object data)
        {
            ParentTable = table;
            m_Data = data;
        }

        public override DisplayElementKind Kind { get { return DisplayElementKind.Record; } }
        internal Element DisplayElement { get; set; }
        public object GetData() { return m_Data; }
        public Element GetRecordDisplayElement() { return DisplayElement; }
        public override Record GetRecord() { return this; }
        public NestedTablesCollection NestedTables { get; } = new NestedTablesCollection();

        public object GetValue(FieldDescriptor field) { return field == null ? null : field.GetValue(m_Data); }

        /// <summary>The value of the named field, or of the data object's property of that name; null when neither exists.</summary>
        public object GetValue(string name)
        {
            FieldDescriptor field = ParentTable.TableDescriptor.Fields[name];
            if (field != null) return field.GetValue(m_Data);
            PropertyDescriptor property = TypeDescriptor.GetProperties(m_Data)[name];
            return property == null ? null : property.GetValue(m_Data);
        }
    }

    public class RecordRowsPart
    {
        public RecordRowsPart(Record record) { ParentRecord = record; }
        public Record ParentRecord { get; }
    }

    public class RecordRow : Element
    {
        public RecordRow(RecordRowsPart part)
        {
            ParentRecord = part.ParentRecord;
            ParentTable = ParentRecord.ParentTable;
            ParentGroup = ParentRecord.ParentGroup;
        }

        public Record ParentRecord { get; }
        public override DisplayElementKind Kind { get { return DisplayElementKind.Record; } }
        public override Record GetRecord() { return ParentRecord; }
    }

    public class NestedTable : Element
    {
        public ChildTable ChildTable { get; set; }
        public override DisplayElementKind Kind { get { return DisplayElementKind.NestedTable; } }
    }

    public class NestedTablesCollection : List<NestedTable> { }

    /// <summary>The records that share one value (Category) of the grouped column (Name).</summary>
    public partial class Group
    {
        private bool m_IsExpanded = true;

        public string Name { get; internal set; }
        public object Category { get; internal set; }
        public int GroupLevel { get; internal set; }
        public Group ParentGroup { get; internal set; }
        public Table ParentTable { get; internal set; }
        public TableDescriptor ParentTableDescriptor { get { return ParentTable?.TableDescriptor; } }
        public GroupsInDetailsCollection Groups { get; } = new GroupsInDetailsCollection();
        public List<Record> Records { get; } = new List<Record>();
        public List<Element> Elements { get; } = new List<Element>();

        public bool IsExpanded
        {
            get { return m_IsExpanded; }
            set
            {
                if (m_IsExpanded == value) return;
                m_IsExpanded = value;
                ParentTable?.OnDisplayChanged();
            }
        }

        /// <summary>The records of this group and of its sub-groups.</summary>
        public IEnumerable<Record> AllRecords
        {
            get { return Records.Concat(Groups.SelectMany(group => group.AllRecords)); }
        }

        public int GetFilteredRecordCount() { return AllRecords.Count(); }

        /// <summary>The group's summaries, one per summary column of the table, in summary index order.</summary>
        public ITreeTableSummary[] GetSummaries(Table table)
        {
            return table.TableDescriptor.GetSummaryDescriptors()
                        .Select(descriptor => (ITreeTableSummary)descriptor.Compute(AllRecords))
                        .ToArray();
        }
    }

    public class ChildTable : Group { }

    public class SourceListDescriptor
    {
        public string Name { get; set; } = string.Empty;
    }

    public partial class FieldDescriptor
    {
        private PropertyDescriptor m_Property;

        public FieldDescriptor(string name) : this(name, name) { }
        public FieldDescriptor(string name, string mappingName) { Name = name; MappingName = mappingName; }

        public string Name { get; set; }
        public string MappingName { get; set; }
        /// <summary>For an unbound field: the fields its value is computed from.</summary>
        public string ReferencedFields { get; set; }

        internal object GetValue(object data)
        {
            if (data == null) return null;
            if (m_Property == null || !m_Property.ComponentType.IsInstanceOfType(data))
                m_Property = TypeDescriptor.GetProperties(data)[MappingName];
            return m_Property == null ? null : m_Property.GetValue(data);
        }
    }

    public partial class FieldDescriptorCollection : Collection<FieldDescriptor>
    {
        internal event EventHandler Changed;

        /// <summary>The field of that name, or null.</summary>
        public FieldDescriptor this[string name]
        {
            get { return this.FirstOrDefault(field => string.Equals(field.Name, name, StringComparison.Ordinal)); }
        }

        public FieldDescriptor Add(string name)
        {
            var field = new FieldDescriptor(name);
            Add(field);
            return field;
        }

        public bool Contains(string name) { return this[name] != null; }
        public void Remove(string name) { FieldDescriptor field = this[name]; if (field != null) Remove(field); }

        protected override void InsertItem(int index, FieldDescriptor item) { base.InsertItem(index, item); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(this, EventArgs.Empty); }
    }

    public class TableDescriptor : SourceListDescriptor
    {
        public TableDescriptor()
        {
            Fields.Changed += (sender, e) => OnChanged();
        }

        public FieldDescriptorCollection Fields { get; } = new FieldDescriptorCollection();

        /// <summary>Raised when a collection of the descriptor changes, so tables built on it are rebuilt.</summary>
        public event EventHandler Changed;
        protected internal void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }

        /// <summary>Every summary the table computes, in summary index order.</summary>
        protected internal virtual IList<SummaryDescriptor> GetSummaryDescriptors() { return new SummaryDescriptor[0]; }
    }

    public abstract class SummaryBase : ITreeTableSummary
    {
        public abstract SummaryBase Combine(SummaryBase other);
    }

    public class CountSummary : SummaryBase
    {
        public CountSummary(int count) { Count = count; }
        public int Count { get; }
        public override SummaryBase Combine(SummaryBase other) { return new CountSummary(Count + ((CountSummary)other).Count); }
    }

    public class DoubleAggregateSummary : SummaryBase
    {
        public DoubleAggregateSummary(int count, double sum, double minimum, double maximum)
        {
            Count = count; Sum = sum; Minimum = minimum; Maximum = maximum;
        }

        public int Count { get; }
        public double Sum { get; }
        public double Minimum { get; }
        public double Maximum { get; }

        public override SummaryBase Combine(SummaryBase other)
        {
            var o = (DoubleAggregateSummary)other;
            return new DoubleAggregateSummary(Count + o.Count, Sum + o.Sum, Math.Min(Minimum, o.Minimum), Math.Max(Maximum, o.Maximum));
        }
    }

    public delegate SummaryBase CreateSummaryDelegate(SummaryDescriptor summaryDescriptor, Record record);

    /// <summary>A summary over one field (DataMember) of the records of a group.</summary>
    public class SummaryDescriptor
    {
        public string Name { get; set; } = string.Empty;
        public string DataMember { get; set; } = string.Empty;
        public string MappingName { get { return DataMember; } set { DataMember = value; } }
        public SummaryType SummaryType { get; set; } = SummaryType.DoubleAggregate;
        public CreateSummaryDelegate CreateSummaryMethod { get; set; }

        /// <summary>The value the summary reads from a record; numbers inside typed values count by their Value.</summary>
        public object GetValue(Record record) { return record.GetValue(DataMember); }

        internal SummaryBase Compute(IEnumerable<Record> records)
        {
            if (SummaryType == SummaryType.UserDefinedSummary && CreateSummaryMethod != null)
            {
                SummaryBase result = null;
                foreach (Record record in records)
                {
                    SummaryBase summary = CreateSummaryMethod(this, record);
                    result = result == null ? summary : result.Combine(summary);
                }
                return result;
            }

            if (SummaryType == SummaryType.Count)
                return new CountSummary(records.Count());

            int count = 0;
            double sum = 0, minimum = double.MaxValue, maximum = double.MinValue;
            foreach (Record record in records)
            {
                double value;
                if (!TryGetDouble(GetValue(record), out value)) continue;
                count++;
                sum += value;
                minimum = Math.Min(minimum, value);
                maximum = Math.Max(maximum, value);
            }
            return new DoubleAggregateSummary(count, sum, minimum, maximum);
        }

        private static bool TryGetDouble(object value, out double result)
        {
            result = double.NaN;
            if (value == null) return false;
            // Typed values (such as a numeric value with a unit) carry their number in Value.
            PropertyInfo valueProperty = value.GetType().GetProperty("Value");
            if (!(value is IConvertible) && valueProperty != null)
                value = valueProperty.GetValue(value, null);
            if (value == null || value is string) return false;
            try { result = Convert.ToDouble(value, CultureInfo.InvariantCulture); }
            catch (InvalidCastException) { return false; }
            return !double.IsNaN(result);
        }

        /// <summary>Formats the summary: each {Property[:format]} in the format becomes that summary value.</summary>
        public static string FormatSummary(ITreeTableSummary summary, string format)
        {
            if (summary == null) return string.Empty;
            return Regex.Replace(format, @"\{(\w+)(?::([^}]*))?\}", match =>
            {
                PropertyInfo property = summary.GetType().GetProperty(match.Groups[1].Value);
                if (property == null) return match.Value;
                object value = property.GetValue(summary, null);
                IFormattable formattable = value as IFormattable;
                return formattable != null && match.Groups[2].Success
                    ? formattable.ToString(match.Groups[2].Value, CultureInfo.CurrentCulture)
                    : Convert.ToString(value, CultureInfo.CurrentCulture);
            });
        }
    }

    public class SelectedRecord
    {
        internal SelectedRecord(Record record) { Record = record; }
        public Record Record { get; }
    }

    public class SelectedRecordsCollection : IEnumerable<SelectedRecord>
    {
        private readonly List<SelectedRecord> m_Items = new List<SelectedRecord>();

        public bool Contains(Record record) { return m_Items.Any(item => item.Record == record); }
        public void Add(Record record) { if (!Contains(record)) m_Items.Add(new SelectedRecord(record)); }
        public void Clear() { m_Items.Clear(); }
        public IEnumerator<SelectedRecord> GetEnumerator() { return m_Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// The records of a data source, grouped by the descriptor's grouped columns. Elements are all
    /// rows as if every group were expanded; DisplayElements only the rows shown.
    /// </summary>
    public abstract partial class Table : Element
    {
        private List<Element> m_DisplayElements;

        public TableDescriptor TableDescriptor { get { return GetTableDescriptor(); } }
        protected abstract TableDescriptor GetTableDescriptor();
        public override DisplayElementKind Kind { get { return DisplayElementKind.NestedTable; } }
        public SelectedRecordsCollection SelectedRecords { get; } = new SelectedRecordsCollection();

        /// <summary>The table's top-level group (level 0), which holds all records.</summary>
        public Group TopLevelGroup { get { EnsureBuilt(); return BuiltTopLevelGroup; } }
        protected Group BuiltTopLevelGroup { get; set; }
        public List<Record> Records { get { EnsureBuilt(); return BuiltRecords; } }
        /// <summary>
        /// This stub has no record filters, so FilteredRecords is the same list as Records, unlike
        /// Syncfusion, which leaves out the records its record filters reject.
        /// </summary>
        public List<Record> FilteredRecords { get { return Records; } }
        /// <summary>The records in the order of the data source.</summary>
        public List<Record> UnsortedRecords { get { EnsureBuilt(); return BuiltUnsortedRecords; } }
        protected List<Record> BuiltUnsortedRecords { get; set; } = new List<Record>();
        protected List<Record> BuiltRecords { get; set; } = new List<Record>();
        protected List<Element> BuiltElements { get; set; } = new List<Element>();

        public List<Element> Elements { get { EnsureBuilt(); return BuiltElements; } }

        public List<Element> DisplayElements
        {
            get
            {
                EnsureBuilt();
                if (m_DisplayElements == null)
                    m_DisplayElements = BuiltElements.Where(IsShown).ToList();
                return m_DisplayElements;
            }
        }

        public List<Element> NestedDisplayElements { get { return DisplayElements; } }

        protected abstract void EnsureBuilt();

        internal void OnDisplayChanged() { m_DisplayElements = null; }
        protected void ResetDisplay() { m_DisplayElements = null; }

        /// <summary>A caption shows while the groups above it are expanded; other rows need their own group expanded too.</summary>
        private static bool IsShown(Element element)
        {
            Group group = element.ParentGroup;
            if (element.Kind == DisplayElementKind.Caption && group != null)
                group = group.ParentGroup;
            for (; group != null; group = group.ParentGroup)
                if (!group.IsExpanded) return false;
            return true;
        }

        internal int GetRowIndexOf(Element element)
        {
            return DisplayElements.IndexOf(element);
        }

        public Element GetDisplayElementAt(int rowIndex)
        {
            List<Element> shown = DisplayElements;
            return rowIndex >= 0 && rowIndex < shown.Count ? shown[rowIndex] : null;
        }
    }
}
