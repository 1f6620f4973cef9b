/*
 * Collects what a print or PDF export works on (the current injection or injection list, peak,
 * channel, instrument and processing methods, spectral library and layout) and runs the privilege
 * checks that belong to printing, exporting and printing unsaved data. The constructor fills every
 * property once from a DataPresentationContextHelper built over the presentation context. The
 * parameterless constructor leaves all of them null for the caller to set. Each check method reads
 * the properties as they stand when it is called. Once GetInjectionsToPrint has run with a null
 * Injection, later checks see the DummyInjection it stored there.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Torrerix.UserInterface.VisualComponents.BatchReporting;
using Mivotor.Torrerix.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Torrerix.CommonControls.Printing;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Implementation
{
    /// <summary>
    /// This class is a simple container which holds the print context for the
    /// printing operation, including all dataitems that are printed out.
    /// </summary>
    public class PrintDataContext : IPrintDataContext
    {
        public IInjection Injection { get; set; }
        /// <summary>
        /// When this is non-null it takes the place of Injection in the injection part of each
        /// check method, so a non-null but empty list checks no injection at all.
        /// </summary>
        public IEnumerable<IInjection> InjectionList { get; set; }
        public IPeak Peak { get; set; }
        public string Channel { get; set; }
        public IInstrumentMethod InstrumentMethod { get; set; }
        public IProcessingMethod ProcessingMethod { get; set; }
        public ISpectraLibrary SpectraLibrary { get; set; }
        public IDataPresentationLayout DataPresentationLayout { get; set; }

        public PrintDataContext()
        {
        }

        /// <summary>
        /// Values are copied into the properties here, so later changes to the presentation context
        /// do not show up in an existing instance.
        /// </summary>
        public PrintDataContext(IDataPresentationContext context)
        {
            DataPresentationContextHelper helper = new DataPresentationContextHelper(context);

            Injection = helper.CurrentSample;
            InjectionList = helper.CurrentSampleList;
            Peak = helper.CurrentPeak;
            Channel = helper.CurrentChannelName;
            InstrumentMethod = helper.FindActiveInstrumentMethod();
            ProcessingMethod = helper.FindActiveProcessingMethod();
            SpectraLibrary = helper.CurrentSpectralLibrary;
            DataPresentationLayout = helper.CurrentDataPresentationLayout;
        }

        /// <summary>
        /// Returns a list with exactly one entry. That entry is the current Injection or, when it
        /// is null, a DummyInjection built from the processing method, instrument method and
        /// spectral library. The dummy is also stored in Injection, so a second call returns the
        /// same object.
        /// </summary>
        internal IEnumerable<IInjection> GetInjectionsToPrint()
        {
            IList<IInjection> results = new List<IInjection>();
            if (Injection != null)
            {
                results.Add(Injection);
            }
            else
            {
                DummyInjection dummyInjection = new DummyInjection(ProcessingMethod, InstrumentMethod, SpectraLibrary);
                Injection = dummyInjection;
                results.Add(dummyInjection);
            }

            return results;
        }

        /// <summary>
        /// Checks GeneralPrint on the injections' sequences or the single injection, then on each
        /// non-null method, library and layout, in that order. Nothing is returned, so the outcome
        /// is whatever AccessCheck.CheckPrivilege does for each call.
        /// </summary>
        internal void CheckPrintResultsPrivilege()
        {
            if (InjectionList != null)
            {
                foreach (IInjection injection in InjectionList)
                {
                    // Injections whose parent is not a sequence are skipped, and the privilege is
                    // checked on the sequence, not the injection. A sequence shared by several
                    // injections is therefore checked once per injection.
                    ISequence sequence = injection.Parent as ISequence;
                    if (sequence != null)
                    {
                        AccessCheck.CheckPrivilege(sequence, "GeneralPrint");
                    }
                }
            }
            else if (Injection != null)
            {
                AccessCheck.CheckPrivilege(Injection, "GeneralPrint");
            }

            if (InstrumentMethod != null)
            {
                AccessCheck.CheckPrivilege(InstrumentMethod, "GeneralPrint");
            }

            if (ProcessingMethod != null)
            {
                AccessCheck.CheckPrivilege(ProcessingMethod, "GeneralPrint");
            }

            if (SpectraLibrary != null)
            {
                AccessCheck.CheckPrivilege(SpectraLibrary, "GeneralPrint");
            }

            if (DataPresentationLayout != null)
            {
                AccessCheck.CheckPrivilege(DataPresentationLayout, "GeneralPrint");
            }
        }

        /// <summary>
        /// Same order of items as CheckPrintResultsPrivilege, checking the ExportPDF privilege
        /// instead, and likewise including the layout.
        /// </summary>
        internal void CheckExportPDFPrivilege()
        {
            if (InjectionList != null)
            {
                foreach (IInjection injection in InjectionList)
                {
                    ISequence sequence = injection.Parent as ISequence;
                    if (sequence != null)
                    {
                        AccessCheck.CheckPrivilege(sequence, "ExportPDF");
                    }
                }
            }
            else if (Injection != null)
            {
                AccessCheck.CheckPrivilege(Injection, "ExportPDF");
            }

            if (InstrumentMethod != null)
            {
                AccessCheck.CheckPrivilege(InstrumentMethod, "ExportPDF");
            }

            if (ProcessingMethod != null)
            {
                AccessCheck.CheckPrivilege(ProcessingMethod, "ExportPDF");
            }

            if (SpectraLibrary != null)
            {
                AccessCheck.CheckPrivilege(SpectraLibrary, "ExportPDF");
            }
            if (DataPresentationLayout != null)
            {
                AccessCheck.CheckPrivilege(DataPresentationLayout, "ExportPDF");
            }
        }

        /// <summary>
        /// Unlike the print and export checks, the layout is not passed on here. Each remaining
        /// non-null item goes through the overload below, which decides which modified items are
        /// actually checked.
        /// </summary>
        internal void CheckPrintUnsavedDataPrivilege()
        {
            if (InjectionList != null)
            {
                foreach (IInjection injection in InjectionList)
                {
                    ISequence sequence = injection.Parent as ISequence;
                    if (sequence != null)
                    {
                        CheckPrintUnsavedDataPrivilege(sequence);
                    }
                }
            }
            else if (Injection != null)
            {
                CheckPrintUnsavedDataPrivilege(Injection);
            }

            if (InstrumentMethod != null)
            {
                CheckPrintUnsavedDataPrivilege(InstrumentMethod);
            }

            if (ProcessingMethod != null)
            {
                CheckPrintUnsavedDataPrivilege(ProcessingMethod);
            }

            if (SpectraLibrary != null)
            {
                CheckPrintUnsavedDataPrivilege(SpectraLibrary);
            }
        }

        /// <summary>
        /// Checks PrintExportUnsavedData on whatever the item has modified. If a frame transaction
        /// context exists for the item, every modified item it tracks is checked except layouts.
        /// Otherwise the item itself is checked when it has a transaction. Failing that, a parent
        /// item's children are checked, each one that has a transaction. An item with none of these
        /// causes no check.
        /// </summary>
        private void CheckPrintUnsavedDataPrivilege(IDataItem dataItem)
        {
            FrameTransactionContext txContext = DataTransactionContext.GetTxContext(dataItem);
            if (txContext != null)
            {
                foreach (IDataItem dataitem in txContext.AllModifiedDataItems)
                {
                    //Exclude altered DataPresentationLayouts from this check. If we don’t exclude it here 
                    //and a rule sets the PrintUnsaved privilege to false, it will not be possible
                    //to print when only the DataPresentationLayout is changed.
                    //T966366: A printing rule is always fired when the LayoutCleanup rule has resetted a DataPresentationLayout. 
                    if (!(dataitem is IDataPresentationLayout))
                    {
                        AccessCheck.CheckPrivilege(dataitem, "PrintExportUnsavedData");
                    }
                }
            }
            else
            {
                if (dataItem.Transaction != null)
                {
                    AccessCheck.CheckPrivilege(dataItem, "PrintExportUnsavedData");
                }
                else
                {
                    // The children are only looked at when the item itself has no transaction. If
                    // it has one, only the item is checked.
                    IParentItem p = dataItem as IParentItem;
                    if (p != null)
                    {
                        foreach (IDataItem child in p.Children)
                        {
                            if (child.Transaction != null)
                            {
                                AccessCheck.CheckPrivilege(child, "PrintExportUnsavedData");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only InjectionList is used: with a null list nothing happens, and the single Injection
        /// is never looked at. Unlike the privilege checks, each parent is passed on after the cast
        /// without a null test.
        /// </summary>
        internal void CheckPrintingHasSequenceChangedExternally()
        {
            if (InjectionList != null)
            {
                foreach (IInjection injection in InjectionList)
                {
                    ISequence sequence = injection.Parent as ISequence;
                    Utilities.CheckPrintingHasSequenceChangedExteranlly(sequence);
                }
            }
        }

        /// <summary>
        /// Export counterpart of the method above, walking the list in the same way.
        /// </summary>
        internal void CheckExportingHasSequenceChangedExternally()
        {
            if (InjectionList != null)
            {
                foreach (IInjection injection in InjectionList)
                {
                    ISequence sequence = injection.Parent as ISequence;
                    Utilities.CheckExportingHasSequenceChangedExteranlly(sequence);
                }
            }
        }
    }
}
