// Stand-in for the platform's print contracts (Mivotor.Torrerix.CommonControls.Printing): the
// print document and sheet interfaces, header/footer markup, printer look-ups and formatting.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using Mivotor.Common.Controls;

namespace Mivotor.Torrerix.CommonControls.Printing
{
    /// <summary>What a print document prints: the data items the host had selected.</summary>
    public interface IPrintDataContext { }

    public interface IPrintDocument : IDisposable
    {
        IPrintDataContext Context { get; }
        IEnumerable<IPrintSheet> Sheets { get; }
        PrinterSettings PrinterSettings { get; set; }
        IPrintSheet this[string name] { get; }
        IPrintSheet AddSheet(string name);
    }

    public interface IPrintSheet
    {
        ISheet Renderer { get; }
    }

    /// <summary>An object that writes itself into a print sheet from a row on and returns the next free row.</summary>
    public interface IPrintableObject
    {
        int WriteTo(IPrintSheet sheet, int row);
    }

    /// <summary>A grid cell renderer that draws an image.</summary>
    public interface IImageCell
    {
        Image GetImage(int rowIndex, int colIndex);
    }

    public static class HeaderFooterParser
    {
        /// <summary>The text as header/footer markup in the given font, e.g. "&lt;FONT=Arial,8,BOLD&gt;Page {PageNumber}&lt;/FONT&gt;".</summary>
        public static string FormatFrom(string text, Font font)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            if (font == null) return text;
            string style = font.Bold && font.Italic ? "BOLDITALIC" : font.Bold ? "BOLD" : font.Italic ? "ITALIC" : "NORMAL";
            return string.Format(CultureInfo.InvariantCulture, "<FONT={0},{1},{2}>{3}</FONT>", font.Name, font.SizeInPoints, style, text);
        }
    }

    public static class PrinterSettingsCloner
    {
        public static PrinterSettings ClonePrinterSettings(PrinterSettings settings)
        {
            return settings == null ? new PrinterSettings() : (PrinterSettings)settings.Clone();
        }
    }

    public static class PrintEngineUtilities
    {
        public static bool IsAnyPrinterInstalled(out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                if (PrinterSettings.InstalledPrinters.Count > 0) return true;
            }
            catch (Exception exception)
            {
                errorMessage = exception.Message;
                return false;
            }
            errorMessage = "No printer is installed. Install a printer to print.";
            return false;
        }
    }
}

namespace Mivotor.Torrerix.CommonControls.Printing.Utilities
{
    public static class StringFormatHelper
    {
        /// <summary>A value followed by its unit: "12.5" and "min" give "12.5 min".</summary>
        public static string Combine(string value, string unit)
        {
            if (string.IsNullOrEmpty(unit)) return value;
            return value + " " + unit;
        }
    }
}
