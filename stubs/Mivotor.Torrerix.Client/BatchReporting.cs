// Stand-in for the platform's batch report engines: lays the printed sheets of a report
// definition out on pages per injection, and prints them (System.Drawing.Printing), previews them
// or exports them to PDF (PDFsharp, one page image per page).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using Mivotor.Common.Controls;
using Mivotor.Torrerix.CommonControls.Printing;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.UserInterface.VisualComponents.BatchReporting.Previewing;
using Mivotor.Torrerix.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.BatchReporting.ReportLog
{
    /// <summary>The errors of one batch run; the engines collect them instead of throwing.</summary>
    public class BatchReportLog
    {
        public List<string> Errors { get; } = new List<string>();
        public bool HasError { get { return Errors.Count > 0; } }
        public string FirstError { get { return Errors.FirstOrDefault(); } }
        public void AddError(string message) { Errors.Add(message); }
    }
}

namespace Mivotor.Torrerix.UserInterface.VisualComponents.BatchReporting
{
    public enum BatchMode { SingleReport, SepareteReportsByInjection }

    public class BatchReportInjectionCollection : List<IInjection>
    {
        public BatchReportInjectionCollection(List<IInjection> injections) : base(injections) { }

        /// <summary>The injections to report on, with the item they were selected in and the injections selected.</summary>
        public BatchReportInjectionCollection(IDataItem source, IEnumerable<IInjection> injections, IEnumerable<IInjection> selectedInjections, bool selectedOnly)
            : base(selectedOnly ? selectedInjections : injections)
        {
        }
    }

    public static class Utilities
    {
        public static void CheckPrintingHasSequenceChangedExteranlly(ISequence sequence)
        {
            if (sequence != null && sequence.HasChangedExternally())
                throw new InvalidOperationException(string.Format("The sequence '{0}' was changed by another user. Reload it before printing.", sequence.Name));
        }

        public static void CheckExportingHasSequenceChangedExteranlly(ISequence sequence)
        {
            if (sequence != null && sequence.HasChangedExternally())
                throw new InvalidOperationException(string.Format("The sequence '{0}' was changed by another user. Reload it before exporting.", sequence.Name));
        }
    }

    /// <summary>One page of a report: a page of a printed sheet for one injection.</summary>
    public class ReportPage
    {
        public Sheet Sheet;
        public SheetPageLayout Layout;
        public int PageIndex;
        public Dictionary<string, string> Fields;

        public bool Landscape { get { return Sheet.PageSetup.Orientation == PageOrientation.Landscape; } }

        /// <summary>The page size in 1/100 inch (Letter).</summary>
        public Size PageSize { get { return Landscape ? new Size(1100, 850) : new Size(850, 1100); } }

        public void Draw(Graphics graphics, Rectangle marginBounds)
        {
            SheetPainter.DrawPage(graphics, Sheet, Layout, PageIndex, marginBounds, Fields);
        }

        /// <summary>The page drawn on white paper at the given resolution.</summary>
        public Bitmap Render(float dpi)
        {
            var bitmap = new Bitmap((int)(PageSize.Width * dpi / 100), (int)(PageSize.Height * dpi / 100));
            bitmap.SetResolution(dpi, dpi);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                graphics.ScaleTransform(dpi / 100, dpi / 100);
                Draw(graphics, new Rectangle(75, 75, PageSize.Width - 150, PageSize.Height - 150));
            }
            return bitmap;
        }
    }

    public static class ReportPages
    {
        /// <summary>The pages of the sheets whose setup prints, for each injection in turn.</summary>
        public static List<ReportPage> Create(IReportDefinition reportDefinition, IEnumerable<IInjection> injections, SheetSetupCollection setups)
        {
            var pages = new List<ReportPage>();
            foreach (IInjection injection in injections)
            {
                var fields = new Dictionary<string, string>
                {
                    { "InjectionName", injection.Name ?? string.Empty },
                    { "SequenceName", injection.Sequence == null ? string.Empty : injection.Sequence.Name },
                };
                foreach (ISheetDescription description in reportDefinition.SheetCollection)
                {
                    if (!setups.IsPrinted(description.Name)) continue;
                    var sheet = (Sheet)description.Renderer;
                    SheetPageLayout layout = SheetPageLayout.Create(sheet, SheetPageLayout.PrintableArea(sheet.PageSetup.Orientation), true);
                    for (int index = 0; index < layout.PageCount; index++)
                        pages.Add(new ReportPage { Sheet = sheet, Layout = layout, PageIndex = index, Fields = fields });
                }
            }
            return pages;
        }

        /// <summary>Prints the pages on the printer the settings name.</summary>
        public static void Print(IList<ReportPage> pages, PrinterSettings printerSettings, string documentName)
        {
            using (var document = new PrintDocument { PrinterSettings = printerSettings, DocumentName = documentName })
            {
                int next = 0;
                document.QueryPageSettings += (sender, e) => { if (next < pages.Count) e.PageSettings.Landscape = pages[next].Landscape; };
                document.PrintPage += (sender, e) =>
                {
                    pages[next].Draw(e.Graphics, e.MarginBounds);
                    next++;
                    e.HasMorePages = next < pages.Count;
                };
                document.Print();
            }
        }
    }

    public class BatchPrintEngine
    {
        public BatchReportLog Log { get; private set; } = new BatchReportLog();

        public void Print(IReportDefinition reportDefinition, BatchReportInjectionCollection injections, string reportName,
                          IPrintSettings printSettings, BatchMode batchMode)
        {
            Log = new BatchReportLog();
            List<ReportPage> pages = ReportPages.Create(reportDefinition, injections, printSettings.SheetSetupCollection);
            if (pages.Count == 0)
            {
                Log.AddError("The report has no sheet to print.");
                return;
            }
            try
            {
                ReportPages.Print(pages, printSettings.ReadPrinterSettings(), reportName);
            }
            catch (Exception exception)
            {
                Log.AddError("Printing failed: " + exception.Message);
            }
        }

        public IInjectionPrintPreviewer CreatePrintPreview(IReportDefinition reportDefinition, BatchReportInjectionCollection injections,
                                                           string reportName, IPrintSettings printSettings, IPrintDataContext context)
        {
            Log = new BatchReportLog();
            List<ReportPage> pages = ReportPages.Create(reportDefinition, injections, printSettings.SheetSetupCollection);
            if (pages.Count == 0)
                Log.AddError("The report has no sheet to preview.");
            return new InjectionPrintPreviewer(pages, printSettings, reportName);
        }
    }

    public class BatchExportEngine
    {
        public BatchReportLog Log { get; private set; } = new BatchReportLog();

        /// <summary>
        /// Writes the PDF export: the file name formula (without ".pdf") names the file; with one
        /// report per injection and several injections each file gets the injection's number.
        /// </summary>
        public void Export(IReportDefinition reportDefinition, BatchReportInjectionCollection injections, string reportName,
                           IExportSettings exportSettings, BatchMode batchMode)
        {
            Log = new BatchReportLog();
            if (exportSettings.ExportRawDataToText || exportSettings.ExportResultsToExcel || exportSettings.ExportResultsToText || exportSettings.CallExternalProgram)
                Log.AddError("Only the PDF export is available here.");
            if (!exportSettings.ExportResultsToPDF) return;

            List<List<IInjection>> reports = batchMode == BatchMode.SepareteReportsByInjection
                ? injections.Select(injection => new List<IInjection> { injection }).ToList()
                : new List<List<IInjection>> { injections.ToList() };
            for (int index = 0; index < reports.Count; index++)
            {
                string fileName = exportSettings.PDFResultParameters.FileNameFormula + (reports.Count > 1 ? "_" + (index + 1) : string.Empty) + ".pdf";
                List<ReportPage> pages = ReportPages.Create(reportDefinition, reports[index], exportSettings.PDFResultParameters.SheetSetupCollection);
                if (pages.Count == 0)
                {
                    Log.AddError("The report has no sheet to export.");
                    continue;
                }
                try
                {
                    WritePdf(pages, fileName);
                }
                catch (Exception exception)
                {
                    Log.AddError("The PDF export to '" + fileName + "' failed: " + exception.Message);
                }
            }
        }

        private static void WritePdf(IEnumerable<ReportPage> pages, string fileName)
        {
            using (var document = new PdfDocument())
            {
                foreach (ReportPage page in pages)
                {
                    PdfPage pdfPage = document.AddPage();
                    pdfPage.Width = XUnit.FromPoint(page.PageSize.Width * 0.72);
                    pdfPage.Height = XUnit.FromPoint(page.PageSize.Height * 0.72);
                    using (Bitmap bitmap = page.Render(150))
                    using (var stream = new MemoryStream())
                    {
                        bitmap.Save(stream, ImageFormat.Png);
                        stream.Position = 0;
                        using (XGraphics graphics = XGraphics.FromPdfPage(pdfPage))
                        using (XImage image = XImage.FromStream(stream))
                            graphics.DrawImage(image, 0, 0, pdfPage.Width.Point, pdfPage.Height.Point);
                    }
                }
                document.Save(fileName);
            }
        }
    }
}
