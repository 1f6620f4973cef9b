using Mivotor.Common.Controls;
using Mivotor.Torrerix.CommonControls.Printing;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Properties;
using Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Implementation
{
    /// <summary>
    /// Creates print documents: each on a new, empty report definition, with the given headers and
    /// the product's footers (copyright, page number, version) on every sheet added to it.
    /// </summary>
    public sealed class PrintDocumentFactory
    {
        private static readonly PrintDocumentFactory s_Instance = new PrintDocumentFactory();

        private PrintDocumentFactory()
        {
        }

        public static PrintDocumentFactory Instance
        {
            get
            {
                return s_Instance;
            }
        }

        /// <summary>
        /// The left and center headers are printed as given (null prints nothing); the job title
        /// is printed as the right header. Without a context the document prints with an empty one.
        /// </summary>
        public IPrintDocument CreatePrintDocument(string leftHeader, string centerHeader, PageOrientation pageOrientation, string jobTitle, PrintDataContext printDataContext)
        {
            IReportDefinition reportDefinition = new ReportDefinitionDocument();
            PrintHeaderFooter headerFooter = new PrintHeaderFooter(
                leftHeader ?? string.Empty, centerHeader ?? string.Empty, jobTitle ?? string.Empty,
                Resources.LeftPrintFooter, Resources.CenterPrintFooter, Resources.RightPrintFooter);

            return new PrintDocument(reportDefinition, printDataContext ?? new PrintDataContext(), headerFooter, pageOrientation);
        }
    }
}
