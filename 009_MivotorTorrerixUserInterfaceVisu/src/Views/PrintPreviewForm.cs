/*
 * Shows a print preview of an IPrintDocument in a form with page navigation, a zoom drop-down and
 * a print button. The constructor asks a PrintEngine for a previewer, binds it to the embedded
 * preview control and opens page 1. If the engine returns null, the form has no previewer and each
 * handler returns early. Page and zoom actions are built as change commands and run only when the
 * previewer's MayExecute answers Execute. After each zoom change UpdateZoomButtons reads
 * "ZoomFactor" back from the previewer to set the menu checks, and printing goes through a print
 * dialog and privilege checks.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using Mivotor.Torrerix.CommonControls.Printing;
using Mivotor.Torrerix.Common.UserManagement.Core;
using Mivotor.Torrerix.UserInterface.VisualComponents.BatchReporting.Previewing;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Implementation;
using Mivotor.Torrerix.UserManager.UserInterface;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;

// ReSharper disable once CheckNamespace
namespace Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Views
{
    public partial class PrintPreviewForm : Form
    {
        private PrintEngine m_PrintEngine;
        private IInjectionPrintPreviewer m_Previewer;
        private IPrintDocument m_PrintDocument;
        /// <summary>
        /// Cleared by UpdateZoomButtons while it sets Checked itself, so the CheckedChanged events
        /// it raises are ignored; without it, syncing the menu would call ChangeZoom again and loop
        /// back into UpdateZoomButtons.
        /// </summary>
        private bool m_HandleZoomItemControlEvents = true;

        /// <summary>
        /// Private, so callers must supply a document; it creates the engine that the public
        /// constructor needs, which is why that constructor chains here through this().
        /// </summary>
        private PrintPreviewForm()
        {
            InitializeComponent();

            m_PrintEngine = new PrintEngine();
        }

        public PrintPreviewForm( IPrintDocument printDocument )
            : this()
        {
            m_PrintDocument = printDocument;
            // The previewer can be null, and the setup below is skipped in that case, leaving the
            // preview control uninitialized.
            m_Previewer = m_PrintEngine.CreatePrintPreview( printDocument );

            if( m_Previewer != null ) {
                electronicReportPreviewControl1.Initialize( m_Previewer );
                // The first page is shown before the zoom menu is synced, so the menu reflects the
                // previewer's starting zoom.
                m_Previewer.GotoPage( 1 );
                UpdateZoomButtons();
            }
        }

        /// <summary>
        /// Both page buttons share this handler and the sender picks the command; any other sender
        /// leaves the command null and nothing runs.
        /// </summary>
        private void OnPageButtonClick( object sender, EventArgs e )
        {
            IChangeCommand command = null;
            if( sender == toolStripButtonNextPage ) {
                command = CreateNextPageCommand();
            }
            else if( sender == toolStripButtonPreviousPage ) {
                command = CreatePreviousPageCommand();
            }

            if( command != null && m_Previewer != null && m_Previewer.MayExecute( command ) == MayExecuteResult.Execute ) {
                m_Previewer.Execute( command );
            }
        }

        private void OnPrintButtonClick( object sender, EventArgs e )
        {
            // Without a previewer or an installed printer the dialog is never shown.
            if( m_Previewer == null || !CheckPrinter() )
                return;

            // Clone printer settings.
            PrinterSettings printerSettingsClone =
                PrinterSettingsCloner.ClonePrinterSettings( m_Previewer.PrinterSettings );

            // The dialog works on the clone; only when it returns OK are its settings handed to
            // Print.
            using( PrintDialog printDialog = new PrintDialog() ) {
                printDialog.PrinterSettings = printerSettingsClone;
                if( printDialog.ShowDialog( this ) == DialogResult.OK ) {
                    try {
                        // If either privilege check throws MissingPrivilegeException, Print is
                        // skipped and the catch reports the missing privilege with this form as
                        // owner.
                        PrintDataContext contextObtainedByPreview =
                            (PrintDataContext) ( m_PrintDocument.Context
                                as PrintDataContext );

                        // Before printing, check privileges:
                        contextObtainedByPreview.CheckPrintUnsavedDataPrivilege();
                        contextObtainedByPreview.CheckPrintResultsPrivilege();

                        m_Previewer.Print( printDialog.PrinterSettings );
                    }
                    catch( MissingPrivilegeException mpe ) {
                        MissingPrivilegeExceptionHandler.ReportMissingPrivilege( mpe, this );
                    }
                }
            }
        }

        /// <summary>
        /// Shows the utility's message as a warning and returns false when no printer is installed,
        /// which stops OnPrintButtonClick before any dialog opens.
        /// </summary>
        private bool CheckPrinter()
        {
            string resultantErrorMessage;
            // Check if at least one printer is installed.
            if( !PrintEngineUtilities.IsAnyPrinterInstalled( out resultantErrorMessage ) ) {
                MessageBox.Show( this, resultantErrorMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning );
                return false;
            }

            return true;
        }

        /// <summary>
        /// All eight zoom items share this handler and each maps to a fixed factor, for example the
        /// 75 item asks for 0.75 and the 200 item for 2.0.
        /// </summary>
        private void OnZoomItemCheckedChanged( object sender, EventArgs e )
        {
            if( !m_HandleZoomItemControlEvents )
                return;

            if( sender == toolStripMenuItemZoom25 ) {
                ChangeZoom( 0.25 );
            }
            else if( sender == toolStripMenuItemZoom50 ) {
                ChangeZoom( 0.50 );
            }
            else if( sender == toolStripMenuItemZoom75 ) {
                ChangeZoom( 0.75 );
            }
            else if( sender == toolStripMenuItemZoom100 ) {
                ChangeZoom( 1 );
            }
            else if( sender == toolStripMenuItemZoom125 ) {
                ChangeZoom( 1.25 );
            }
            else if( sender == toolStripMenuItemZoom150 ) {
                ChangeZoom( 1.50 );
            }
            else if( sender == toolStripMenuItemZoom175 ) {
                ChangeZoom( 1.75 );
            }
            else if( sender == toolStripMenuItemZoom200 ) {
                ChangeZoom( 2.0 );
            }
        }

        /// <summary>
        /// Each item is checked only if the factor equals its value exactly, so a factor of 0.6
        /// unchecks all eight and leaves the button text empty; a null query result leaves the menu
        /// unchanged.
        /// </summary>
        private void UpdateZoomButtons()
        {
            m_HandleZoomItemControlEvents = false;

            object valueObj = m_Previewer.QueryStatus( "ZoomFactor", null );
            if( valueObj != null ) {
                // The unboxing cast needs the previewer to report the factor as a boxed double,
                // not another numeric type.
                double value = (double) valueObj;
                toolStripDropDownButtonZoom.Enabled = true;

                string newZoomButtonText = string.Empty;

                if( value == 0.25 ) {
                    toolStripMenuItemZoom25.Checked = true;
                    newZoomButtonText = toolStripMenuItemZoom25.Text;
                }
                else {
                    toolStripMenuItemZoom25.Checked = false;
                }
                if( value == 0.5 ) {
                    toolStripMenuItemZoom50.Checked = true;
                    newZoomButtonText = toolStripMenuItemZoom50.Text;
                }
                else {
                    toolStripMenuItemZoom50.Checked = false;
                }
                if( value == 0.75 ) {
                    toolStripMenuItemZoom75.Checked = true;
                    newZoomButtonText = toolStripMenuItemZoom75.Text;
                }
                else {
                    toolStripMenuItemZoom75.Checked = false;
                }
                if( value == 1 ) {
                    toolStripMenuItemZoom100.Checked = true;
                    newZoomButtonText = toolStripMenuItemZoom100.Text;
                }
                else {
                    toolStripMenuItemZoom100.Checked = false;
                }
                if( value == 1.25 ) {
                    toolStripMenuItemZoom125.Checked = true;
                    newZoomButtonText = toolStripMenuItemZoom125.Text;
                }
                else {
                    toolStripMenuItemZoom125.Checked = false;
                }
                if( value == 1.50 ) {
                    toolStripMenuItemZoom150.Checked = true;
                    newZoomButtonText = toolStripMenuItemZoom150.Text;
                }
                else {
                    toolStripMenuItemZoom150.Checked = false;
                }
                if( value == 1.75 ) {
                    toolStripMenuItemZoom175.Checked = true;
                    newZoomButtonText = toolStripMenuItemZoom175.Text;
                }
                else {
                    toolStripMenuItemZoom175.Checked = false;
                }
                if( value == 2.0 ) {
                    toolStripMenuItemZoom200.Checked = true;
                    newZoomButtonText = toolStripMenuItemZoom200.Text;
                }
                else {
                    toolStripMenuItemZoom200.Checked = false;
                }

                // Takes the text of the matching item, which CreateZoomCommand later reads as the
                // command label.
                toolStripDropDownButtonZoom.Text = newZoomButtonText;
            }

            m_HandleZoomItemControlEvents = true;
        }

        /// <summary>
        /// Reads the current factor as the old value so the command holds both values; after
        /// execution the menu is resynced from the previewer rather than from the clicked item.
        /// </summary>
        private void ChangeZoom( double newFactor )
        {
            if( m_Previewer == null )
                return;
            double oldFactor = m_Previewer.QueryStatusDouble( "ZoomFactor" );
            IChangeCommand zoomCommand = CreateZoomCommand( newFactor, oldFactor );
            if( m_Previewer.MayExecute( zoomCommand ) == MayExecuteResult.Execute ) {
                m_Previewer.Execute( zoomCommand );
                UpdateZoomButtons();
            }
        }

        /// <summary>
        /// Each name is paired with its opposite; CreatePreviousPageCommand passes the same four
        /// strings with each pair swapped.
        /// </summary>
        internal static IChangeCommand CreateNextPageCommand()
        {
            return new SimpleChangeCommand( "GotoNextPage",
                "GotoPreviousPage", "NextPage",
                "PreviousPage" );
        }

        internal static IChangeCommand CreatePreviousPageCommand()
        {
            return new SimpleChangeCommand( "GotoPreviousPage",
                "GotoNextPage", "PreviousPage",
                "NextPage" );
        }

        /// <summary>
        /// ChangeZoom calls this before the command runs, so both labels hold the zoom text shown
        /// at that moment, and the factors are passed new first, old second.
        /// </summary>
        private IChangeCommand CreateZoomCommand( double newValue, double oldValue )
        {
            // Using toolStripDropDownButtonZoom.Text property during changing the
            // actual setting of this control via command causes the property to have
            // old value (or any other wrong value). Resulting change command would thus
            // have wrong undo/redo labels (old value or any other binding wrong string).
            // Therefore we need to store the text label when the command is created.
            // This must be done until we find a way how to use custom IChangeCommandLabelHandler
            // on IPrintPreview controls and make the command Menu-able (which child implementations
            // can not be).
            return new ChangeCommand<double>( "ChangeZoomFactor", "ChangeZoomFactor",
                toolStripDropDownButtonZoom.Text, toolStripDropDownButtonZoom.Text, newValue, oldValue );
        }
    }
}
