// Stand-in for the platform's report definition: a workbook of sheets with the print and PDF
// export settings that say which sheets are printed.
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using Mivotor.Common.Controls;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition.SheetObjects;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
    /// <summary>An object placed on a report sheet.</summary>
    public interface ISheetObject { }

    /// <summary>A table that fills and widens itself when the report runs.</summary>
    public interface IReportTableObject : ISheetObject { }
}

namespace Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    [Flags]
    public enum InjectionTypes { None = 0, Unknown = 1, Standard = 2, Blank = 4, All = Unknown | Standard | Blank }
    public enum ExtendedCondition { None }
    public enum OverwritePageSettings { DoNotOverwrite, Overwrite }

    public class SetupCondition
    {
        public SetupCondition(bool enabled, InjectionTypes injectionTypes, ExtendedCondition extendedCondition)
        {
            Enabled = enabled;
        }

        public bool Enabled { get; }
    }

    public interface ISheetSetup
    {
        bool IsActive { get; set; }
        SetupCondition Condition { get; set; }
    }

    public class SheetSetup : ISheetSetup
    {
        public bool IsActive { get; set; }
        public SetupCondition Condition { get; set; }
    }

    /// <summary>The setups of the sheets, by sheet name; a name asked for the first time gets an inactive setup.</summary>
    public class SheetSetupCollection
    {
        private readonly Dictionary<string, ISheetSetup> m_Setups = new Dictionary<string, ISheetSetup>();

        public ISheetSetup this[string sheetName]
        {
            get
            {
                ISheetSetup setup;
                if (!m_Setups.TryGetValue(sheetName, out setup))
                    m_Setups[sheetName] = setup = new SheetSetup();
                return setup;
            }
        }

        /// <summary>Whether the sheet prints: its setup is active and its condition enabled.</summary>
        public bool IsPrinted(string sheetName)
        {
            ISheetSetup setup;
            return m_Setups.TryGetValue(sheetName, out setup) && setup.IsActive && (setup.Condition == null || setup.Condition.Enabled);
        }

        public SheetSetupCollection Clone()
        {
            var clone = new SheetSetupCollection();
            foreach (KeyValuePair<string, ISheetSetup> pair in m_Setups)
                clone.m_Setups[pair.Key] = new SheetSetup { IsActive = pair.Value.IsActive, Condition = pair.Value.Condition };
            return clone;
        }
    }

    public interface IPrintSettings
    {
        object Clone();
        bool CreateElectronicReport { get; set; }
        PrinterSettings ReadPrinterSettings();
        void WritePrinterSettings(PrinterSettings settings, OverwritePageSettings overwritePageSettings);
        SheetSetupCollection SheetSetupCollection { get; }
    }

    public class PrintSettings : IPrintSettings
    {
        private PrinterSettings m_PrinterSettings;

        public bool CreateElectronicReport { get; set; }
        public SheetSetupCollection SheetSetupCollection { get; private set; } = new SheetSetupCollection();

        /// <summary>A copy of the stored printer settings (the default printer's when none are stored).</summary>
        public PrinterSettings ReadPrinterSettings()
        {
            return m_PrinterSettings == null ? new PrinterSettings() : (PrinterSettings)m_PrinterSettings.Clone();
        }

        public void WritePrinterSettings(PrinterSettings settings, OverwritePageSettings overwritePageSettings)
        {
            m_PrinterSettings = (PrinterSettings)settings.Clone();
        }

        public object Clone()
        {
            var clone = (PrintSettings)MemberwiseClone();
            clone.SheetSetupCollection = SheetSetupCollection.Clone();
            return clone;
        }
    }

    public class PDFResultParameters
    {
        public string FileNameFormula { get; set; } = string.Empty;
        public SheetSetupCollection SheetSetupCollection { get; internal set; } = new SheetSetupCollection();
    }

    public interface IExportSettings
    {
        object Clone();
        bool ExportRawDataToText { get; set; }
        bool ExportResultsToExcel { get; set; }
        bool ExportResultsToText { get; set; }
        bool CallExternalProgram { get; set; }
        bool ExportResultsToPDF { get; set; }
        PDFResultParameters PDFResultParameters { get; }
    }

    public class ExportSettings : IExportSettings
    {
        public bool ExportRawDataToText { get; set; }
        public bool ExportResultsToExcel { get; set; }
        public bool ExportResultsToText { get; set; }
        public bool CallExternalProgram { get; set; }
        public bool ExportResultsToPDF { get; set; }
        public PDFResultParameters PDFResultParameters { get; private set; } = new PDFResultParameters();

        public object Clone()
        {
            var clone = (ExportSettings)MemberwiseClone();
            clone.PDFResultParameters = new PDFResultParameters
            {
                FileNameFormula = PDFResultParameters.FileNameFormula,
                SheetSetupCollection = PDFResultParameters.SheetSetupCollection.Clone()
            };
            return clone;
        }
    }
}

namespace Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition
{
    public interface ISheetDescription
    {
        ISheet Renderer { get; }
        string Name { get; }
        IEnumerable<ISheetObject> SheetObjectCollection { get; }
    }

    public interface IReportDefinition : IDisposable
    {
        IWorkbook Renderer { get; }
        IPrintSettings PrintSettings { get; }
        IExportSettings ExportSettings { get; }
        ISheetDescription InsertSheet(int index);
        ICollection<ISheetDescription> SheetCollection { get; }
        ISheetDescription CurrentSheet { get; set; }
    }

    public class SheetDescription : ISheetDescription
    {
        public SheetDescription(Sheet sheet) { Sheet = sheet; }
        public Sheet Sheet { get; }
        public ISheet Renderer { get { return Sheet; } }
        public string Name { get { return Sheet.Name; } }
        public List<ISheetObject> SheetObjects { get; } = new List<ISheetObject>();
        public IEnumerable<ISheetObject> SheetObjectCollection { get { return SheetObjects; } }
    }

    /// <summary>A report definition in memory; a new one has one sheet, named "Summary".</summary>
    public class ReportDefinitionDocument : IReportDefinition
    {
        private readonly Workbook m_Workbook = new Workbook();
        private readonly List<ISheetDescription> m_Sheets = new List<ISheetDescription>();

        public ReportDefinitionDocument()
        {
            m_Sheets.Add(new SheetDescription(m_Workbook.InsertSheet(0, "Summary")));
        }

        public IWorkbook Renderer { get { return m_Workbook; } }
        public IPrintSettings PrintSettings { get; } = new PrintSettings();
        public IExportSettings ExportSettings { get; } = new ExportSettings();
        public ICollection<ISheetDescription> SheetCollection { get { return m_Sheets; } }

        /// <summary>Inserts a new sheet, named "SheetN" with the lowest free N, before the sheet at index.</summary>
        public ISheetDescription InsertSheet(int index)
        {
            int number = 1;
            while (m_Workbook.Sheets.Exists(sheet => sheet.Name == "Sheet" + number)) number++;
            var description = new SheetDescription(m_Workbook.InsertSheet(index, "Sheet" + number));
            m_Sheets.Insert(index, description);
            return description;
        }

        public ISheetDescription CurrentSheet
        {
            get { return m_Sheets[m_Workbook.CurrentSheetIndex]; }
            set { m_Workbook.CurrentSheetIndex = m_Sheets.IndexOf(value); }
        }

        public void Dispose() { }
    }
}
