/*
 * Exposes the injection query view to the console framework and supplies static helpers for it.
 * InjectionQueryViewConsoleObject creates its view control on first use, reports which edit
 * features apply, and passes commands to that view or to the element view console object.
 * InjectionQueryViewHelper shows the query properties dialog inside the data transaction rules,
 * tests injections for raw data or spectral fields, and resolves data item URIs through the item
 * cache.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Torrerix.ConsoleFramework;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView
{
	public class InjectionQueryViewConsoleObject : ConsoleObjectBase
	{
		private InjectionQueryConsoleView m_InjectionQueryConsoleView;

		public InjectionQueryViewConsoleObject(IConsoleEnvironment consoleEnvironment) : base(consoleEnvironment)
		{
		}

		#region ConsoleObjectBase abstract members override

		// Visual component object
		protected override Control Control
		{
			get
			{
				// The view is created on the first read of Control and kept afterwards. The field
				// is assigned only here, so the members below that use it directly rely on Control
				// having been read first.
				if (m_InjectionQueryConsoleView == null)
				{
					m_InjectionQueryConsoleView = new InjectionQueryConsoleView(ConsoleEnvironment);
				}
				return m_InjectionQueryConsoleView;
			}
		}

		// required object Id
		protected override ConsoleObjectId ObjectId { get { return ConsoleObjectId.InjectionQueryViewObjectId; } }

		// supported features
		protected override ConsoleFeatures SupportedFeatures
		{
			get
			{
				// Edit processing is always reported; each other flag is added only when the view
				// or the selected data item allows it. For example, a view that can copy and
				// delete but not cut, paste or rename yields CreateEditProcessing | EditCopy |
				// EditDelete.
				ConsoleFeatures features = ConsoleFeatures.CreateEditProcessing;
				// add extra features
				if (m_InjectionQueryConsoleView.CanCopy)
					features |= ConsoleFeatures.EditCopy;
				if (m_InjectionQueryConsoleView.CanCut)
					features |= ConsoleFeatures.EditCut;
				if (m_InjectionQueryConsoleView.CanPaste)
					features |= ConsoleFeatures.EditPaste;
				if (m_InjectionQueryConsoleView.CanDelete)
					features |= ConsoleFeatures.EditDelete;
				if (m_InjectionQueryConsoleView.CanRename)
					features |= ConsoleFeatures.EditRename;

				if (ConsoleHelper.IsDataEditable(ConsoleEnvironment.SelectedDataItem))
					features |= ConsoleFeatures.DataEditable;
				return features;
			}
		}

		#region Command features

		protected override void Copy(params object[] arguments) { m_InjectionQueryConsoleView.CopyAssociatedItems(); }

		protected override void Cut(params object[] arguments) { m_InjectionQueryConsoleView.CutAssociatedItems(); }

		protected override void Delete(params object[] arguments) { m_InjectionQueryConsoleView.DeleteAssociatedItems(); }

		protected override void ImportFrom(params object[] arguments)
		{
			// Import, refresh and send-to are handled by the element view console object rather
			// than by this view.
			ConsoleHelper.InvokeObjectFeature(ConsoleEnvironment, ConsoleObjectId.ElementViewObjectId, ConsoleFeatures.ObjectPaste, arguments);
		}

		protected override void Refresh(params object[] arguments)
		{
			ConsoleHelper.InvokeObjectFeature(ConsoleEnvironment, ConsoleObjectId.ElementViewObjectId, ConsoleFeatures.ObjectRefresh, arguments);
		}

		protected override void Rename(params object[] arguments) { m_InjectionQueryConsoleView.RenameAssociatedItem(); }

		protected override void SaveAs(params object[] arguments) { m_InjectionQueryConsoleView.SaveAs(); }

		protected override void SendTo(params object[] arguments)
		{
			ConsoleHelper.InvokeObjectFeature(ConsoleEnvironment, ConsoleObjectId.ElementViewObjectId, ConsoleFeatures.ObjectSave, arguments);
		}

		protected override void SelectPreviousPane(params object[] arguments)
		{
			// When the view has no earlier pane to move to, console selection passes to the
			// element view object. SelectNextPane below does the same at the other end.
			if (!m_InjectionQueryConsoleView.SelectPreviousPane())
				ConsoleEnvironment.SelectedObject = ConsoleEnvironment.GetConsoleObject(ConsoleObjectId.ElementViewObjectId);
		}

		protected override void SelectNextPane(params object[] arguments)
		{
			if (!m_InjectionQueryConsoleView.SelectNextPane())
				ConsoleEnvironment.SelectedObject = ConsoleEnvironment.GetConsoleObject(ConsoleObjectId.ElementViewObjectId);
		}

		protected override void SelectFirstPane(params object[] arguments) { m_InjectionQueryConsoleView.SelectFirstPane(); }

		protected override void SelectLastPane(params object[] arguments) { m_InjectionQueryConsoleView.SelectLastPane(); }

		protected override void CreateViewSettings(params object[] arguments)
		{
			// The selected data item is passed as IParentItem, so it is null when the item is not
			// a parent item; the view then moves to its last pane.
			ConsoleHelper.CreateViewSettings(ConsoleEnvironment.SelectedDataItem as IParentItem);
			m_InjectionQueryConsoleView.SelectLastPane();
		}

		protected override void ShowProperties(object[] arguments) { m_InjectionQueryConsoleView.ShowQueryProperties(); }

		protected override object QueryStatus(ConsoleObjectStatus status)
		{
			switch (status)
			{
				// All injection uris shown by this query
				case ConsoleObjectStatus.IteratedUriCollection:
					// Both URI statuses return null until the view has been created, instead of
					// creating it.
					return m_InjectionQueryConsoleView == null ? null : m_InjectionQueryConsoleView.InjectionUris;

				case ConsoleObjectStatus.UriCollection:
					return m_InjectionQueryConsoleView == null ? null : m_InjectionQueryConsoleView.SelectedItemUris;
			}

			return base.QueryStatus(status);
		}

		#endregion

		#endregion
	}

	internal static class InjectionQueryViewHelper
	{
		public static void ShowQueryProperties(Control owner, IInjectionQueryDataItem queryDataItem, IList<string> evaluatedChannelNames, IList<string> notEvaluatedChannelNames)
		{
			if (queryDataItem == null)
				throw new ArgumentNullException("queryDataItem");

			// The transaction state is read before the dialog opens. If the item was already
			// modified in an open transaction, this method neither saves nor rolls back and leaves
			// that to the transaction's owner.
			bool isInTransaction = DataTransactionContext.IsTransactionContextModified(queryDataItem);
			// Evaluated channel names come first, then the ones not evaluated. The merged list
			// goes to the dialog as the only element of its argument array, and List.AddRange
			// throws if either list is null.
			var channelNames = new List<string>();
			channelNames.AddRange(evaluatedChannelNames);
			channelNames.AddRange(notEvaluatedChannelNames);
			var props = new object[] { channelNames };
			var result = Mivotor.Torrerix.CommonControls.ObjectProperties.DataItemHelper.ShowItemProperties(queryDataItem, owner, props);
			if (result == DialogResult.OK)
			{
				if (!isInTransaction)
					DataTransactionContext.DoSaveAll(queryDataItem, owner);
			}
			else if (!isInTransaction)
			{
				DataTransactionContext.RollbackAllItems(queryDataItem);
			}
		}

		public static bool HasRawData(IInjection injection)
		{
			try
			{
				// Raw data means the injection is no longer waiting and has either an inject time
				// with a value or at least one signal. Any exception thrown while reading these
				// members makes the result false.
				return injection.Status != InjectionStatus.Waiting &&
					   ((injection.InjectTime != null && injection.InjectTime.Value.HasValue) ||
					   injection.Signals.Count > 0);
			}
			catch { return false; }
		}

		public static bool Has3DFieldsOnly(IInjection injection)
		{
			try
			{
				// True only for injections with spectral fields but no signals; exceptions also
				// give false.
				return (injection.Signals.Count == 0 && injection.SpectralFields.Count > 0);
			}
			catch { return false; }
		}

		/// <summary>
		/// Evaluated the specified URI as an IDataItem of type T.
		/// </summary>
		public static T GetDataItemFromUri<T>(System.Uri uri) where T : class, IDataItem
		{
			IDataItem dataItem;
			// A null URI, a cache miss, or an item that is not of type T all yield null.
			return (uri != null && ItemCache.TryGetItem(uri, out dataItem) ? dataItem as T : default(T));
		}

		/// <summary>
		/// Evaluated the specified URI as an Injection object.
		/// </summary>
		public static IInjection GetInjectionFromUri(System.Uri uri)
		{
			return GetDataItemFromUri<IInjection>(uri);
		}
		/// <summary>
		/// Determines if the given URI is a valid Chromeleon data item URI.
		/// </summary>
		/// <param name="dataUri">The URI to evaluate.</param>
		public static bool IsValidDataUri(System.Uri dataUri)
		{
			// The scheme is compared ignoring case, so "CHROM" matches as well. A host and at
			// least one path segment are also required.
			return (dataUri != null &&
					string.Equals(dataUri.Scheme, "chrom", StringComparison.OrdinalIgnoreCase) &&
					!string.IsNullOrEmpty(dataUri.Host) &&
					dataUri.Segments.Length > 0);
		}
	}
}
