// Stand-in for the Formula One spreadsheet COM component (CM7RE), which can't be had here. It holds
// only the members FormatUtilities (part 010) calls: one sheet of cells that keep a number or an
// entry, a cell format with an invariant and a localized number format code, and the cell's text
// formatted with that code (through the NuGet package ExcelNumberFormat). An invalid format code
// raises a COMException, as the component does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using ExcelNumberFormat;

namespace CM7RE
{
    /// <summary>Stand-in: the spreadsheet book interface.</summary>
    public interface F1Book
    {
        void SetActiveCell(int row, int column);
        void set_NumberRC(int row, int column, double value);
        F1CellFormat GetCellFormat();
        void SetCellFormat(F1CellFormat cellFormat);
        string get_FormattedTextRC(int row, int column);
        void set_EntryRC(int row, int column, string entry);
        string get_TextRC(int row, int column);
    }

    /// <summary>Stand-in: the number format of the active cell; index 0 is the only one kept.</summary>
    public interface F1CellFormat
    {
        void set_NumberFormat(int index, string format);
        string get_NumberFormat(int index);
        void set_NumberFormatLocal(int index, string format);
        string get_NumberFormatLocal(int index);
    }

    /// <summary>Stand-in: a book of cells, each a number or an entry text with its format code.</summary>
    public class F1BookClass : F1Book
    {
        private class Cell
        {
            public double? Number;
            public string Entry;
            public string Format = "General";
        }

        private readonly Dictionary<long, Cell> m_Cells = new Dictionary<long, Cell>();
        private int m_ActiveRow = 1;
        private int m_ActiveColumn = 1;

        private Cell GetCell(int row, int column)
        {
            long key = ((long)row << 32) | (uint)column;
            Cell cell;
            if (!m_Cells.TryGetValue(key, out cell))
            {
                cell = new Cell();
                m_Cells[key] = cell;
            }
            return cell;
        }

        public void SetActiveCell(int row, int column)
        {
            m_ActiveRow = row;
            m_ActiveColumn = column;
        }

        public void set_NumberRC(int row, int column, double value)
        {
            Cell cell = GetCell(row, column);
            cell.Number = value;
            cell.Entry = null;
        }

        public F1CellFormat GetCellFormat()
        {
            return new CellFormat(GetCell(m_ActiveRow, m_ActiveColumn).Format);
        }

        public void SetCellFormat(F1CellFormat cellFormat)
        {
            string code = cellFormat.get_NumberFormat(0);
            CellFormat.Validate(code);
            GetCell(m_ActiveRow, m_ActiveColumn).Format = code;
        }

        public string get_FormattedTextRC(int row, int column)
        {
            Cell cell = GetCell(row, column);
            if (cell.Number == null)
                return cell.Entry ?? string.Empty;
            return new NumberFormat(cell.Format).Format(cell.Number.Value, CultureInfo.CurrentCulture);
        }

        /// <summary>A number or text is kept as entered; a formula ("=…") can't be computed here.</summary>
        public void set_EntryRC(int row, int column, string entry)
        {
            if (entry != null && entry.StartsWith("="))
                throw new COMException("Formulas are not computed by the Formula One stand-in.");
            Cell cell = GetCell(row, column);
            double number;
            if (double.TryParse(entry, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
            {
                cell.Number = number;
                cell.Entry = null;
            }
            else
            {
                cell.Number = null;
                cell.Entry = entry ?? string.Empty;
            }
        }

        public string get_TextRC(int row, int column)
        {
            return get_FormattedTextRC(row, column);
        }
    }

    /// <summary>
    /// Stand-in: a format code kept in invariant syntax ('.' decimal, ',' thousands); the localized
    /// syntax uses the current culture's separators, swapped outside quoted and escaped text.
    /// </summary>
    internal class CellFormat : F1CellFormat
    {
        private string m_Code;

        public CellFormat(string code)
        {
            m_Code = code;
        }

        internal static void Validate(string code)
        {
            if (string.IsNullOrEmpty(code) || !new NumberFormat(code).IsValid)
                throw new COMException("Invalid number format: " + code);
        }

        public void set_NumberFormat(int index, string format)
        {
            Validate(format);
            m_Code = format;
        }

        public string get_NumberFormat(int index)
        {
            return m_Code;
        }

        public void set_NumberFormatLocal(int index, string format)
        {
            NumberFormatInfo info = CultureInfo.CurrentCulture.NumberFormat;
            string code = Translate(format, info.NumberDecimalSeparator, info.NumberGroupSeparator, ".", ",");
            Validate(code);
            m_Code = code;
        }

        public string get_NumberFormatLocal(int index)
        {
            NumberFormatInfo info = CultureInfo.CurrentCulture.NumberFormat;
            return Translate(m_Code, ".", ",", info.NumberDecimalSeparator, info.NumberGroupSeparator);
        }

        /// <summary>Swaps the decimal and thousands separators outside "quoted" text, \-escapes and [brackets].</summary>
        private static string Translate(string code, string fromDecimal, string fromGroup, string toDecimal, string toGroup)
        {
            if (code == null)
                return null;
            var result = new StringBuilder(code.Length);
            for (int i = 0; i < code.Length; i++)
            {
                char c = code[i];
                if (c == '"' || c == '[')
                {
                    int end = code.IndexOf(c == '"' ? '"' : ']', i + 1);
                    if (end < 0)
                        end = code.Length - 1;
                    result.Append(code, i, end - i + 1);
                    i = end;
                }
                else if (c == '\\' && i + 1 < code.Length)
                {
                    result.Append(code, i, 2);
                    i++;
                }
                else if (fromDecimal.Length > 0 && string.CompareOrdinal(code, i, fromDecimal, 0, fromDecimal.Length) == 0)
                {
                    result.Append(toDecimal);
                    i += fromDecimal.Length - 1;
                }
                else if (fromGroup.Length > 0 && string.CompareOrdinal(code, i, fromGroup, 0, fromGroup.Length) == 0)
                {
                    result.Append(toGroup);
                    i += fromGroup.Length - 1;
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }
    }
}
