/*
 * Wraps a report definition as a printable document. AddSheet inserts a new sheet into the
 * definition, sets up its page from the stored header/footer and orientation, and activates it for
 * printing and PDF export. It also keeps a PrintSheet for it in a list that Sheets and the indexer
 * read. The orientation starts from the constructor argument and is replaced when printer settings
 * are assigned, so a change affects only sheets added afterwards. Close disposes the document: the
 * list is cleared, and the definition and its renderer are disposed and the field set to null.
 * After that, members that read the definition can no longer work.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Common.Controls;
using Mivotor.Torrerix.CommonControls.Printing;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Implementation
{
    class PrintDocument : IPrintDocument, IDisposable, IReportDefinitionConvertible
    {
        IReportDefinition m_ReportDefinition;
        IList<IPrintSheet> m_PrintSheetList;
        IPrintDataContext m_Context;
        PrintHeaderFooter m_HeaderFooter;
        /// <summary>
        /// Applied to every sheet AddSheet creates. It is overwritten by the PrinterSettings
        /// setter.
        /// </summary>
        PageOrientation m_PageOrientation;

        public PrintDocument(IReportDefinition reportDefinition, IPrintDataContext printDataContext, PrintHeaderFooter headerFooter, PageOrientation pageOrientation)
        {
            m_ReportDefinition = reportDefinition;
            m_PrintSheetList = new List<IPrintSheet>();
            m_Context = printDataContext;
            m_HeaderFooter = headerFooter;
            m_PageOrientation = pageOrientation;
        }

        internal IReportDefinition ReportDefinition
        {
            get
            {
                return m_ReportDefinition;
            }
        }
        #region IPrintDocument

        public IPrintDataContext Context
        {
            get
            {
                return m_Context;
            }
        }

        /// <summary>
        /// Reads and writes go straight to the report definition's print settings, and nothing is
        /// cached here. Assigning null is ignored. A non-null value also sets the orientation from
        /// its default page settings' Landscape flag, and is written with DoNotOverwrite.
        /// </summary>
        public System.Drawing.Printing.PrinterSettings PrinterSettings
        {
            get
            {
                return m_ReportDefinition.PrintSettings.ReadPrinterSettings();
            }
            set
            {
                if (value != null)
                {
                    m_PageOrientation = value.DefaultPageSettings.Landscape ? Mivotor.Common.Controls.PageOrientation.Landscape : 
                        Mivotor.Common.Controls.PageOrientation.Portrait;
                    m_ReportDefinition.PrintSettings.WritePrinterSettings(value, OverwritePageSettings.DoNotOverwrite);
                }
            }

        }

        public PageOrientation PageOrientation
        {
            get
            {
                return m_PageOrientation;
            }
        }

        public IEnumerable<IPrintSheet> Sheets
        {
            get
            {
                return m_PrintSheetList;
            }
        }

        /// <summary>
        /// Returns the first sheet in this document's list whose renderer name matches, or null
        /// when none does.
        /// </summary>
        public IPrintSheet this[string name]
        {
            get
            {
                return (from s in m_PrintSheetList
                        where s.Renderer.Name == name
                        select s).FirstOrDefault();
            }
        }

        /// <summary>
        /// Throws ArgumentException if a sheet in this document's list already has the name. Only
        /// sheets added through this method are in that list, so sheets already present in the
        /// definition are not compared. The new sheet is then inserted at position Count - 1 of the
        /// definition's sheet collection and made the current sheet.
        /// </summary>
        public IPrintSheet AddSheet(string name)
        {
            if ((from p in Sheets where p.Renderer.Name == name select p).FirstOrDefault() != null)
            {
                throw new ArgumentException(String.Format(System.Globalization.CultureInfo.CurrentCulture, "'{0}' is already used by another print sheet", name));
            }

            ISheetDescription sheetDescription = m_ReportDefinition.InsertSheet(m_ReportDefinition.SheetCollection.Count - 1);
            m_ReportDefinition.CurrentSheet = sheetDescription;
            IPageSetup pageSetup = sheetDescription.Renderer.PageSetup;
            pageSetup.PrintGridlines = false;
            pageSetup.Orientation = m_PageOrientation;
            // Each header and footer slot is formatted from its own text and font in the stored
            // PrintHeaderFooter.
            pageSetup.LeftHeader = HeaderFooterParser.FormatFrom(m_HeaderFooter.LeftHeader, m_HeaderFooter.LeftHeaderFont);
            pageSetup.CenterHeader = HeaderFooterParser.FormatFrom(m_HeaderFooter.CenterHeader, m_HeaderFooter.CenterHeaderFont);
            pageSetup.RightHeader = HeaderFooterParser.FormatFrom(m_HeaderFooter.RightHeader, m_HeaderFooter.RightHeaderFont);
            pageSetup.LeftFooter = HeaderFooterParser.FormatFrom(m_HeaderFooter.LeftFooter, m_HeaderFooter.LeftFooterFont);
            pageSetup.CenterFooter = HeaderFooterParser.FormatFrom(m_HeaderFooter.CenterFooter, m_HeaderFooter.CenterFooterFont);
            pageSetup.RightFooter = HeaderFooterParser.FormatFrom(m_HeaderFooter.RightFooter, m_HeaderFooter.RightFooterFont);

            string renamedName;
            // The requested name is applied only when TryRenaming accepts it. Otherwise the sheet
            // keeps the name the insert gave it, even though the duplicate check above used the
            // requested name.
            if (sheetDescription.Renderer.TryRenaming(name, out renamedName))
            {
                sheetDescription.Renderer.Name = name;
            }

            // Both the print and the PDF export setup are looked up by the sheet description's
            // name. Each is made active with a condition built from true, InjectionTypes.All and
            // ExtendedCondition.None.
            ISheetSetup printPageSetup = m_ReportDefinition.PrintSettings.SheetSetupCollection[sheetDescription.Name];
            printPageSetup.IsActive = true;
            printPageSetup.Condition = new SetupCondition(true, InjectionTypes.All, ExtendedCondition.None);

            ISheetSetup exportPageSetup = m_ReportDefinition.ExportSettings.PDFResultParameters.SheetSetupCollection[sheetDescription.Name];
            exportPageSetup.IsActive = true;
            exportPageSetup.Condition = new SetupCondition(true, InjectionTypes.All, ExtendedCondition.None);

            // The sheet joins the list only after all setup above succeeded. If a step throws, the
            // sheet is missing from Sheets, though the definition may already hold it.
            IPrintSheet printSheet = new PrintSheet(this, sheetDescription);
            m_PrintSheetList.Add(printSheet);
            return printSheet;
        }

        public void Close()
        {
            ((IDisposable)this).Dispose();
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Clears the list, then disposes the renderer (if it is disposable) before the definition
        /// itself. Because the field is set to null, a second call only clears the already empty
        /// list.
        /// </summary>
        void IDisposable.Dispose()
        {
            m_PrintSheetList.Clear();
            if (m_ReportDefinition != null)
            {
                IDisposable rendererDisposable = m_ReportDefinition.Renderer as IDisposable;
                if (rendererDisposable != null)
                {
                    rendererDisposable.Dispose();
                }
                m_ReportDefinition.Dispose();
                m_ReportDefinition = null;
            }
        }
        #endregion

        #region IReportDefinitionConvertible
        IReportDefinition IReportDefinitionConvertible.ReportDefinition
        {
            get
            {
                return m_ReportDefinition;
            }
        }
        #endregion
    }
}
