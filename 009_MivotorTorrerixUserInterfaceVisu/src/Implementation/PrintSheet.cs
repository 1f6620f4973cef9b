/*
 * Writes content into one sheet of a print document, row by row, through the sheet description's
 * renderer. Most write methods take a start row and return the next free row so callers can chain
 * them; writing a property at row 5 returns 6. Names, headlines, check boxes and grids go to
 * column 0, and values go to column 3. Three fonts are parsed from resources on first use and
 * cached in static fields shared by all instances. WriteText, WriteImage and WriteCheckState call
 * SelectSheet first. The text and check-box writers replace any write at or past the last row with
 * an end-of-sheet message.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Common.Controls;
using Mivotor.Torrerix.CommonControls.Printing;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing.GroupingGridConverter;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Properties;
using System.ComponentModel;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Implementation
{
    /// <summary>
    /// This class represent a sheet within the printing report that is created during the printing process.
    /// Use it to add all to per each sheet the data you want to add to the exported UFPRT file or the exported PDF
    /// file.
    /// </summary>
    internal class PrintSheet : IPrintSheet, ISheetDescriptionConvertible
    {
        #region Private variables
        /// <summary>
        /// Internal so the extension class below can place grids in the same column.
        /// </summary>
        internal const int LeftCol = 0;
        /// <summary>
        /// AutoFitValueColumnWidth sizes only this column.
        /// </summary>
        private const int ValueCol = 3;

        /// <summary>
        /// Static fields, so each font is created once and then shared by every PrintSheet.
        /// </summary>
        private static Font s_HeadlineFont;
        private static Font s_PropertyNameFont;
        private static Font s_PropertyValueFont;

        IPrintDocument m_PrintDocument;
        ISheetDescription m_SheetDescription;
        readonly Color DefaultForeColor = Color.Black;
        #endregion

        #region Constructors
        public PrintSheet(IPrintDocument printDocument, ISheetDescription sheetDescription)
        {
            m_PrintDocument = printDocument;
            m_SheetDescription = sheetDescription;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Parses the resource string with the Font type converter using invariant culture. If the
        /// converter throws ArgumentException, bold Arial 10 is used instead.
        /// </summary>
        private Font HeadlineFont
        {
            get
            {
                if (s_HeadlineFont == null)
                {
                    TypeConverter converter = TypeDescriptor.GetConverter(typeof(Font));
                    try
                    {
                        s_HeadlineFont = converter.ConvertFromInvariantString(Resources.HeadlineFont) as Font;
                    }
                    catch (ArgumentException)
                    {
                        // Default font if exception occurs
                        s_HeadlineFont = new Font("Arial", 10.0f, FontStyle.Bold);
                    }
                }

                return s_HeadlineFont;
            }

        }

        /// <summary>
        /// Same lazy parse as HeadlineFont, falling back to italic Arial 8. Used for names and
        /// check-box labels.
        /// </summary>
        private Font PropertyNameFont
        {
            get
            {
                if (s_PropertyNameFont == null)
                {
                    TypeConverter converter = TypeDescriptor.GetConverter(typeof(Font));
                    try
                    {
                        s_PropertyNameFont = converter.ConvertFromInvariantString(Resources.PropertyNameFont) as Font;
                    }
                    catch (ArgumentException)
                    {
                        // Default font if exception occurs
                        s_PropertyNameFont = new Font("Arial", 8.0f, FontStyle.Italic);
                    }
                }

                return s_PropertyNameFont;
            }

        }

        /// <summary>
        /// Same lazy parse again, for values, falling back to bold Arial 8.
        /// </summary>
        private Font PropertyValueFont
        {
            get
            {
                if (s_PropertyValueFont == null)
                {
                    TypeConverter converter = TypeDescriptor.GetConverter(typeof(Font));
                    try
                    {
                        s_PropertyValueFont = converter.ConvertFromInvariantString(Resources.PropertyValueFont) as Font;
                    }
                    catch (ArgumentException)
                    {
                        // Default font if exception occurs
                        s_PropertyValueFont = new Font("Arial", 8.0f, FontStyle.Bold);
                    }
                }

                return s_PropertyValueFont;
            }

        }

        internal ISheetDescription SheetDescription
        {
            get
            {
                return m_SheetDescription;
            }
        }

        #endregion

        /// <summary>
        /// Switches the workbook's current sheet index only when the current sheet is not this
        /// renderer.
        /// </summary>
        private void SelectSheet()
        {
            // Make sure that the current sheet is only activated when necessary.
            if (Renderer.Workbook.CurrentSheet != Renderer)
            {
                Renderer.Workbook.CurrentSheetIndex = Renderer.SheetIndex;
            }
        }

        #region IPrintSheet
        public ISheet Renderer
        {
            get
            {
                return m_SheetDescription.Renderer;
            }
        }

        public IPrintDocument PrintDocument
        {
            get
            {
                return m_PrintDocument;
            }
        }

        /// <summary>
        /// Writes only while row is below MaximumRow, which keeps the last row free for the
        /// end-of-sheet message. With MaximumRow 100, rows up to 99 are written, and row 100 or
        /// beyond puts the message at row 100. The return value is row + 1 in both cases, so
        /// callers keep advancing.
        /// </summary>
        public int WriteText(string text, int col, int row, Font font, Color color)
        {
            SelectSheet();
            int endOfSheet = Renderer.CellRenderer.MaximumRow;
            if (row <= endOfSheet - 1)
            {
                Renderer.CellRenderer.SetValue(row, col, text);
                // CellRange takes the column before the row, the reverse of SetValue's argument
                // order.
                Renderer.CellRenderer.SetFont(new CellRange(col, row), font);
                Renderer.CellRenderer.SetFontColor(new CellRange(col, row), color);
            }
            else
            {
                Renderer.CellRenderer.SetValue(endOfSheet, LeftCol, Resources.EndOfSheetWasReached);
            }

            return row + 1;
        }

        public int WritePropertyName(string name, int row)
        {
            return WriteText(name, LeftCol, row, PropertyNameFont, DefaultForeColor);
        }

        public int WritePropertyValue(string value, int row)
        {
            return WriteText(value, ValueCol, row, PropertyValueFont, DefaultForeColor);
        }

        public int WritePropertyValue(string value, Color color, int row)
        {
            return WriteText(value, ValueCol, row, PropertyValueFont, color);
        }

        public int WriteHeadline(string headline, int row)
        {
            return WriteText(headline, LeftCol, row, HeadlineFont, DefaultForeColor);
        }

        public int WriteProperty(string name, string value, int row)
        {
            return WriteProperty(name, value, string.Empty, row);
        }

        /// <summary>
        /// The name is written even when value is null or empty, and in that case the value cell is
        /// left untouched. The result is row + 1 whatever WriteText did.
        /// </summary>
        public int WriteProperty(string name, string value, string unit, int row)
        {
            WriteText(name, LeftCol, row, PropertyNameFont, DefaultForeColor);

            if (!string.IsNullOrEmpty(value))
            {
                string combinedUnitAndValue;
                if (!string.IsNullOrEmpty(unit))
                {
                    // A non-empty unit is joined to the value by the shared formatting helper. An
                    // empty unit leaves the value unchanged.
                    combinedUnitAndValue = Torrerix.CommonControls.Printing.Utilities.StringFormatHelper.Combine(value, unit);
                }
                else
                {
                    combinedUnitAndValue = value;
                }

                WriteText(combinedUnitAndValue, ValueCol, row, PropertyValueFont, DefaultForeColor);
            }

            return row + 1;
        }

        /// <summary>
        /// Turns the flag into the Yes or No resource text and writes it as an ordinary property.
        /// </summary>
        public int WritePropertyYesNo(string name, bool value, int row)
        {
            string yesNo;
            if (value)
            {
                yesNo = Resources.PropertyValue_Yes;
            }
            else
            {
                yesNo = Resources.PropertyValue_No;
            }

            return WriteProperty(name, yesNo, row);
        }

        public int WriteGridGroupingControl(GridGroupingControl grid, int row)
        {
            return WriteGridGroupingControl(grid, row, false);
        }

        /// <summary>
        /// The converter returns how many rows it wrote starting at row in column 0, and adding row
        /// gives the next free row; 4 rows written from row 10 returns 14. This path does not call
        /// SelectSheet. Units are included only when includeUnits is true.
        /// </summary>
        public int WriteGridGroupingControl(GridGroupingControl grid, int row, bool includeUnits)
        {
            GroupingGridConverter.GroupingGridConverter converter = new GroupingGridConverter.GroupingGridConverter();

            int writtenrows;
            if (includeUnits)
            {
                writtenrows = converter.ConvertToSheet(grid, Renderer, row, LeftCol, ConverterOptions.Units);
            }
            else
            {
                writtenrows = converter.ConvertToSheet(grid, Renderer, row, LeftCol, ConverterOptions.Default);
            }

            return writtenrows + row;
        }

        /// <summary>
        /// Creates a picture over the given range and fills it with the image through the returned
        /// key. It returns the row after the range's bottom, truncating a fractional bottom: a
        /// bottom of 7.6 gives 8.
        /// </summary>
        public int WriteImage(Image image, GraphicalObjectCellRange cellRange)
        {
            SelectSheet();
            string key = Renderer.GraphicalObjectRenderer.CreatePicture(cellRange);
            Renderer.GraphicalObjectRenderer.UpdatePicture(key, image);
            return (int)(cellRange.Bottom + 1);
        }

        /// <summary>
        /// Draws a check-box image in column 0 of the row and writes the label, prefixed with
        /// spaces, into the same cell. It honours the same end-of-sheet limit as WriteText.
        /// </summary>
        public int WriteCheckState(CheckState checkState, string text, int row)
        {
            SelectSheet();
            int endOfSheet = Renderer.CellRenderer.MaximumRow;
            if (row <= endOfSheet - 1)
            {
                double columnWidth = Renderer.GetColumnWidth(LeftCol);
                double rowHeight = Renderer.GetRowHeight(row);

                Image image = null;
                switch (checkState)
                {
                    case CheckState.Checked:
                        {
                            image = Resources.Checked_16x16;
                            break;
                        }
                    case CheckState.Indeterminate:
                        {
                            image = Resources.Indeterminate_16x16;
                            break;
                        }
                    case CheckState.Unchecked:
                        {
                            image = Resources.UnChecked_16x16;
                            break;
                        }
                    default:
                        // A CheckState outside the three handled values writes nothing and returns
                        // the same row. Every other path advances by one.
                        return row;
                }

                // Find size in worksheet row/col units
                double width = image.Width / columnWidth;
                // Converts the image size into cell units by dividing by this column's width and
                // row's height. A 16-wide image in a column 64 wide spans 0.25 columns.
                double height = image.Height / rowHeight;

                // Offset to have a transparent margin on top and left
                GraphicalObjectCellRange range = new GraphicalObjectCellRange(LeftCol + 0.05, row + 1 - height + 0.1, LeftCol + width, row + 1);
                // The range ends at LeftCol + width and at row + 1, the bottom of this row. Its
                // start is shifted by 0.05 columns and 0.1 rows, so with height 0.8 at row 4 the
                // other edge lies at 4.3.
                string key = Renderer.GraphicalObjectRenderer.CreatePicture(range);
                Renderer.GraphicalObjectRenderer.UpdatePicture(key, image);
                Renderer.GraphicalObjectRenderer.SetObjectOutline(key, new LineFormat(Color.White, LineStyle.Line, 0.0));

                CellRange labelRange = new CellRange(LeftCol, row);
                Renderer.CellRenderer.SetValue(row, LeftCol, "      " + text);
                Renderer.CellRenderer.SetFont(labelRange, PropertyNameFont);
                Renderer.CellRenderer.SetFontColor(labelRange, DefaultForeColor);
                // The row height is fitted to the label only after the picture's height in row
                // units was computed from the height before fitting.
                Renderer.AutoFitRowHeight(labelRange);
            }
            else
            {
                Renderer.CellRenderer.SetValue(endOfSheet, LeftCol, Resources.EndOfSheetWasReached);
            }

            return row + 1;
        }

        /// <summary>
        /// The printable object writes itself and decides which row is returned.
        /// </summary>
        public int WriteObject(IPrintableObject printableObject, int row)
        {
            return printableObject.WriteTo(this, row);
        }

        /// <summary>
        /// Fits column 3 over rows 0 to the renderer's last row. Values written after this call are
        /// not taken into account.
        /// </summary>
        public void AutoFitValueColumnWidth()
        {
            Renderer.AutoFitColumnWidth(new CellRange(ValueCol, 0, ValueCol, Renderer.LastRow));
        }
        #endregion

        #region ISheetDescriptionConvertible
        ISheetDescription ISheetDescriptionConvertible.SheetDescription
        {
            get
            {
                return m_SheetDescription;
            }
        }
        #endregion

    }

    /// <summary>
    /// Lets callers pass any ConverterOptions value to any IPrintSheet, not only Default or Units.
    /// It returns rows written plus row, as PrintSheet does.
    /// </summary>
    public static class PrintSheetExtensions
    {
        public static int WriteGridGroupingControl(this IPrintSheet printSheet, GridGroupingControl grid, int row, ConverterOptions options)
        {
            GroupingGridConverter.GroupingGridConverter converter = new GroupingGridConverter.GroupingGridConverter();
            int writtenrows = converter.ConvertToSheet(grid, printSheet.Renderer, row, PrintSheet.LeftCol, options);
            return writtenrows + row;
        }
    }
}
