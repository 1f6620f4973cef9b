using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Mivotor.Torrerix.Common.DataTypes;
using Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
    /// <summary>A column or a group of columns of a grid layout.</summary>
    public interface IColumnVisibilityManagement
    {
        string OriginalName { get; }
        string HeaderText { get; set; }
        string Description { get; }
        bool Visible { get; set; }
        int Width { get; set; }
        bool IsCustom { get; }
        bool ReadOnly { get; }
        GridFontInfo CellFont { get; set; }
        System.Drawing.Font CellGdipFont { get; set; }
        GridHorizontalAlignment HorizontalAlignment { get; set; }
        ICollection<TypeInformation> Types { get; set; }
        ColumnChangeState ColumnChangeState { get; set; }
        ColumnChangeType ColumnChangeType { get; set; }
    }

    /// <summary>A grid layout: its columns and groups in order, frozen columns, row heights and where statistics show.</summary>
    public interface IColumnsManagementInfo
    {
        Collection<IColumnVisibilityManagement> ColumnVisibilityManagement { get; }
        int FrozenColumns { get; set; }
        int HeaderRowHeight { get; set; }
        int TableRowHeight { get; set; }
        bool GlobalStatistics { get; set; }
    }

    /// <summary>What is pending for a column in the Column Manager.</summary>
    public enum ColumnChangeState
    {
        None,
        Added,
        Removed
    }

    /// <summary>What was changed on a column.</summary>
    [Flags]
    public enum ColumnChangeType
    {
        None = 0,
        AppearanceChanged = 1,
        TypeChanged = 2
    }

    /// <summary>The statistics rows shown for a column.</summary>
    [Flags]
    public enum Summaries
    {
        None = 0,
        Count = 1,
        Sum = 2,
        Average = 4,
        SD = 8,
        Rsd = 16,
        All = Count | Sum | Average | SD | Rsd
    }

    /// <summary>A named value type of a column (a column may hold several, e.g. value and unit).</summary>
    public class TypeInformation
    {
        public TypeInformation(string displayName, IType type)
        {
            DisplayName = displayName;
            Type = type;
        }

        public string DisplayName { get; }
        public IType Type { get; }
    }

    /// <summary>The range of the values a field holds in the data (smallest and largest number, longest text).</summary>
    public class FieldLimits
    {
        public double? Minimum { get; private set; }
        public double? Maximum { get; private set; }
        public int MaxLength { get; private set; }

        public void UpdateLimits(NumericValue value)
        {
            if (value == null || !value.Value.HasValue) return;
            double number = value.Value.Value;
            Minimum = Minimum.HasValue ? Math.Min(Minimum.Value, number) : number;
            Maximum = Maximum.HasValue ? Math.Max(Maximum.Value, number) : number;
        }

        public void UpdateLimits(StringValue value)
        {
            if (value?.Value != null) MaxLength = Math.Max(MaxLength, value.Value.Length);
        }
    }
}
