// Stand-in for the platform's spreadsheet printing: draws one page of a sheet (header, cells,
// borders, pictures, footer) with System.Drawing, in 1/100 inch like a printer page.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Mivotor.Common.Controls
{
    public static class SheetPainter
    {
        public static readonly Font DefaultFont = new Font("Arial", 8f);

        /// <summary>Draws page pageIndex (0-based) of the layout into bounds; fields fill {PageNumber}, {PageCount} and {#Name} in headers and footers.</summary>
        public static void DrawPage(Graphics graphics, Sheet sheet, SheetPageLayout layout, int pageIndex, Rectangle bounds, IDictionary<string, string> fields)
        {
            int columnBand = pageIndex / layout.RowBands.Count;
            int rowBand = pageIndex % layout.RowBands.Count;
            Tuple<int, int> columns = layout.ColumnBands[columnBand];
            Tuple<int, int> rows = layout.RowBands[rowBand];
            IPageSetup setup = sheet.PageSetup;

            var pageFields = new Dictionary<string, string>(fields ?? new Dictionary<string, string>());
            pageFields["PageNumber"] = (pageIndex + 1).ToString(CultureInfo.CurrentCulture);
            pageFields["PageCount"] = layout.PageCount.ToString(CultureInfo.CurrentCulture);
            var header = new Rectangle(bounds.Left, bounds.Top, bounds.Width, SheetPageLayout.HeaderHeight);
            var footer = new Rectangle(bounds.Left, bounds.Bottom - SheetPageLayout.HeaderHeight, bounds.Width, SheetPageLayout.HeaderHeight);
            DrawMarkup(graphics, setup.LeftHeader, header, StringAlignment.Near, StringAlignment.Near, pageFields);
            DrawMarkup(graphics, setup.CenterHeader, header, StringAlignment.Center, StringAlignment.Near, pageFields);
            DrawMarkup(graphics, setup.RightHeader, header, StringAlignment.Far, StringAlignment.Near, pageFields);
            DrawMarkup(graphics, setup.LeftFooter, footer, StringAlignment.Near, StringAlignment.Far, pageFields);
            DrawMarkup(graphics, setup.CenterFooter, footer, StringAlignment.Center, StringAlignment.Far, pageFields);
            DrawMarkup(graphics, setup.RightFooter, footer, StringAlignment.Far, StringAlignment.Far, pageFields);

            // Cell positions on this page.
            var x = new Dictionary<int, float>();
            var y = new Dictionary<int, float>();
            float left = bounds.Left, top = bounds.Top + SheetPageLayout.HeaderHeight;
            for (int col = columns.Item1; col <= columns.Item2 + 1; col++) { x[col] = left; left += (float)sheet.GetColumnWidth(col); }
            for (int row = rows.Item1; row <= rows.Item2 + 1; row++) { y[row] = top; top += (float)sheet.GetRowHeight(row); }

            GraphicsState state = graphics.Save();
            graphics.SetClip(new RectangleF(bounds.Left, bounds.Top + SheetPageLayout.HeaderHeight, bounds.Width, bounds.Height - 2 * SheetPageLayout.HeaderHeight));
            for (int row = rows.Item1; row <= rows.Item2; row++)
                for (int col = columns.Item1; col <= columns.Item2; col++)
                {
                    var rect = RectangleF.FromLTRB(x[col], y[row], x[col + 1], y[row + 1]);
                    Cell cell = sheet.GetCell(row, col);
                    if (setup.PrintGridlines)
                        graphics.DrawRectangle(Pens.LightGray, rect.X, rect.Y, rect.Width, rect.Height);
                    if (cell == null) continue;
                    if (cell.Background.A > 0 && cell.Background.ToArgb() != Color.White.ToArgb())
                        using (var brush = new SolidBrush(cell.Background)) graphics.FillRectangle(brush, rect);
                }
            // Text after all backgrounds, so text running on into empty neighbours stays visible.
            for (int row = rows.Item1; row <= rows.Item2; row++)
                for (int col = columns.Item1; col <= columns.Item2; col++)
                {
                    Cell cell = sheet.GetCell(row, col);
                    if (cell != null)
                        DrawText(graphics, sheet, cell, row, col, RectangleF.FromLTRB(x[col], y[row], x[col + 1], y[row + 1]), x, columns.Item2);
                }
            for (int row = rows.Item1; row <= rows.Item2; row++)
                for (int col = columns.Item1; col <= columns.Item2; col++)
                {
                    Cell cell = sheet.GetCell(row, col);
                    if (cell != null)
                        DrawBorders(graphics, cell, RectangleF.FromLTRB(x[col], y[row], x[col + 1], y[row + 1]));
                }
            foreach (Picture picture in sheet.Pictures)
                DrawPicture(graphics, sheet, picture, columns, rows, x, y);
            graphics.Restore(state);
        }

        private static void DrawText(Graphics graphics, Sheet sheet, Cell cell, int row, int col, RectangleF rect, Dictionary<int, float> x, int lastColumn)
        {
            if (string.IsNullOrEmpty(cell.Text)) return;
            double number;
            bool isNumber = double.TryParse(cell.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out number);
            var format = new StringFormat
            {
                Alignment = cell.HorizontalAlign == CellHorizontalAlign.Center ? StringAlignment.Center
                    : cell.HorizontalAlign == CellHorizontalAlign.Right || (cell.HorizontalAlign == CellHorizontalAlign.General && isNumber) ? StringAlignment.Far
                    : StringAlignment.Near,
                LineAlignment = cell.VerticalAlign == CellVerticalAlign.Top ? StringAlignment.Near
                    : cell.VerticalAlign == CellVerticalAlign.Middle ? StringAlignment.Center : StringAlignment.Far,
                Trimming = StringTrimming.None
            };
            if (!cell.WordWrap) format.FormatFlags |= StringFormatFlags.NoWrap;
            RectangleF textRect = rect;
            // Left-aligned text that does not wrap runs on over empty cells to its right.
            if (!cell.WordWrap && format.Alignment == StringAlignment.Near)
                for (int next = col + 1; next <= lastColumn && string.IsNullOrEmpty(sheet.GetText(row, next)); next++)
                    textRect = RectangleF.FromLTRB(textRect.Left, textRect.Top, x[next + 1], textRect.Bottom);
            textRect.Inflate(-2, -1);
            using (var brush = new SolidBrush(cell.FontColor.A == 0 ? Color.Black : cell.FontColor))
                graphics.DrawString(cell.Text, cell.Font ?? DefaultFont, brush, textRect, format);
        }

        private static void DrawBorders(Graphics graphics, Cell cell, RectangleF rect)
        {
            for (int side = 0; side < 4; side++)
            {
                CellBorderFormat border = cell.Borders[side];
                if (border == null || border.BorderStyle == CellBorderStyle.None) continue;
                float width = border.BorderWeight == CellBorderWeight.Thick ? 2.5f : border.BorderWeight == CellBorderWeight.Medium ? 1.5f : 0.75f;
                using (var pen = new Pen(border.Color.A == 0 ? Color.Black : border.Color, width))
                {
                    if (border.BorderStyle == CellBorderStyle.Dotted) pen.DashStyle = DashStyle.Dot;
                    if (border.BorderStyle == CellBorderStyle.Dashed) pen.DashStyle = DashStyle.Dash;
                    switch ((CellBorder)side)
                    {
                        case CellBorder.Left: graphics.DrawLine(pen, rect.Left, rect.Top, rect.Left, rect.Bottom); break;
                        case CellBorder.Right: graphics.DrawLine(pen, rect.Right, rect.Top, rect.Right, rect.Bottom); break;
                        case CellBorder.Top: graphics.DrawLine(pen, rect.Left, rect.Top, rect.Right, rect.Top); break;
                        default: graphics.DrawLine(pen, rect.Left, rect.Bottom, rect.Right, rect.Bottom); break;
                    }
                }
            }
        }

        private static void DrawPicture(Graphics graphics, Sheet sheet, Picture picture, Tuple<int, int> columns, Tuple<int, int> rows,
                                        Dictionary<int, float> x, Dictionary<int, float> y)
        {
            int col = (int)Math.Floor(picture.Range.Left), row = (int)Math.Floor(picture.Range.Top);
            if (picture.Image == null || col < columns.Item1 || col > columns.Item2 || row < rows.Item1 || row > rows.Item2)
                return;
            Func<double, float> toX = value => x[(int)Math.Floor(value)] + (float)((value - Math.Floor(value)) * sheet.GetColumnWidth((int)Math.Floor(value)));
            Func<double, float> toY = value => y[(int)Math.Floor(value)] + (float)((value - Math.Floor(value)) * sheet.GetRowHeight((int)Math.Floor(value)));
            if ((int)Math.Floor(picture.Range.Right) > columns.Item2 + 1 || (int)Math.Floor(picture.Range.Bottom) > rows.Item2 + 1)
                return;
            var rect = RectangleF.FromLTRB(toX(picture.Range.Left), toY(picture.Range.Top), toX(picture.Range.Right), toY(picture.Range.Bottom));
            graphics.DrawImage(picture.Image, rect);
            if (picture.Outline != null && picture.Outline.Style != LineStyle.None && picture.Outline.Width > 0)
                using (var pen = new Pen(picture.Outline.Color, (float)picture.Outline.Width))
                    graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// Draws header/footer markup: &lt;br&gt; breaks lines, &lt;FONT=name,size,style&gt; sets the font,
        /// &lt;b&gt; makes bold, other tags are dropped; {Field} and {#Field} are filled from fields (unknown ones stay empty).
        /// </summary>
        public static void DrawMarkup(Graphics graphics, string markup, Rectangle area, StringAlignment alignment, StringAlignment lineAlignment,
                                      IDictionary<string, string> fields)
        {
            if (string.IsNullOrEmpty(markup)) return;
            string text = Regex.Replace(markup, @"\{#?(\w+)\}", match =>
            {
                string value;
                return fields.TryGetValue(match.Groups[1].Value, out value) ? value : string.Empty;
            });
            Font font = DefaultFont;
            Match fontTag = Regex.Match(text, @"<FONT=([^,>]+),\s*([\d.]+)(?:,\s*(\w+))?>", RegexOptions.IgnoreCase);
            if (fontTag.Success)
            {
                FontStyle style = FontStyle.Regular;
                string styleName = fontTag.Groups[3].Value.ToUpperInvariant();
                if (styleName.Contains("BOLD") || Regex.IsMatch(text, "<b>", RegexOptions.IgnoreCase)) style |= FontStyle.Bold;
                if (styleName.Contains("ITALIC")) style |= FontStyle.Italic;
                font = new Font(fontTag.Groups[1].Value, float.Parse(fontTag.Groups[2].Value, CultureInfo.InvariantCulture), style);
            }
            text = Regex.Replace(text, "<br>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            using (var format = new StringFormat { Alignment = alignment, LineAlignment = lineAlignment })
                graphics.DrawString(text, font, Brushes.Black, area, format);
        }
    }
}
