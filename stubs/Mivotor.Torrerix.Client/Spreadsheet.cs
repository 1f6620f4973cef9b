// Stand-in for the platform's spreadsheet control (Mivotor.Common.Controls): a workbook of sheets
// that keep the cells, formats, sizes and pictures written to them, and a print engine that lays
// a sheet out on pages and draws them with System.Drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Mivotor.Common.Controls
{
    public enum PageOrientation { Portrait, Landscape }
    public enum CellHorizontalAlign { General, Left, Center, Right }
    public enum CellVerticalAlign { Default, Top, Middle, Bottom }
    public enum CellBorder { Left, Right, Top, Bottom }
    public enum CellBorderStyle { None, Solid, Dotted, Dashed }
    public enum CellBorderWeight { Hairline, Thin, Medium, Thick }
    public enum LineStyle { None, Line }

    /// <summary>A block of cells: columns Left..Right, rows Top..Bottom.</summary>
    public class CellRange
    {
        public CellRange(int col, int row) : this(col, row, col, row) { }
        public CellRange(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
        public int Width { get { return Right - Left + 1; } }
        public override string ToString() { return string.Format("({0},{1})-({2},{3})", Left, Top, Right, Bottom); }
    }

    /// <summary>A picture's place in cell units: 2.5 is the middle of column (or row) 2.</summary>
    public class GraphicalObjectCellRange
    {
        public GraphicalObjectCellRange(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }
    }

    public class CellBorderFormat
    {
        public CellBorderFormat(CellBorderStyle style, CellBorderWeight weight, Color color) { BorderStyle = style; BorderWeight = weight; Color = color; }
        public CellBorderStyle BorderStyle { get; }
        public CellBorderWeight BorderWeight { get; }
        public Color Color { get; }
    }

    public class CellBackground
    {
        public CellBackground(Color color) { BackgroundColor = color; }
        public Color BackgroundColor { get; }
    }

    public class LineFormat
    {
        public LineFormat(Color color, LineStyle style, double width) { Color = color; Style = style; Width = width; }
        public Color Color { get; }
        public LineStyle Style { get; }
        public double Width { get; }
    }

    public interface IPageSetup
    {
        bool FitToPages { get; set; }
        bool PrintGridlines { get; set; }
        PageOrientation Orientation { get; set; }
        string LeftHeader { get; set; }
        string CenterHeader { get; set; }
        string RightHeader { get; set; }
        string LeftFooter { get; set; }
        string CenterFooter { get; set; }
        string RightFooter { get; set; }
    }

    public interface ICellRenderer
    {
        int MaximumRow { get; }
        void SetValue(int row, int col, string text);
        string GetText(int row, int col);
        Color GetFontColor(CellRange range);
        void SetFontColor(CellRange range, Color color);
        void SetFont(CellRange range, Font font);
        CellBackground GetCellBackground(CellRange range);
        void SetCellBackground(CellRange range, CellBackground background);
        void SetCellAlign(CellRange range, SpreadsheetControl.CellAlignment alignment);
        void SetCellBorderFormat(CellRange range, CellBorderFormat format, CellBorder side);
        CellRange Selection { get; set; }
        bool WordWrap { get; set; }
    }

    public interface IGraphicalObjectRenderer
    {
        string CreatePicture(GraphicalObjectCellRange range);
        void UpdatePicture(string key, Image image);
        void SetObjectOutline(string key, LineFormat outline);
    }

    public class PageBreaks
    {
        public PageBreaks(IList<int> columnPageBreaks) { ColumnPageBreaks = columnPageBreaks; }
        /// <summary>The first column of each page after the first.</summary>
        public IList<int> ColumnPageBreaks { get; }
    }

    public interface ISpreadsheetPrintEngine
    {
        PageBreaks GetPageBreaksOfCurrentSheet(bool usedRangeOnly);
    }

    public interface IWorkbook
    {
        ISheet CurrentSheet { get; }
        int CurrentSheetIndex { get; set; }
        ISpreadsheetPrintEngine PrintEngine { get; }
    }

    public interface ISheet
    {
        ICellRenderer CellRenderer { get; }
        IGraphicalObjectRenderer GraphicalObjectRenderer { get; }
        IWorkbook Workbook { get; }
        int SheetIndex { get; }
        string Name { get; set; }
        bool TryRenaming(string name, out string renamedName);
        IPageSetup PageSetup { get; }
        int LastColumn { get; }
        int LastRow { get; }
        void SetRowHeight(CellRange range, double height);
        void SetColumnWidth(CellRange range, double width, bool onlyIfWider);
        double GetColumnWidth(int col);
        double GetRowHeight(int row);
        void AutoFitRowHeight(CellRange range);
        void AutoFitColumnWidth(CellRange range);
        void UnhideRows(int row, int count);
    }

    /// <summary>What a cell holds: its text and format.</summary>
    public class Cell
    {
        public string Text = string.Empty;
        public Font Font;
        public Color FontColor = Color.Black;
        public Color Background = Color.Empty;
        public CellHorizontalAlign HorizontalAlign;
        public CellVerticalAlign VerticalAlign;
        public bool WordWrap;
        public readonly CellBorderFormat[] Borders = new CellBorderFormat[4];
    }

    public class Picture
    {
        public GraphicalObjectCellRange Range;
        public Image Image;
        public LineFormat Outline;
    }

    public class PageSetup : IPageSetup
    {
        public bool FitToPages { get; set; }
        public bool PrintGridlines { get; set; } = true;
        public PageOrientation Orientation { get; set; }
        public string LeftHeader { get; set; } = string.Empty;
        public string CenterHeader { get; set; } = string.Empty;
        public string RightHeader { get; set; } = string.Empty;
        public string LeftFooter { get; set; } = string.Empty;
        public string CenterFooter { get; set; } = string.Empty;
        public string RightFooter { get; set; } = string.Empty;
    }

    /// <summary>A sheet in memory. Sizes are in 1/100 inch, the unit pages are drawn in.</summary>
    public class Sheet : ISheet, ICellRenderer, IGraphicalObjectRenderer
    {
        public const double DefaultColumnWidth = 64;
        public const double DefaultRowHeight = 17;

        private readonly Dictionary<long, Cell> m_Cells = new Dictionary<long, Cell>();
        private readonly Dictionary<int, double> m_ColumnWidths = new Dictionary<int, double>();
        private readonly Dictionary<int, double> m_RowHeights = new Dictionary<int, double>();
        private readonly Dictionary<string, Picture> m_Pictures = new Dictionary<string, Picture>();
        private readonly Workbook m_Workbook;

        public Sheet(Workbook workbook, string name)
        {
            m_Workbook = workbook;
            Name = name;
            Selection = new CellRange(0, 0);
        }

        public ICellRenderer CellRenderer { get { return this; } }
        public IGraphicalObjectRenderer GraphicalObjectRenderer { get { return this; } }
        public IWorkbook Workbook { get { return m_Workbook; } }
        public int SheetIndex { get { return m_Workbook.IndexOf(this); } }
        public string Name { get; set; }
        public IPageSetup PageSetup { get; } = new PageSetup();
        public IEnumerable<Picture> Pictures { get { return m_Pictures.Values; } }

        /// <summary>The last row a report may write to (the sheet's print range).</summary>
        public int MaximumRow { get; set; } = 2000;

        /// <summary>Refuses an empty name or one another sheet of the workbook has.</summary>
        public bool TryRenaming(string name, out string renamedName)
        {
            renamedName = Name;
            if (string.IsNullOrWhiteSpace(name) || m_Workbook.Sheets.Any(sheet => sheet != this && sheet.Name == name))
                return false;
            renamedName = name;
            return true;
        }

        public int LastColumn { get { return m_Cells.Count == 0 ? -1 : m_Cells.Keys.Max(key => (int)(key & 0xFFFF)); } }
        public int LastRow { get { return m_Cells.Count == 0 ? -1 : m_Cells.Keys.Max(key => (int)(key >> 16)); } }

        public Cell GetCell(int row, int col)
        {
            Cell cell;
            return m_Cells.TryGetValue(Key(row, col), out cell) ? cell : null;
        }

        private static long Key(int row, int col) { return ((long)row << 16) | (uint)col; }

        private Cell CellAt(int row, int col)
        {
            Cell cell;
            long key = Key(row, col);
            if (!m_Cells.TryGetValue(key, out cell))
                m_Cells[key] = cell = new Cell();
            return cell;
        }

        private void ForEach(CellRange range, Action<Cell> action)
        {
            for (int row = range.Top; row <= range.Bottom; row++)
                for (int col = range.Left; col <= range.Right; col++)
                    action(CellAt(row, col));
        }

        public void SetValue(int row, int col, string text) { CellAt(row, col).Text = text ?? string.Empty; }
        public string GetText(int row, int col) { Cell cell = GetCell(row, col); return cell == null ? string.Empty : cell.Text; }
        public Color GetFontColor(CellRange range) { Cell cell = GetCell(range.Top, range.Left); return cell == null ? Color.Black : cell.FontColor; }
        public void SetFontColor(CellRange range, Color color) { ForEach(range, cell => cell.FontColor = color); }
        public void SetFont(CellRange range, Font font) { ForEach(range, cell => cell.Font = font); }
        public CellBackground GetCellBackground(CellRange range) { Cell cell = GetCell(range.Top, range.Left); return new CellBackground(cell == null ? Color.Empty : cell.Background); }
        public void SetCellBackground(CellRange range, CellBackground background) { ForEach(range, cell => cell.Background = background.BackgroundColor); }

        public void SetCellAlign(CellRange range, SpreadsheetControl.CellAlignment alignment)
        {
            ForEach(range, cell => { cell.HorizontalAlign = alignment.Horizontal; cell.VerticalAlign = alignment.Vertical; });
        }

        /// <summary>Sets the border on that outer side of the range.</summary>
        public void SetCellBorderFormat(CellRange range, CellBorderFormat format, CellBorder side)
        {
            ForEach(range, cell => { });
            for (int row = range.Top; row <= range.Bottom; row++)
                for (int col = range.Left; col <= range.Right; col++)
                {
                    bool outer = side == CellBorder.Left ? col == range.Left : side == CellBorder.Right ? col == range.Right
                        : side == CellBorder.Top ? row == range.Top : row == range.Bottom;
                    if (outer) CellAt(row, col).Borders[(int)side] = format;
                }
        }

        public CellRange Selection { get; set; }

        /// <summary>Word wrap of the selected cells.</summary>
        public bool WordWrap
        {
            get { Cell cell = GetCell(Selection.Top, Selection.Left); return cell != null && cell.WordWrap; }
            set { bool wrap = value; ForEach(Selection, cell => cell.WordWrap = wrap); }
        }

        public string CreatePicture(GraphicalObjectCellRange range)
        {
            string key = "Picture" + (m_Pictures.Count + 1);
            m_Pictures[key] = new Picture { Range = range };
            return key;
        }

        public void UpdatePicture(string key, Image image) { m_Pictures[key].Image = image; }
        public void SetObjectOutline(string key, LineFormat outline) { m_Pictures[key].Outline = outline; }

        public void SetRowHeight(CellRange range, double height)
        {
            for (int row = range.Top; row <= range.Bottom; row++) m_RowHeights[row] = height;
        }

        public void SetColumnWidth(CellRange range, double width, bool onlyIfWider)
        {
            for (int col = range.Left; col <= range.Right; col++)
                if (!onlyIfWider || width > GetColumnWidth(col)) m_ColumnWidths[col] = width;
        }

        public double GetColumnWidth(int col) { double width; return m_ColumnWidths.TryGetValue(col, out width) ? width : DefaultColumnWidth; }
        public double GetRowHeight(int row) { double height; return m_RowHeights.TryGetValue(row, out height) ? height : DefaultRowHeight; }

        public void AutoFitRowHeight(CellRange range)
        {
            for (int row = range.Top; row <= range.Bottom; row++)
            {
                double height = DefaultRowHeight;
                for (int col = range.Left; col <= range.Right; col++)
                {
                    Cell cell = GetCell(row, col);
                    if (cell != null && cell.Font != null) height = Math.Max(height, cell.Font.GetHeight(100f) + 4);
                }
                m_RowHeights[row] = height;
            }
        }

        public void AutoFitColumnWidth(CellRange range)
        {
            using (var bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.PageUnit = GraphicsUnit.Display;
                for (int col = range.Left; col <= range.Right; col++)
                {
                    double width = 0;
                    for (int row = range.Top; row <= range.Bottom; row++)
                    {
                        Cell cell = GetCell(row, col);
                        if (cell != null && cell.Text.Length > 0)
                            width = Math.Max(width, graphics.MeasureString(cell.Text, cell.Font ?? SheetPainter.DefaultFont).Width * 100 / graphics.DpiX + 6);
                    }
                    if (width > 0) m_ColumnWidths[col] = width;
                }
            }
        }

        /// <summary>Hidden rows are not kept by this sheet, so there is nothing to unhide.</summary>
        public void UnhideRows(int row, int count) { }
    }

    /// <summary>The sheets of a report; cell writes go to the current sheet.</summary>
    public class Workbook : IWorkbook, ISpreadsheetPrintEngine, IDisposable
    {
        private int m_CurrentSheetIndex;

        public List<Sheet> Sheets { get; } = new List<Sheet>();
        public int IndexOf(Sheet sheet) { return Sheets.IndexOf(sheet); }
        public ISheet CurrentSheet { get { return Sheets.Count == 0 ? null : Sheets[m_CurrentSheetIndex]; } }
        public ISpreadsheetPrintEngine PrintEngine { get { return this; } }
        public int SuppressedSheetChanges { get; internal set; }

        /// <summary>Raised when the current sheet changes while no suppression scope is open.</summary>
        public event EventHandler CurrentSheetChanged;

        public int CurrentSheetIndex
        {
            get { return m_CurrentSheetIndex; }
            set
            {
                if (value < 0 || value >= Sheets.Count) throw new ArgumentOutOfRangeException("value");
                if (m_CurrentSheetIndex == value) return;
                m_CurrentSheetIndex = value;
                if (SuppressedSheetChanges == 0) CurrentSheetChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Sheet InsertSheet(int index, string name)
        {
            var sheet = new Sheet(this, name);
            Sheets.Insert(index, sheet);
            return sheet;
        }

        /// <summary>The page breaks of the current sheet's used range on a Letter page of its orientation.</summary>
        public PageBreaks GetPageBreaksOfCurrentSheet(bool usedRangeOnly)
        {
            Sheet sheet = (Sheet)CurrentSheet;
            SheetPageLayout layout = SheetPageLayout.Create(sheet, SheetPageLayout.PrintableArea(sheet.PageSetup.Orientation), usedRangeOnly);
            return new PageBreaks(layout.ColumnBands.Skip(1).Select(band => band.Item1).ToList());
        }

        public void Dispose() { }
    }

    /// <summary>How a sheet falls on pages: bands of columns across and of rows down, each fitting a page.</summary>
    public class SheetPageLayout
    {
        /// <summary>Header and footer each take this much of the printable height.</summary>
        public const int HeaderHeight = 50;

        public List<Tuple<int, int>> ColumnBands { get; } = new List<Tuple<int, int>>();
        public List<Tuple<int, int>> RowBands { get; } = new List<Tuple<int, int>>();
        public int PageCount { get { return ColumnBands.Count * RowBands.Count; } }

        /// <summary>A Letter page less 0.75 inch margins, in 1/100 inch.</summary>
        public static Size PrintableArea(PageOrientation orientation)
        {
            return orientation == PageOrientation.Landscape ? new Size(1100 - 150, 850 - 150) : new Size(850 - 150, 1100 - 150);
        }

        public static SheetPageLayout Create(Sheet sheet, Size printable, bool usedRangeOnly)
        {
            var layout = new SheetPageLayout();
            int lastColumn = Math.Max(sheet.LastColumn, 0);
            int lastRow = Math.Max(sheet.LastRow, 0);
            foreach (Picture picture in sheet.Pictures)
            {
                lastColumn = Math.Max(lastColumn, (int)Math.Ceiling(picture.Range.Right) - 1);
                lastRow = Math.Max(lastRow, (int)Math.Ceiling(picture.Range.Bottom) - 1);
            }
            if (!usedRangeOnly)
            {
                // Without the used-range limit the columns run on until the page is full.
                double width = 0;
                int col = 0;
                while (width + sheet.GetColumnWidth(col) <= printable.Width) width += sheet.GetColumnWidth(col++);
                lastColumn = Math.Max(lastColumn, col);
            }
            Split(layout.ColumnBands, lastColumn, sheet.GetColumnWidth, printable.Width);
            Split(layout.RowBands, lastRow, sheet.GetRowHeight, printable.Height - 2 * HeaderHeight);
            return layout;
        }

        private static void Split(List<Tuple<int, int>> bands, int last, Func<int, double> size, double available)
        {
            int start = 0;
            double used = 0;
            for (int index = 0; index <= last; index++)
            {
                if (index > start && used + size(index) > available)
                {
                    bands.Add(Tuple.Create(start, index - 1));
                    start = index;
                    used = 0;
                }
                used += size(index);
            }
            bands.Add(Tuple.Create(start, last));
        }
    }
}

namespace Mivotor.Common.Controls.SpreadsheetControl
{
    public class CellAlignment
    {
        public CellAlignment(CellHorizontalAlign horizontal, CellVerticalAlign vertical) { Horizontal = horizontal; Vertical = vertical; }
        public CellHorizontalAlign Horizontal { get; }
        public CellVerticalAlign Vertical { get; }
    }

    /// <summary>While open, switching the current sheet raises no change notification.</summary>
    public sealed class SuppressCurrentSheetChange : IDisposable
    {
        private readonly Workbook m_Workbook;
        public SuppressCurrentSheetChange(IWorkbook workbook) { m_Workbook = workbook as Workbook; if (m_Workbook != null) m_Workbook.SuppressedSheetChanges++; }
        public void Dispose() { if (m_Workbook != null) m_Workbook.SuppressedSheetChanges--; }
    }

    /// <summary>While open, moving the selection counts as no current-cell change (the stand-in raises none).</summary>
    public sealed class SuppressCurrentCellChange : IDisposable
    {
        public SuppressCurrentCellChange(IWorkbook workbook) { }
        public void Dispose() { }
    }
}
