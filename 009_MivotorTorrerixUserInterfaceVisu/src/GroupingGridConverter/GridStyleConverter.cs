/*
 * Copies a Syncfusion grid cell style onto a cell range of a sheet through the sheet's cell
 * renderer. CopyStyle runs the font, background, border and alignment copies in turn, then sets
 * word wrap. The copy steps take the range as an argument, but WordWrap does not, so it is set
 * while the renderer's selection is pointed at the range; the earlier selection is put back
 * afterwards. Border, weight and alignment values with no direct counterpart map to the nearest or
 * default value.
 */
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.Printing.GroupingGridConverter
{
	internal class GridStyleConverter
	{
		public static void CopyStyle( GridStyleInfo gridStyle, Mivotor.Common.Controls.ISheet sheet, Mivotor.Common.Controls.CellRange range )
		{
			GridStyleConverter.CopyFont( gridStyle, sheet, range );
			GridStyleConverter.CopyBrush( gridStyle, sheet, range );
			GridStyleConverter.CopyBorders( gridStyle, sheet, range );
			GridStyleConverter.CopyAlignment( gridStyle, sheet, range );

			// The selection is swapped while current-cell change is suppressed, and it is restored
			// before the scope is disposed.
			using ( new Mivotor.Common.Controls.SpreadsheetControl.SuppressCurrentCellChange( sheet.Workbook ) )
			{
				Mivotor.Common.Controls.CellRange currentSelection = sheet.CellRenderer.Selection;
				sheet.CellRenderer.Selection = range;
				sheet.CellRenderer.WordWrap = gridStyle.WrapText;
				sheet.CellRenderer.Selection = currentSelection;
			}
		}

		public static void CopyFont( GridStyleInfo gridStyle, Mivotor.Common.Controls.ISheet sheet, Mivotor.Common.Controls.CellRange range )
		{
			// Colors are compared by ARGB because Color equality also checks names, so Color.Red
			// and FromArgb(255, 255, 0, 0) would count as different. The color is written only
			// when the values differ, while the font is always set.
			System.Drawing.Color fontColor = sheet.CellRenderer.GetFontColor( range );
			if( fontColor.ToArgb() != gridStyle.TextColor.ToArgb() )
				sheet.CellRenderer.SetFontColor( range, gridStyle.TextColor );

			sheet.CellRenderer.SetFont( range, gridStyle.Font.GdipFont );
		}

		public static void CopyBrush( GridStyleInfo gridStyle, Mivotor.Common.Controls.ISheet sheet, Mivotor.Common.Controls.CellRange range )
		{
			// The background is replaced with a new CellBackground built from the color only when
			// the ARGB value differs.
			System.Drawing.Color bkgColor = sheet.CellRenderer.GetCellBackground( range ).BackgroundColor;
			if( bkgColor.ToArgb() != gridStyle.BackColor.ToArgb() )
				sheet.CellRenderer.SetCellBackground( range, new Mivotor.Common.Controls.CellBackground( gridStyle.BackColor ) );
		}

		public static void CopyAlignment( GridStyleInfo gridStyle, Mivotor.Common.Controls.ISheet sheet, Mivotor.Common.Controls.CellRange range )
		{
			Mivotor.Common.Controls.CellHorizontalAlign htAlign;
			switch (gridStyle.HorizontalAlignment)
			{
				case GridHorizontalAlignment.Right:
					htAlign = Mivotor.Common.Controls.CellHorizontalAlign.Right;
					break;

				case GridHorizontalAlignment.Left:
					htAlign = Mivotor.Common.Controls.CellHorizontalAlign.Left;
					break;

				case GridHorizontalAlignment.Center:
					htAlign = Mivotor.Common.Controls.CellHorizontalAlign.Center;
					break;

				// Any other horizontal value falls back to General.
				default:
					htAlign = Mivotor.Common.Controls.CellHorizontalAlign.General;
					break;
			}

			Mivotor.Common.Controls.CellVerticalAlign vtAlign;
			switch (gridStyle.VerticalAlignment)
			{
				case GridVerticalAlignment.Middle:
					vtAlign = Mivotor.Common.Controls.CellVerticalAlign.Middle;
					break;

				case GridVerticalAlignment.Top:
					vtAlign = Mivotor.Common.Controls.CellVerticalAlign.Top;
					break;

				case GridVerticalAlignment.Bottom:
					vtAlign = Mivotor.Common.Controls.CellVerticalAlign.Bottom;
					break;

				// Any other vertical value falls back to Default.
				default:
					vtAlign = Mivotor.Common.Controls.CellVerticalAlign.Default;
					break;
			}

			sheet.CellRenderer.SetCellAlign( range, new Mivotor.Common.Controls.SpreadsheetControl.CellAlignment( htAlign, vtAlign ) );
		}

		public static void CopyBorders( GridStyleInfo gridStyle, Mivotor.Common.Controls.ISheet sheet, Mivotor.Common.Controls.CellRange range )
		{
			GridBordersInfo borders = gridStyle.Borders;

			// A side whose mapped style is None is skipped, so the range keeps whatever border it
			// had on that side. Grid borders set to Standard also map to None and are skipped.
			Mivotor.Common.Controls.CellBorderFormat borderLeft = GetBorderFormat( borders[GridBorderSide.Left] );
			if (borderLeft.BorderStyle != Mivotor.Common.Controls.CellBorderStyle.None)
				sheet.CellRenderer.SetCellBorderFormat( range, borderLeft, Mivotor.Common.Controls.CellBorder.Left );

			Mivotor.Common.Controls.CellBorderFormat borderRight = GetBorderFormat( borders[GridBorderSide.Right] );
			if (borderRight.BorderStyle != Mivotor.Common.Controls.CellBorderStyle.None)
				sheet.CellRenderer.SetCellBorderFormat( range, borderRight, Mivotor.Common.Controls.CellBorder.Right );

			Mivotor.Common.Controls.CellBorderFormat borderTop = GetBorderFormat( borders[GridBorderSide.Top] );
			if (borderTop.BorderStyle != Mivotor.Common.Controls.CellBorderStyle.None)
				sheet.CellRenderer.SetCellBorderFormat( range, borderTop, Mivotor.Common.Controls.CellBorder.Top );

			Mivotor.Common.Controls.CellBorderFormat borderBottom = GetBorderFormat( borders[GridBorderSide.Bottom] );
			if (borderBottom.BorderStyle != Mivotor.Common.Controls.CellBorderStyle.None)
				sheet.CellRenderer.SetCellBorderFormat( range, borderBottom, Mivotor.Common.Controls.CellBorder.Bottom );
		}

		private static Mivotor.Common.Controls.CellBorderFormat GetBorderFormat( GridBorder gridBorder )
		{
			// A format combines the mapped style and weight, and it takes the grid border's color
			// as is.
			Mivotor.Common.Controls.CellBorderStyle borderStyle = GetBorderStyle( gridBorder );
			Mivotor.Common.Controls.CellBorderWeight borderWeight = GetBorderWeight( gridBorder );
			System.Drawing.Color borderColor = gridBorder.Color;
			return new Mivotor.Common.Controls.CellBorderFormat( borderStyle, borderWeight, borderColor );
		}

		private static Mivotor.Common.Controls.CellBorderStyle GetBorderStyle( GridBorder gridBorder )
		{
			GridBorderStyle style = gridBorder.Style;
			switch (style)
			{
				case GridBorderStyle.None:
				// Standard is handled the same as None, so no border is written for it.
				case GridBorderStyle.Standard:
					return Mivotor.Common.Controls.CellBorderStyle.None;

				case GridBorderStyle.Dotted:
					return Mivotor.Common.Controls.CellBorderStyle.Dotted;

				case GridBorderStyle.Dashed:
					return Mivotor.Common.Controls.CellBorderStyle.Dashed;

				case GridBorderStyle.Solid:
				// The renderer is given no dash-dot patterns here, so DashDot and DashDotDot are
				// drawn solid.
				case GridBorderStyle.DashDot:
				case GridBorderStyle.DashDotDot:
					return Mivotor.Common.Controls.CellBorderStyle.Solid;
			}
			return Mivotor.Common.Controls.CellBorderStyle.None;
		}

		private static Mivotor.Common.Controls.CellBorderWeight GetBorderWeight( GridBorder gridBorder )
		{
			GridBorderWeight weight = gridBorder.Weight;
			switch (weight)
			{
				// The scale shifts down by one step: Thin becomes Hairline and ExtraThin becomes
				// Thin. Medium stays Medium, and Thick or heavier all become Thick.
				case GridBorderWeight.Thin:
					return Mivotor.Common.Controls.CellBorderWeight.Hairline;

				case GridBorderWeight.Thick:
				case GridBorderWeight.ExtraThick:
				case GridBorderWeight.ExtraExtraThick:
					return Mivotor.Common.Controls.CellBorderWeight.Thick;

				case GridBorderWeight.Medium:
					return Mivotor.Common.Controls.CellBorderWeight.Medium;

				case GridBorderWeight.ExtraThin:
					return Mivotor.Common.Controls.CellBorderWeight.Thin;
			}
			// Weights not listed above default to Hairline, which matches Thin.
			return Mivotor.Common.Controls.CellBorderWeight.Hairline;
		}
	}
}
