// Stand-in for the platform client's data presentation frame (the selection a view shows and its
// open transactions) and for the user manager's missing-privilege message.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Mivotor.Torrerix.Common.UserManagement.Core;
using Mivotor.Torrerix.Data;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.DataPresentation.Frame
{
    /// <summary>What the frame a view lives in has selected.</summary>
    public interface IDataPresentationContext
    {
        IInjection CurrentSample { get; }
        IEnumerable<IInjection> CurrentSampleList { get; }
        IPeak CurrentPeak { get; }
        string CurrentChannelName { get; }
        IInstrumentMethod ActiveInstrumentMethod { get; }
        IProcessingMethod ActiveProcessingMethod { get; }
        ISpectraLibrary CurrentSpectralLibrary { get; }
        IDataPresentationLayout CurrentDataPresentationLayout { get; }
    }

    public class DataPresentationContextHelper
    {
        private readonly IDataPresentationContext m_Context;
        public DataPresentationContextHelper(IDataPresentationContext context) { m_Context = context; }
        public IInjection CurrentSample { get { return m_Context.CurrentSample; } }
        public IEnumerable<IInjection> CurrentSampleList { get { return m_Context.CurrentSampleList; } }
        public IPeak CurrentPeak { get { return m_Context.CurrentPeak; } }
        public string CurrentChannelName { get { return m_Context.CurrentChannelName; } }
        public IInstrumentMethod FindActiveInstrumentMethod() { return m_Context.ActiveInstrumentMethod; }
        public IProcessingMethod FindActiveProcessingMethod() { return m_Context.ActiveProcessingMethod; }
        public ISpectraLibrary CurrentSpectralLibrary { get { return m_Context.CurrentSpectralLibrary; } }
        public IDataPresentationLayout CurrentDataPresentationLayout { get { return m_Context.CurrentDataPresentationLayout; } }
    }
}

namespace Mivotor.Torrerix.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
    /// <summary>The items a frame has changed and not yet saved.</summary>
    public class FrameTransactionContext
    {
        public List<IDataItem> AllModifiedDataItems { get; } = new List<IDataItem>();
    }

    public static class DataTransactionContext
    {
        private static readonly ConditionalWeakTable<IDataItem, FrameTransactionContext> s_Contexts = new ConditionalWeakTable<IDataItem, FrameTransactionContext>();

        /// <summary>The item's frame transaction context, or null when no frame edits it.</summary>
        public static FrameTransactionContext GetTxContext(IDataItem item)
        {
            FrameTransactionContext context;
            return item != null && s_Contexts.TryGetValue(item, out context) ? context : null;
        }

        /// <summary>True when a frame holds unsaved changes of the item.</summary>
        public static bool IsTransactionContextModified(IDataItem item)
        {
            var context = GetTxContext(item);
            return context != null && context.AllModifiedDataItems.Count > 0;
        }

        /// <summary>Saves the item's pending changes: the in-memory items hold them already, so the context is emptied.</summary>
        public static void DoSaveAll(IDataItem item, IWin32Window owner)
        {
            var context = GetTxContext(item);
            if (context != null)
                context.AllModifiedDataItems.Clear();
        }

        /// <summary>Drops the item's pending changes from its frame's context.</summary>
        public static void RollbackAllItems(IDataItem item)
        {
            var context = GetTxContext(item);
            if (context != null)
                context.AllModifiedDataItems.Clear();
        }
    }
}

namespace Mivotor.Torrerix.UserManager.UserInterface
{
    public static class MissingPrivilegeExceptionHandler
    {
        public static void ReportMissingPrivilege(MissingPrivilegeException exception, IWin32Window owner = null)
        {
            MessageBox.Show(owner, exception.Message, "Missing privilege", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
