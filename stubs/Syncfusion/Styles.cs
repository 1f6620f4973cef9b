// Stand-in for the Syncfusion grid style types: a style holds only the values set on it, and
// CopyFrom merges the values set on another style over it (fonts and borders copied deeply).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Syncfusion.Styles
{
    public abstract class StyleInfoBase
    {
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        protected T Get<T>(string key, T defaultValue)
        {
            object value;
            return m_Values.TryGetValue(key, out value) ? (T)value : defaultValue;
        }

        protected T GetOrCreate<T>(string key) where T : new()
        {
            object value;
            if (!m_Values.TryGetValue(key, out value))
                m_Values[key] = value = new T();
            return (T)value;
        }

        protected void Set(string key, object value) { m_Values[key] = value; }

        public bool HasValue(string key) { return m_Values.ContainsKey(key); }

        /// <summary>Copies every value set on the other style; sub-objects are cloned.</summary>
        protected void MergeFrom(StyleInfoBase other)
        {
            if (other == null) return;
            foreach (KeyValuePair<string, object> pair in other.m_Values)
            {
                ICloneable cloneable = pair.Value as ICloneable;
                m_Values[pair.Key] = cloneable != null && !(pair.Value is string) ? cloneable.Clone() : pair.Value;
            }
        }
    }
}

namespace Syncfusion.Windows.Forms.Grid
{
    using Syncfusion.Styles;

    public enum GridBorderStyle { None, Standard, Solid, Dotted, Dashed, DashDot, DashDotDot }
    public enum GridBorderWeight { ExtraThin, Thin, Medium, Thick, ExtraThick, ExtraExtraThick }
    public enum GridBorderSide { Left, Right, Top, Bottom }
    public enum GridHorizontalAlignment { Left, Center, Right, General }
    public enum GridVerticalAlignment { Top, Middle, Bottom }

    public enum GridSelectionFlags { None = 0, Row = 1, Column = 2, Table = 4, Cell = 8, Multiple = 16, Any = 31 }
    public enum GridListBoxSelectionCurrentCellOptions { None = 0, HideCurrentCell = 1, WhiteCurrentCell = 2, MoveCurrentCellWithMouse = 4 }
    public enum GridResizeToFitOptions { None = 0, IncludeHeaders = 1, NoShrinkSize = 2 }

    /// <summary>Margins inside a cell's border.</summary>
    public class GridMarginsInfo
    {
        /// <summary>
        /// The four margin values are ignored and nothing is stored, so a margins object built here
        /// carries no sizes. The Syncfusion class keeps them as its Left, Top, Right and Bottom
        /// values.
        /// </summary>
        public GridMarginsInfo(int left, int top, int right, int bottom) { }
    }

    public static class GridCellTypeName
    {
        public const string Static = "Static";
        public const string TextBox = "TextBox";
        public const string CheckBox = "CheckBox";
    }

    public class GridBorder
    {
        public GridBorder() : this(GridBorderStyle.Standard) { }
        public GridBorder(GridBorderStyle style) : this(style, SystemColors.ControlDark, GridBorderWeight.Thin) { }
        public GridBorder(GridBorderStyle style, Color color) : this(style, color, GridBorderWeight.Thin) { }
        public GridBorder(GridBorderStyle style, Color color, GridBorderWeight weight)
        {
            Style = style;
            Color = color;
            Weight = weight;
        }

        public GridBorderStyle Style { get; }
        public Color Color { get; }
        public GridBorderWeight Weight { get; }
    }

    public class GridBordersInfo : ICloneable
    {
        private readonly GridBorder[] m_Sides = new GridBorder[4];

        public GridBorder this[GridBorderSide side]
        {
            get { return m_Sides[(int)side] ?? new GridBorder(GridBorderStyle.Standard); }
            set { m_Sides[(int)side] = value; }
        }

        public GridBorder Left { get { return this[GridBorderSide.Left]; } set { this[GridBorderSide.Left] = value; } }
        public GridBorder Right { get { return this[GridBorderSide.Right]; } set { this[GridBorderSide.Right] = value; } }
        public GridBorder Top { get { return this[GridBorderSide.Top]; } set { this[GridBorderSide.Top] = value; } }
        public GridBorder Bottom { get { return this[GridBorderSide.Bottom]; } set { this[GridBorderSide.Bottom] = value; } }

        public GridBorder All
        {
            set { for (int i = 0; i < m_Sides.Length; i++) m_Sides[i] = value; }
        }

        public object Clone()
        {
            var clone = new GridBordersInfo();
            Array.Copy(m_Sides, clone.m_Sides, m_Sides.Length);
            return clone;
        }
    }

    public class GridFontInfo : ICloneable
    {
        public GridFontInfo() : this(Control.DefaultFont) { }

        public GridFontInfo(Font font)
        {
            Facename = font.Name;
            Size = font.Size;
            Bold = font.Bold;
            Italic = font.Italic;
            Underline = font.Underline;
            Strikeout = font.Strikeout;
        }

        public static GridFontInfo Default { get { return new GridFontInfo(); } }

        public string Facename { get; set; }
        public float Size { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public bool Strikeout { get; set; }

        public FontStyle FontStyle
        {
            get
            {
                return (Bold ? FontStyle.Bold : 0) | (Italic ? FontStyle.Italic : 0) |
                       (Underline ? FontStyle.Underline : 0) | (Strikeout ? FontStyle.Strikeout : 0);
            }
            set
            {
                Bold = (value & FontStyle.Bold) != 0;
                Italic = (value & FontStyle.Italic) != 0;
                Underline = (value & FontStyle.Underline) != 0;
                Strikeout = (value & FontStyle.Strikeout) != 0;
            }
        }

        public Font GdipFont { get { return new Font(Facename, Size, FontStyle, Unit); } }
        public GraphicsUnit Unit { get; set; } = GraphicsUnit.Point;
        public int Orientation { get; set; }

        public object Clone() { return MemberwiseClone(); }
    }

    public class GridCheckBoxOptions : ICloneable
    {
        public string CheckedValue { get; set; } = "True";
        public string IndetermValue { get; set; } = string.Empty;
        public object Clone() { return MemberwiseClone(); }
    }

    /// <summary>The appearance and content of one grid cell.</summary>
    public partial class GridStyleInfo : StyleInfoBase
    {
        public void CopyFrom(GridStyleInfo style) { MergeFrom(style); }

        public GridBordersInfo Borders { get { return GetOrCreate<GridBordersInfo>("Borders"); } }
        public GridFontInfo Font { get { return GetOrCreate<GridFontInfo>("Font"); } set { Set("Font", value); } }
        public GridCheckBoxOptions CheckBoxOptions { get { return GetOrCreate<GridCheckBoxOptions>("CheckBoxOptions"); } set { Set("CheckBoxOptions", value); } }
        public Color BackColor { get { return Get("BackColor", Color.White); } set { Set("BackColor", value); } }
        public Color TextColor { get { return Get("TextColor", Color.Black); } set { Set("TextColor", value); } }
        public bool WrapText { get { return Get("WrapText", false); } set { Set("WrapText", value); } }
        public GridHorizontalAlignment HorizontalAlignment { get { return Get("HorizontalAlignment", GridHorizontalAlignment.Left); } set { Set("HorizontalAlignment", value); } }
        public GridVerticalAlignment VerticalAlignment { get { return Get("VerticalAlignment", GridVerticalAlignment.Middle); } set { Set("VerticalAlignment", value); } }
        public string CellTipText { get { return Get("CellTipText", string.Empty); } set { Set("CellTipText", value); } }
        public string Format { get { return Get("Format", string.Empty); } set { Set("Format", value); } }
        public string CellType { get { return Get("CellType", GridCellTypeName.TextBox); } set { Set("CellType", value); } }
        public object Tag { get { return Get<object>("Tag", null); } set { Set("Tag", value); } }
        public ImageList ImageList { get { return Get<ImageList>("ImageList", null); } set { Set("ImageList", value); } }
        public int ImageIndex { get { return Get("ImageIndex", -1); } set { Set("ImageIndex", value); } }
        public object CellValue { get { return Get<object>("CellValue", null); } set { Set("CellValue", value); } }
        public bool ReadOnly { get { return Get("ReadOnly", false); } set { Set("ReadOnly", value); } }
        public bool Enabled { get { return Get("Enabled", true); } set { Set("Enabled", value); } }
        public Image BackgroundImage { get { return Get<Image>("BackgroundImage", null); } set { Set("BackgroundImage", value); } }
        public GridMarginsInfo BorderMargins { get { return Get<GridMarginsInfo>("BorderMargins", null); } set { Set("BorderMargins", value); } }
        public GridCellModelBase CellModel { get { return Get<GridCellModelBase>("CellModel", null); } set { Set("CellModel", value); } }

        /// <summary>The cell's text: set directly, or else its value formatted.</summary>
        public string Text
        {
            get { return HasValue("Text") ? Get("Text", string.Empty) : GetFormattedText(CellValue); }
            set { Set("Text", value); }
        }

        public string FormattedText { get { return HasValue("CellValue") ? GetFormattedText(CellValue) : Text; } }

        public string GetFormattedText(object value)
        {
            if (value == null || value == DBNull.Value) return string.Empty;
            IFormattable formattable = value as IFormattable;
            if (formattable != null && Format.Length > 0)
                return formattable.ToString(Format, CultureInfo.CurrentCulture);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>Creates the renderer that draws cells of a cell type.</summary>
    public partial class GridCellModelBase
    {
        public GridCellModelBase(GridModel grid) { Grid = grid; }
        public GridModel Grid { get; }
        public virtual GridCellRendererBase CreateRenderer(Control control) { return new GridCellRendererBase(control, this); }
    }

    public partial class GridStaticCellModel : GridCellModelBase
    {
        public GridStaticCellModel(GridModel grid) : base(grid) { }
    }

    public class GridTextBoxCellModel : GridCellModelBase
    {
        public GridTextBoxCellModel(GridModel grid) : base(grid) { }
    }

    public class GridCheckBoxCellModel : GridCellModelBase
    {
        public GridCheckBoxCellModel(GridModel grid) : base(grid) { }
    }

    public partial class GridCellRendererBase
    {
        public GridCellRendererBase(Control grid, GridCellModelBase cellModel) { Grid = grid; Model = cellModel; }
        public Control Grid { get; }
        public GridCellModelBase Model { get; }
    }

    public partial class GridStaticCellRenderer : GridCellRendererBase
    {
        public GridStaticCellRenderer(Control grid, GridCellModelBase cellModel) : base(grid, cellModel) { }
    }

    /// <summary>A grid's cell types (by name) and its selected ranges.</summary>
    public partial class GridModel
    {
        public GridModel()
        {
            // Only three cell types are registered here: Static, TextBox and CheckBox.
            // Syncfusion's GridModel also registers its other standard cell types, such as
            // ComboBox, by default, so a lookup of any other name finds nothing here.
            CellModels = new Dictionary<string, GridCellModelBase>(StringComparer.OrdinalIgnoreCase)
            {
                { GridCellTypeName.Static, new GridStaticCellModel(this) },
                { GridCellTypeName.TextBox, new GridTextBoxCellModel(this) },
                { GridCellTypeName.CheckBox, new GridCheckBoxCellModel(this) },
            };
        }

        public Dictionary<string, GridCellModelBase> CellModels { get; }
        public GridModelSelections Selections { get; } = new GridModelSelections();
    }

    /// <summary>A cell range: rows Top..Bottom and columns Left..Right; 0 means "all" for a whole row or column.</summary>
    public partial class GridRangeInfo
    {
        public enum RangeType { Cells, Rows, Cols, Table }

        private GridRangeInfo(RangeType type, int top, int left, int bottom, int right)
        {
            Type = type; Top = top; Left = left; Bottom = bottom; Right = right;
        }

        public RangeType Type { get; }
        public int Top { get; }
        public int Left { get; }
        public int Bottom { get; }
        public int Right { get; }

        public static GridRangeInfo Cell(int row, int col) { return new GridRangeInfo(RangeType.Cells, row, col, row, col); }
        public static GridRangeInfo Row(int row) { return new GridRangeInfo(RangeType.Rows, row, 0, row, 0); }
        public static GridRangeInfo Rows(int top, int bottom) { return new GridRangeInfo(RangeType.Rows, top, 0, bottom, 0); }
        public static GridRangeInfo Col(int col) { return new GridRangeInfo(RangeType.Cols, 0, col, 0, col); }
        public static GridRangeInfo Table() { return new GridRangeInfo(RangeType.Table, 0, 0, 0, 0); }

        public bool Contains(GridRangeInfo other)
        {
            bool rowsInside = Type == RangeType.Cols || Type == RangeType.Table ||
                              (other.Type != RangeType.Cols && other.Type != RangeType.Table && other.Top >= Top && other.Bottom <= Bottom);
            bool colsInside = Type == RangeType.Rows || Type == RangeType.Table ||
                              (other.Type != RangeType.Rows && other.Type != RangeType.Table && other.Left >= Left && other.Right <= Right);
            return rowsInside && colsInside;
        }
    }

    public class GridRangeInfoList : List<GridRangeInfo>
    {
        public bool AnyRangeContains(GridRangeInfo range)
        {
            return Exists(item => item.Contains(range));
        }
    }

    public partial class GridModelSelections
    {
        private readonly GridRangeInfoList m_Ranges = new GridRangeInfoList();

        public GridRangeInfoList Ranges { get { return m_Ranges; } }
        public void Clear() { m_Ranges.Clear(); }
        public void Add(GridRangeInfo range) { m_Ranges.Add(range); }
        public void SelectRange(GridRangeInfo range, bool select)
        {
            if (select) m_Ranges.Add(range);
            else m_Ranges.RemoveAll(item => range.Contains(item));
        }

        /// <summary>The selected whole-row ranges (and, when asked, the rows of selected cells).</summary>
        public GridRangeInfoList GetSelectedRows(bool rangeRowsOnly, bool considerCurrentCell)
        {
            var rows = new GridRangeInfoList();
            foreach (GridRangeInfo range in m_Ranges)
                if (range.Type == GridRangeInfo.RangeType.Rows || (!rangeRowsOnly && range.Type == GridRangeInfo.RangeType.Cells))
                    rows.Add(GridRangeInfo.Rows(range.Top, range.Bottom));
            return rows;
        }
    }
}
