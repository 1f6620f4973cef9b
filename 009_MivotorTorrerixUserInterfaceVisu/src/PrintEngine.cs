/*
 * Prints, previews or exports to PDF a document that must also expose a report definition. All
 * three paths resolve a print data context, falling back to a default one, and widen each sheet's
 * printed area before handing the definition and the context's injections to a batch engine.
 * Printing and PDF export run privilege and sequence-change checks first; previewing skips them.
 * Errors are not returned by the engines but read from their logs afterwards and rethrown as a
 * plain exception carrying the first error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.CommonControls;
using Mivotor.Torrerix.CommonControls.Printing;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.UserInterface.VisualComponents.BatchReporting;
using Mivotor.Torrerix.UserInterface.VisualComponents.BatchReporting.Previewing;
using Mivotor.Torrerix.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Implementation;
using Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.Printing
{
    public class PrintEngine
    {
        /// <summary>
        /// Created once in the constructor and shared by printing and previewing, so its Log
        /// reflects the most recent call.
        /// </summary>
        private BatchPrintEngine m_PrintEngine;
        /// <summary>
        /// Created lazily on the first PDF export and reused afterwards.
        /// </summary>
        private BatchExportEngine m_ExportEngine;

        public PrintEngine()
        {
            m_PrintEngine = new BatchPrintEngine();
        }

        /// <summary>
        /// Prints directly; the private overload returns null in this mode, so its result is
        /// discarded.
        /// </summary>
        public void Print(IPrintDocument printDocument)
        {
            Print(printDocument, false);
        }

        public void PrintToPDF(IPrintDocument printDocument, string fileName)
        {
            if (m_ExportEngine == null)
            {
                m_ExportEngine = new BatchExportEngine();
            }

            PrintDataContext context = printDocument.Context as PrintDataContext;
            if (context == null)
            {
                // a default print data context can be created without the need of having a valid Client Service instance
                context = new PrintDataContext();
            }

            IReportDefinitionConvertible reportDefinitionConvertible = printDocument as IReportDefinitionConvertible;

            if (reportDefinitionConvertible == null)
            {
                throw new ArgumentException("Unknown print document");
            }

            IReportDefinition reportDefinition = reportDefinitionConvertible.ReportDefinition;
            AdjustPrintedArea(printDocument);

            // Later edits go to the object returned by Clone, so the PDF-only flags below are
            // applied to that object rather than to the definition's own ExportSettings.
            var exportSettings = reportDefinition.ExportSettings.Clone() as IExportSettings;

            exportSettings.ExportRawDataToText = false;
            exportSettings.ExportResultsToExcel = false;
            exportSettings.ExportResultsToText = false;
            exportSettings.CallExternalProgram = false;
            exportSettings.ExportResultsToPDF = true;

            // The extension is stripped case-insensitively, and only once: "Report.PDF" becomes
            // "Report", while "a.pdf.pdf" becomes "a.pdf".
            if (fileName.EndsWith(".pdf",StringComparison.InvariantCultureIgnoreCase))
            {
                fileName = fileName.Substring(0, fileName.Length - 4);
            }

            exportSettings.PDFResultParameters.FileNameFormula = fileName;

            // These checks run before any export work, so a failing check stops the export before
            // a file is produced.
            context.CheckPrintUnsavedDataPrivilege();
            context.CheckExportPDFPrivilege();
            context.CheckExportingHasSequenceChangedExternally();
            // The empty string and the separate-reports mode match the arguments passed by the
            // print path.
            m_ExportEngine.Export(reportDefinition, new BatchReportInjectionCollection(new List<IInjection>(context.GetInjectionsToPrint())), String.Empty, exportSettings, BatchMode.SepareteReportsByInjection);

            // The export call reports failure only through its log, so it is inspected here and
            // the first error is surfaced as the exception message.
            if (m_ExportEngine.Log.HasError)
            {
                throw new Exception(m_ExportEngine.Log.FirstError);
            }
        }

        internal IInjectionPrintPreviewer CreatePrintPreview(IPrintDocument printDocument)
        {
            return Print(printDocument, true);
        }

        /// <summary>
        /// Shared by printing and previewing; the flag decides whether the checks run and whether a
        /// previewer is returned, which is null when printing.
        /// </summary>
        private IInjectionPrintPreviewer Print(IPrintDocument printDocument, bool createPreview)
        {
            IInjectionPrintPreviewer previewer = null;

            PrintDataContext context = printDocument.Context as PrintDataContext;
            if (context == null)
            {
                // a default print data context can be created without the need of having a valid Client Service instance
                context = new PrintDataContext();
            }

            IReportDefinitionConvertible reportDefinitionConvertible = printDocument as IReportDefinitionConvertible;

            if (reportDefinitionConvertible == null)
            {
                throw new ArgumentException("Unknown print document");
            }

            IReportDefinition reportDefinition = reportDefinitionConvertible.ReportDefinition;
            AdjustPrintedArea(printDocument);

            var printSettings = reportDefinition.PrintSettings.Clone() as IPrintSettings;

            // Privilege and sequence checks apply only to real printing, so a preview can be
            // opened without them.
            if (!createPreview)
            {
                context.CheckPrintUnsavedDataPrivilege();
                context.CheckPrintResultsPrivilege();
                context.CheckPrintingHasSequenceChangedExternally();

                printSettings.CreateElectronicReport = false;
                m_PrintEngine.Print(reportDefinition, new BatchReportInjectionCollection(new List<IInjection>(context.GetInjectionsToPrint())), String.Empty, printSettings, BatchMode.SepareteReportsByInjection);
            }
            else
            {
                // Previewing turns on electronic-report creation and, unlike printing, passes the
                // context to the engine.
                printSettings.CreateElectronicReport = true;
                previewer = m_PrintEngine.CreatePrintPreview(reportDefinition, new BatchReportInjectionCollection(new List<IInjection>(context.GetInjectionsToPrint())), String.Empty, printSettings, context);
            }

            // Checked for both modes, so a preview whose creation logged an error throws instead
            // of returning its previewer.
            if (m_PrintEngine.Log.HasError)
            {
                throw new Exception(m_PrintEngine.Log.FirstError);
            }

            return previewer;
        }

        /// <summary>
        /// Both callers confirm the document is convertible before calling, so the cast here is not
        /// rechecked.
        /// </summary>
        private static void AdjustPrintedArea(IPrintDocument printDocument)
        {
            // adjust print area for each sheet so that it can take the whole page width
            IReportDefinitionConvertible reportDefinitionConvertible = printDocument as IReportDefinitionConvertible;
            IReportDefinition reportDefinition = reportDefinitionConvertible.ReportDefinition;
            ISheet originSheet;
            // Current-sheet switching happens inside this scope so that each sheet can be made
            // current for the page-break query and the original sheet restored before the scope
            // ends.
            using (new SuppressCurrentSheetChange(reportDefinition.Renderer))
            {
                originSheet = reportDefinition.Renderer.CurrentSheet;
                foreach (var sheet in printDocument.Sheets)
                {
                    // Page breaks are computed only for the renderer's current sheet, so each
                    // sheet must become current before querying.
                    reportDefinition.Renderer.CurrentSheetIndex = sheet.Renderer.SheetIndex;
                    if (!sheet.Renderer.PageSetup.FitToPages)
                    {
                        var convertibleSheet = sheet as ISheetDescriptionConvertible;
                        // Sheets set to fit to pages, or containing a report table object, are
                        // left unchanged.
                        if (convertibleSheet !=null && convertibleSheet.SheetDescription.SheetObjectCollection.Any(s => s is IReportTableObject))
                        {
                            // skip white space adjustment for table, it expands its columns automatically
                            continue;
                        }
                        
                        // The first column break marks where page one ends horizontally.
                        var pageBreak = reportDefinition.Renderer.PrintEngine.GetPageBreaksOfCurrentSheet(false);
                        if (pageBreak.ColumnPageBreaks.Any())
                        {
                            // For example, a first break at column 8 gives 7; if the sheet's last
                            // column is 5 and cell (0, 7) is empty, a single space is written
                            // there so the used range reaches the page's right edge.
                            int lastPrintableColumnOfCurrentPage = pageBreak.ColumnPageBreaks.First() - 1;
                            if (sheet.Renderer.LastColumn < lastPrintableColumnOfCurrentPage &&
                                string.IsNullOrEmpty(sheet.Renderer.CellRenderer.GetText(0, lastPrintableColumnOfCurrentPage)))
                            {
                                sheet.Renderer.CellRenderer.SetValue(0, lastPrintableColumnOfCurrentPage, " ");
                            }
                        }
                    }
                }
                // The origin sheet was captured before the loop, so the renderer is returned to
                // the sheet that was current on entry.
                reportDefinition.Renderer.CurrentSheetIndex = originSheet.SheetIndex;
            } // restoring origin current sheet
        }
    }
}
