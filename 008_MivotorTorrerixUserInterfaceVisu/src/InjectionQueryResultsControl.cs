/*
 * Shows injection query results in a grouping grid and keeps per-injection background work in step
 * with it. StartSearch resets pending work and starts a lazily built execution engine.
 * OnResultCollectionListChanged binds the grid on the first non-empty change and afterwards only
 * marks it dirty. CompleteQueryExecution, run on the UI thread, adds custom-field columns,
 * navigation groups and summaries, or shows the error. Plot, report-column and result-item tasks
 * go through one InjectionTaskMaster and end in single-cell refreshes. Layout changes are written
 * back to QueryDataItem as XML, with column events detached while code itself rebuilds columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Transactions;

using Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager;
using Mivotor.Torrerix.UserInterface.CommonControls.WinForms;
using Mivotor.Torrerix.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Torrerix.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Torrerix.UserInterface.VisualComponents.BatchReporting;
using Mivotor.Torrerix.UserInterface.VisualComponents.DataPresentation.Common;
using Mivotor.Torrerix.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Torrerix.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView.Properties;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Implementation;

using Syncfusion.Collections;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;

using Mivotor.Common.Containers;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.MessageBox;
using Mivotor.Common.Controls.ProgressControls;
using Mivotor.Common.GridExtensions.Common;
using Mivotor.Common.Controls.ExceptionReport.ExceptionFlow;
using Mivotor.Common.Controls.Helpers;
using Mivotor.Common.GridExtensions.Syncfusion;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.Torrerix.CommonControls.Printing;
using Mivotor.Torrerix.CommonControls.Printing.Utilities;
using Mivotor.Torrerix.CustomVariableManager;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Common.Features.BatchReporting;
using Mivotor.Torrerix.Common.InjectionQuery;
using Mivotor.Torrerix.Common.UserManagement.Core;
using Mivotor.Torrerix.ConsoleFramework;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.Data.Common;
using Mivotor.Torrerix.Data.Configuration;
using Mivotor.Torrerix.Data.Definitions;
using Mivotor.Common.ComponentData;
using Mivotor.Torrerix.Functionality.DataItemUtilities;
using Mivotor.Torrerix.Help;
using Mivotor.Torrerix.SequenceEditorControl;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Implementation;
using Mivotor.Common.ReportFormula;
using Mivotor.Torrerix.UserInterface.CommonControls.Extensions;

using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView
{
	public class InjectionQueryResultsControl : UserControl, ICellModelDataProvider, IInjectionQueryExecutionOwner
	{
		#region Event declaration
		/// <summary>
		/// Raised at the end of CompleteQueryExecution on the UI thread, after both a successful
		/// and a failed query; handlers are stored in m_SearchFinishedHandler.
		/// </summary>
		public event EventHandler SearchFinished
		{
			add { m_SearchFinishedHandler += value; }
			remove { m_SearchFinishedHandler -= value; }
		}
		/// <summary>
		/// Raised by StartSearch right after the asynchronous execution has been requested, and
		/// only when a QueryDataItem is set.
		/// </summary>
		public event EventHandler SearchStarted
		{
			add { m_SearchStartedHandler += value; }
			remove { m_SearchStartedHandler -= value; }
		}
		#endregion

		#region Static fields
		/// <summary>
		/// Shared column schema: SetupGridColumns creates one grid column per entry, and entry 0 is
		/// treated as the chromatogram plot column by both IsChromatogramColumn and
		/// SetupGridColumns.
		/// </summary>
		private static readonly IColumnMapper m_ColumnMapper = new InjectionColumnMapper();
		/// <summary>
		/// Mapping-name prefix of unbound custom-field columns: SetupCustomFieldColumns joins it
		/// with the field key minus spaces, so a key "Run Time" becomes "CustomField_RunTime", and
		/// IsCustomFieldColumn tests names for it.
		/// </summary>
		private static readonly string m_CustomColumnNamePrefix = "CustomField_";
		/// <summary>
		/// Put in front of a custom field's header text; GetCustomFieldShortName trims it off
		/// again, so the header "*Run Time" gives back the key "Run Time".
		/// </summary>
		internal static readonly string CustomColumnTextPrefix = "*";
		/// <summary>
		/// Cell type names registered with their cell models in OnLoad and assigned in
		/// SetupGridColumns to the filter bar, row header and record cells, so the same strings
		/// must be used in both places.
		/// </summary>
		private static readonly string m_FilterCellType = "GridMultiSelectFilter";
		/// <summary>
		/// Width given to a column the user tries to hide, so it stays in the layout but takes up
		/// almost no space.
		/// </summary>
		private static readonly int m_MinimumColumnWidth = 1;
		/// <summary>
		/// Lower bound that OnGridTableModelRowHeightsChanging enforces on a requested row height.
		/// </summary>
		private static readonly int m_MinimumRowHeight = 10;
		private static readonly string m_RowHeaderCellType = "GridRowHeader";
		private static readonly string m_StaticCellType = "Static";

		/// <summary>
		/// Unique id for the error handler link. The id changes on every execution.
		/// </summary>
		private static readonly string s_ErrorDetailsLinkId = Guid.NewGuid().ToString();

		#endregion Static fields

		#region Instance fields
		/// <summary>
		/// Table column layout id.
		/// <remarks>
		///	Utilize Guid to avoid conflict with DataSource identification.
		/// </remarks>
		/// </summary>
		private Guid m_ColumnManagementId = Guid.NewGuid();

		/// <summary>
		/// Locking object for setting and retrieving the channel.
		/// </summary>
		private readonly object m_SelectedChannelLock = new object();

		#endregion Instance fields

		#region Constructors

		/// <summary>
		/// Only the designer components are built here; grid options, cell models and most grid
		/// event hooks are set up on the first OnLoad outside design mode.
		/// </summary>
		public InjectionQueryResultsControl()
		{
			InitializeComponent();

			// Set the shorcut keys for copy, ctrl+c
			m_MenuItemCopy.ShortcutKeys = Keys.C | Keys.Control;
			// Both copy items get Ctrl+C; they belong to different context menus, the row menu and
			// the statistics menu shown for summary cells.
			m_CopyStatToolStripMenuItem.ShortcutKeys = Keys.C | Keys.Control;
		}
		#endregion Constructors

		#region Public methods

		/// <summary>
		/// Returns a list of all known evaluated channel names.
		/// The default channel name is always first in the list.
		/// </summary>
		public IList<string> GetEvaluatedChannelNames()
		{
			// Get all known channel names which were evaluated.
			var channelNames = ResultCollection.Where(item => item.EvaluatedChannelNames != null)
				.SelectMany(item => item.EvaluatedChannelNames).Distinct().ToList();

			// Sort all channel names and insert the default channel at the start.
			channelNames.Sort(ChannelNameComparer.Instance);
			// Inserted after sorting, so the default entry stays first whatever order
			// ChannelNameComparer gives; the channel context menu relies on this order.
			channelNames.Insert(0, Resources.SequenceDefaultChannelName);

			// Items whose channel lists are still null, because PerformResultItemTask has not run
			// for them yet, are skipped, so the list grows as background tasks complete.
			return channelNames;
		} // GetEvaluatedChannelNames

		/// <summary>
		/// Returns a list of all known not evaluated channel names.
		/// </summary>
		public IList<string> GetNotEvaluatedChannelNames()
		{
			// Get all known channel names which were not evaluated.
			var channelNames = ResultCollection.Where(item => item.NotEvaluatedChannelNames != null)
				.SelectMany(item => item.NotEvaluatedChannelNames).Distinct().ToList();

			// Sort all channel names
			channelNames.Sort(ChannelNameComparer.Instance);

			// No default entry is added here, so an empty list means no processed result item
			// reported a channel that was not evaluated.
			return channelNames;
		} // GetNotEvaluatedChannelNames

		/// <summary>
		/// Serializes ViewLayout and writes it to QueryDataItem only when the XML text differs, so
		/// the many grid events that call this leave the item untouched when nothing changed.
		/// Without a query item nothing happens.
		/// </summary>
		public void SaveViewLayout()
		{
			if (QueryDataItem != null)
			{
				string layoutXml = InjectionQueryViewLayout.SaveLayout(ViewLayout);

				if (!string.Equals(layoutXml, QueryDataItem.ViewLayout, StringComparison.CurrentCulture))
				{
					// Update view layout in query data item.
					QueryDataItem.ViewLayout = layoutXml;
				}
			}
		} // SaveViewLayout
		#endregion Public methods

		#region Query execution methods

		/// <summary>
		/// Starts a new asynchronous query over one data source. Pending tasks and plot caches are
		/// reset and the grid is unbound, then the engine gets InjectionTasker so it can queue
		/// AddInjectionTask work for result items. Without a QueryDataItem the call is ignored and
		/// SearchStarted is not raised.
		/// </summary>
		public void StartSearch(Uri searchDataSourceUri, IInjectionQueryDataModel quickSearch, IInjectionQueryDataModel computed)
		{
			if (QueryDataItem != null)
			{
				// Reset query execution engine and task.
				ResetQuery();

				// Clear any existing execution results.
				m_GridQueryResults.TableControl.Selections.Clear();
				// Unbinding matters: OnResultCollectionListChanged only sets up columns and binds
				// the collection while DataSource is null.
				m_GridQueryResults.DataSource = null;
				ShowGridText(string.Empty);

				ExecutionEngine.ExecuteAsync(quickSearch, computed, new Uri[] { searchDataSourceUri }, InjectionTasker);

				EventsHelper.Fire(m_SearchStartedHandler, this, EventArgs.Empty);
			}
		} // StartSearch

		/// <summary>
		/// Only asks the engine to cancel and does not wait; ResetQuery calls it before clearing
		/// plot tasks and caches.
		/// </summary>
		public void StopSearch()
		{
			ExecutionEngine.CancelAsync();
		} // StopSearch
		#endregion Query execution methods

		#region Control invocation methods

		/// <summary>
		/// Runs the action on the UI thread, synchronously through Invoke when called from another
		/// thread. While the control is disposing, disposed or has no handle yet, the action is
		/// dropped without running. A null action throws even then.
		/// </summary>
		public void SafeInvoke(Action action)
		{
			if (action == null)
				throw new ArgumentNullException("action");

			// No need for marshalling when disposing or disposed
			// or if no handle has yet been created.
			if (!Disposing && !IsDisposed && IsHandleCreated)
			{
				if (InvokeRequired)
					Invoke(action);
				else
					action();
			}
		} // SafeInvoke

		/// <summary>
		/// Same as the parameterless overload, with parameter passed through to the action.
		/// </summary>
		public void SafeInvoke<T>(Action<T> action, T parameter)
		{
			if (action == null)
				throw new ArgumentNullException("action");

			// No need for marshalling when disposing or disposed
			// or if no handle has yet been created.
			if (!Disposing && !IsDisposed && IsHandleCreated)
			{
				if (InvokeRequired)
					Invoke(action, parameter);
				else
					action(parameter);
			}
		} // SafeInvoke
		#endregion Control invocation methods

		#region Exception handling methods

		/// <summary>
		/// This method ends:
		///		Query search owned by this user control.
		///	When no error occured the result item is stored for future reuse/sharing.
		/// </summary>
		/// <param name="exception">Exception object, can be null.</param>
		public void CompleteQueryExecution(Exception exception)
		{
			// No need for marshalling when disposing or disposed
			// or if no handle has yet been created.
			if (!Disposing && !IsDisposed && IsHandleCreated)
			{
				// Calls from other threads are re-posted with BeginInvoke, so the caller returns
				// at once and the rest runs later on the UI thread with the same exception
				// argument.
				if (InvokeRequired)
				{
					BeginInvoke(new Action<Exception>(CompleteQueryExecution), exception);
					return;
				}

				// Success path: with at least one record passing the filter the table is marked
				// dirty and custom-field columns, navigation groups and summaries are rebuilt;
				// otherwise the no-items text is shown, which also covers a filter that hides
				// every record.
				if (exception == null)
				{
					// Show grid text when no items found.
					if (m_GridQueryResults.DataSource != null && m_GridQueryResults.Table.FilteredRecords.Count > 0)
					{
						m_GridQueryResults.Table.TableDirty = true;
						// Custom-field columns can only be added now, when the result items carry
						// their CustomFieldValues.
						SetupCustomFieldColumns();
						UpdateSortGroupInfo();
						UpdateSummaries();
					}
					else
					{
						ShowGridText(Resources.NoItemsFoundText);
					}
				}
				else
				{
					// Failure path: the grid is unbound, ResultCollection emptied and the query
					// reset, so the count shows zero and the overlay shows the error with its
					// details link.
					m_GridQueryResults.TableControl.Selections.Clear();
					m_GridQueryResults.DataSource = null;
					ResultCollection.Clear();
					ResetQuery();

					// Update result count.
					UpdateResultCount();
					// Show error message.
					ShowException(exception);
				}

				// Stop any other action.
				EventsHelper.Fire(m_SearchFinishedHandler, this, EventArgs.Empty);
			}
		} // CompleteQueryExecution
		#endregion Exception handling methods

		#region Grid data display related methods

		/// <summary>
		/// Repaints one cell, or the whole row when columnName is null or empty, for the record at
		/// sourceIndex in the unsorted record list. Indexes out of range, such as -1 from
		/// FindIndex, and rows or cells outside the visible area are ignored.
		/// </summary>
		internal static void RefreshCell(GridTableControl tableControl, string columnName, int sourceIndex)
		{
			if (tableControl == null)
				throw new ArgumentNullException("tableControl");

			var record = sourceIndex >= 0 && sourceIndex < tableControl.Table.UnsortedRecords.Count ?
				tableControl.Table.UnsortedRecords[sourceIndex] : null;

			// Refresh the cell when it is visible.
			if (record != null)
			{
				int row = record.GetRowIndex();
				if (String.IsNullOrEmpty(columnName))
				{
					// Instrument changed
					if (tableControl.ViewLayout.IsRowVisible(row))
					{
						tableControl.RefreshRange(GridRangeInfo.Row(row));
					}
				}
				else
				{
					int col = tableControl.TableDescriptor.VisibleColumns.IndexOf(columnName);
					if (col > -1)
					{
						// VisibleColumns indexes start at the first data column, so the indent
						// columns are added to get the grid column; visible index 2 with an indent
						// count of 1 becomes grid column 3.
						col = col + tableControl.TableDescriptor.GetColumnIndentCount();
						if (tableControl.IsVisibleCell(row, col))
						{
							tableControl.RefreshRange(GridRangeInfo.Cell(row, col));
						}
					}
				}
			}
		} // RefreshCell
		#endregion

		/// <summary>
		///	Returns the xml data of the preferred data presentation layout.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public XmlDocument GetLayoutXml()
		{
			// Marshals itself to the UI thread with Invoke when needed. Returns null when there is
			// no layout or reading XmlData throws, since that exception is swallowed.
			XmlDocument xml = null;

			if (InvokeRequired)
			{
				xml = Invoke(new Func<XmlDocument>(GetLayoutXml)) as XmlDocument;
			}
			else
			{
				var layout = GetLayout();
				if (layout != null)
				{
					try
					{
						xml = layout.XmlData;
					}
					catch
					{
					}
				}
			}
			return xml;
		} // GetLayoutXml

		/// <summary>
		/// Uses the query item's preferred presentation layout when a preferred name is set and it
		/// resolves, else the first layout in its list; null when there is no query item, no
		/// layout, or any lookup throws.
		/// </summary>
		public IDataPresentationLayout GetLayout()
		{
			IDataPresentationLayout layout = null;
			var queryDataItem = QueryDataItem;
			if (queryDataItem == null)
			{
				return layout;
			}

			try
			{
				if (!String.IsNullOrEmpty(queryDataItem.PreferredDataPresentationLayoutName))
				{
					layout = queryDataItem.PreferredDataPresentationLayout;
				}

				if (layout == null)
				{
					layout = queryDataItem.DataPresentationLayouts.FirstOrDefault();
				}
			}
			catch
			{
			}
			return layout;
		} // GetLayout

		#region Event handlers

		#region Overridden methods
		/// <summary>
		/// All one-time grid setup runs on the first load at run time only; m_Loaded stops it from
		/// running twice, while base.OnLoad runs on every call.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			if (!DesignMode)
			{
				if (!m_Loaded)
				{
					m_Loaded = true;

					// Place to get the correct count for drag column hint text. Set here because of missing localization.
					m_GridQueryResults.GridGroupDropArea.DragColumnHeaderText = Resources.DragColumnHeaderText;

					// Do not cache any record values, because this could become a lot of values.
					m_GridQueryResults.CacheRecordValues = false;

					// Initialize column width layout.
					m_GridQueryResults.TableOptions.ColumnsMaxLengthStrategy = GridColumnsMaxLengthStrategy.FirstNRecords;
					// Automatic column widths look only at the first 100 records, which keeps
					// measuring bounded for large result sets.
					m_GridQueryResults.TableOptions.ColumnsMaxLengthFirstNRecords = 100;
					// Only vertical scrolling using record borders.
					m_GridQueryResults.TableOptions.VerticalPixelScroll = false;
					// Disable update of all gridcells when for example filtering.
					m_GridQueryResults.InvalidateAllWhenListChanged = false;
					// Set grid draw frequency to a large value. This is required to show all results without interfance updating the grid display.
					// The drawback is that it takes a lot of time before any result is showed. Default value is 100 ms.
					m_GridQueryResults.UpdateDisplayFrequency = 1000;
					m_GridQueryResults.BindToCurrencyManager = false;

					// Add chromatogram cell type.
					m_GridQueryResults.TableModel.CellModels.Add(ChromatogramCellType, ChromatogramPlotModel);
					// Add custom grid row header cell type.
					m_GridQueryResults.TableModel.CellModels.Add(m_RowHeaderCellType, new Mivotor.Common.GridExtensions.Syncfusion.GridRowHeaderCellModel(m_GridQueryResults.TableModel));
					// Add grid filter bar cell type.
					m_GridQueryResults.TableModel.CellModels.Add(m_FilterCellType, new Mivotor.Common.GridExtensions.Syncfusion.GridMultiSelectFilterCellModel(m_GridQueryResults.TableModel));

					// Registered here and removed in Dispose; lets a right click keep the current
					// multi-row selection.
					m_GridQueryResults.TableModel.SelectionChanging += OnGridTableModelSelectionChanging;

					// Prevent editing when a readonly cell is double clicked.
					m_GridQueryResults.TableControlCurrentCellStartEditing += OnTableControlCurrentCellStartEditing;

					// The toolbar text finder searches this grid's table control.
					m_GridTextFinder.Grid = m_GridQueryResults.TableControl;

					// These setters also sync the toolbar toggle buttons; since the designer
					// already shows the group drop area, IsGrouping's setter only checks its
					// button here.
					IsFiltering = false;
					IsGrouping = true;

					// Seeds the channel menu with the default entry; the full list is rebuilt each
					// time the menu opens.
					m_ContextMenuChannels.Items.Add(CreateChannelMenuItem(Resources.SequenceDefaultChannelName));

					// Group captions use grid placeholders for category caption, category value
					// and record count, followed by the localized items word.
					m_GridQueryResults.ChildGroupOptions.CaptionText = "{CategoryCaption}: {Category} - {RecordCount} " + Resources.GroupItemsText;

					// Sets error tooltips on chromatogram cells during style preparation;
					// OnTableControlActivateToolTip then shows them.
					m_GridQueryResults.TableControl.PrepareViewStyleInfo += OnPrepareViewStyleInfo;
					// Tooltip delays in milliseconds: shown after half a second and kept for ten
					// seconds.
					m_GridQueryResults.TableControl.CellToolTip.AutomaticDelay = 500;
					m_GridQueryResults.TableControl.CellToolTip.AutoPopDelay = 10000;
					// Show custom tooltip containing multi-line text.
					m_GridQueryResults.TableControl.ActivateToolTip += OnTableControlActivateToolTip;

					// Clicks on links in the overlay text open the error details.
					m_LabelGridText.LinkClicked += OnGridTextLinkClicked;
				}
			}
			base.OnLoad(e);
		} // OnLoad

		/// <summary>
		/// For record cells of the chromatogram column, maps the row to its source index and, when
		/// the plot model reports no image but an error message, uses that message as the cell
		/// tooltip.
		/// </summary>
		private void OnPrepareViewStyleInfo(object sender, GridPrepareViewStyleInfoEventArgs e)
		{
			if (ResultCollection == null || !ResultCollection.Any())
				return;

			var gridStyle = e.Style.Identity as GridTableCellStyleInfoIdentity;
			// Column 0 is the row header, so only data columns of record rows are checked.
			if (gridStyle != null
				&& e.ColIndex > 0 && gridStyle.DisplayElement.Kind == DisplayElementKind.Record
				&& gridStyle.Column != null && gridStyle.Column.Name == InjectionColumnMapper.ChromatogramColumnName)
			{
				// The source index matches ResultCollection positions because that collection is
				// the grid's data source; non-record rows give -1 and return early.
				int recordIndex = RowIndexToRecordIndex(m_GridQueryResults.Table, e.RowIndex);
				if (recordIndex < 0 || recordIndex >= ResultCollection.Count)
					return;

				// Determine tooltip text.
				var resultItem = ResultCollection.ElementAtOrDefault(recordIndex);
				byte[] imageData; string errorMessage;
				if (resultItem != null
					&& ChromatogramPlotModel.TryGetPlotImageData(resultItem, out imageData, out errorMessage)
					&& imageData == null && !string.IsNullOrEmpty(errorMessage))
				{
					e.Style.CellTipText = errorMessage;
				}
			}
		} // OnPrepareViewStyleInfo

		/// <summary>
		/// Summary cells hold statistics, not data; cancelling here stops a double click from
		/// opening an editor on them.
		/// </summary>
		private void OnTableControlCurrentCellStartEditing(object sender, GridTableControlCancelEventArgs e)
		{
			var styleInfo = e.TableControl.GetTableViewStyleInfo(e.TableControl.CurrentCell.RowIndex,
				e.TableControl.CurrentCell.ColIndex);
			if (styleInfo != null && styleInfo.TableCellIdentity != null
				&& styleInfo.TableCellIdentity.TableCellType == GridTableCellType.SummaryFieldCell)
			{
				// Prevent entering current cell editing mode.
				e.Inner.Cancel = true;
			}
		} // OnTableControlCurrentCellStartEditing

		/// <summary>
		/// Goes through SelectedChannel's setter, which requeues plot and report tasks for the new
		/// channel.
		/// </summary>
		private void OnChannelMenuItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			SelectedChannel = e.ClickedItem.Text;
		} // OnChannelMenuItemClicked

		private void OnColumnManager(object sender, EventArgs e)
		{
			EditCustomColumn();
		}

		/// <summary>
		/// Rebuilt each time it opens from the channels known so far: evaluated names with the
		/// default first, a separator only when both groups are non-empty, then the names that were
		/// not evaluated.
		/// </summary>
		private void OnContextMenuChannelsOpening(object sender, CancelEventArgs e)
		{
			m_ContextMenuChannels.Items.Clear();

			var evaluatedChannelNames = GetEvaluatedChannelNames();
			var notEvaluatedChannelNames = GetNotEvaluatedChannelNames();

			ContextMenuChannelsAddItems(evaluatedChannelNames);

			if (evaluatedChannelNames.Any() && notEvaluatedChannelNames.Any())
				m_ContextMenuChannels.Items.Add(new ToolStripSeparator());

			ContextMenuChannelsAddItems(notEvaluatedChannelNames);
		} // OnContextMenuChannelsOpening

		private void ContextMenuChannelsAddItems(IList<string> channelNames)
		{
			foreach (var channelName in channelNames)
			{
				var menuItem = CreateChannelMenuItem(channelName);
				// Replaces the case-sensitive check made in CreateChannelMenuItem with one that
				// ignores case.
				menuItem.Checked = string.Equals(channelName, SelectedChannel, StringComparison.CurrentCultureIgnoreCase);

				m_ContextMenuChannels.Items.Add(menuItem);
			}
		} // ContextMenuChannelsAddItems

		/// <summary>
		/// The row menu is cancelled by default and allowed only over a record; over a column
		/// header the header menu is shown instead, and elsewhere no menu appears. Points with a
		/// zero or negative coordinate are ignored.
		/// </summary>
		private void OnContextMenuRowsOpening(object sender, CancelEventArgs e)
		{
			e.Cancel = true;

			Point pos = m_GridQueryResults.TableControl.PointToClient(MousePosition);
			if (pos.X > 0 && pos.Y > 0)
			{
				Element element = m_GridQueryResults.TableControl.PointToNestedDisplayElement(pos);
				if (element != null)
				{
					if (element.Kind == DisplayElementKind.Record)
					{
						e.Cancel = false;
						return;
					}
					else if (element.Kind == DisplayElementKind.ColumnHeader)
					{
						m_ContextMenuHeaders.Show(MousePosition);
					}
				}
			}
		} // OnContextMenuRowsOpening

		/// <summary>
		/// Save-as-sequence flow: ignored while a save runs, without the create privilege or
		/// without filtered injections. The user picks a destination, an existing sequence must
		/// pass ValidateSequenceOverwrite, and authorization collects a comment, also requiring the
		/// delete privilege when overwriting. The work runs on the background worker with URIs and
		/// plain values only.
		/// </summary>
		private void OnSaveAs(object sender, EventArgs e)
		{
			if (m_SaveAsSequenceBackgroundWorker.IsBusy)
				return;

			if (!ContainedObjectsHelper.HasUserPrivilege("CreateSequenceFromInjectionQueryResults"))
				return;

			var sourceInjections = GetInjectionUris();
			if (!sourceInjections.Any())
				return;

			Uri selectedUri;
			if (!BrowseForDestinationSequence(out selectedUri))
				return;

			ISequence sequence;
			bool destinationSequenceExits = ItemCache.TryGetItem(selectedUri, out sequence);
			if (destinationSequenceExits && !ValidateSequenceOverwrite(sequence))
				return;

			// Authorization is checked against the data vault item that holds the destination.
			var dataItem = ItemCache.GetItem(ContainedObjectsHelper.GetDataVaultUri(selectedUri));
			var privileges = new List<string> { "CreateSequenceFromInjectionQueryResults" };
			if (destinationSequenceExits)
				privileges.Add("DeleteSequence");
			var privilegedActionResult = ContainedObjectsHelper.AuthorizeAndComment(dataItem, privileges, null);
			if (!privilegedActionResult.IsAuthorized)
				return;

			// Kept in a field so the progress and completion handlers can update and dispose it.
			m_SaveAsSequenceProgressDialog = new WindowsProgressDialog
			{
				Title = Resources.SaveInjectionQueryResultProgressTitle,
				CancelMessage = Resources.SaveInjectionQueryResultProgressCancelling,
				CanCancel = true
			};
			m_SaveAsSequenceProgressDialog.Show(this);

			var reportDefinitions = m_QueryDataItem.ReportDefinitions.OfType<IReportDefinition>().Select(item => item.Url).ToList();
			var dataPresentationLayouts = m_QueryDataItem.DataPresentationLayouts.OfType<IDataPresentationLayout>().Select(item => item.Url).ToList();
			
			// The last flag tells the generator whether the searched data vault is of the Lp
			// source type; it is false when no vault is set.
			var workerPayload = new InjectionQuerySequenceGenerator.SequenceCreationParameters(selectedUri, sourceInjections, 
				reportDefinitions, dataPresentationLayouts, 
				privilegedActionResult.Comment, SearchedDataVault != null && SearchedDataVault.Type == DataSourceType.Lp);
			m_SaveAsSequenceBackgroundWorker.RunWorkerAsync(workerPayload);
		}

		/// <summary>
		/// Collects URLs of the records that pass the current filter, in the table's filtered
		/// order; an empty list when nothing is shown.
		/// </summary>
		internal List<Uri> GetInjectionUris()
		{
			var injectionUris = new List<Uri>();
			var filteredRecords = m_GridQueryResults.Table.FilteredRecords.OfType<Record>();
			foreach (var record in filteredRecords)
			{
				var injectionListItem = record.GetData() as InjectionQueryResultItem;
				if (injectionListItem != null)
				{
					injectionUris.Add(injectionListItem.Url);
				}
			}
			return injectionUris;
		}

		/// <summary>
		/// Overwriting deletes the existing sequence, so the delete privilege is required. A locked
		/// sequence or any locked child is refused with a message, as is a destination whose URL
		/// starts any result's URL, since that would overwrite a source of the results.
		/// </summary>
		private bool ValidateSequenceOverwrite(ISequence existingSequence)
		{
			// First process request for deleting sequence
			if (!ContainedObjectsHelper.HasUserPrivilege("DeleteSequence"))
				return false;

			if (existingSequence.Locked || existingSequence.Children.Any(item => item.Locked))
			{
				MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Resources.OverwriteItemLocked, existingSequence.Url),
					ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}

			// Check that we are not overwriting a sequence that was part of the source.
			if (ResultCollection.Any(item => item.Url.AbsoluteUri.StartsWith(existingSequence.Url.AbsoluteUri, StringComparison.OrdinalIgnoreCase)))
			{
				MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Resources.SaveInjectionQueryResultSelfOverwriteError),
						ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Shows the picker limited to sequences, with overwrite prompting, starting at the query
		/// item's location. Returns false on cancel; on OK the first selected URL is returned.
		/// </summary>
		private bool BrowseForDestinationSequence(out Uri selectedUri)
		{
			using (var objectPickerDialog = new ObjectPickerDialog())
			{
				objectPickerDialog.Title = Resources.SaveInjectionQueryResultTitle;
				objectPickerDialog.PickButtonText = Resources.SaveAsButtonText;
				objectPickerDialog.AddFilter(ItemTypeId.Sequence);
				objectPickerDialog.PickMode = PickMode.UriAndBrowsing;
				objectPickerDialog.InitialName = Resources.SaveInjectionQueryResultInitialName;
				objectPickerDialog.InitialUrl = QueryDataItem.Url;
				objectPickerDialog.OverwritePrompt = true;

				if (objectPickerDialog.ShowDialog() != DialogResult.OK)
				{
					selectedUri = null;
					return false;
				}
				else
				{
					selectedUri = objectPickerDialog.SelectedUrls.FirstOrDefault();
					return true;
				}
			}
		}

		private void OnFiltering(object sender, EventArgs e)
		{
			IsFiltering = !IsFiltering;
		} // OnFiltering

		/// <summary>
		/// Stopping first makes the timer fire once, so a burst of filter changes gives one
		/// navigation update a second after the last change (the designer sets 1000 ms).
		/// </summary>
		private void OnFilterUpdateTick(object sender, EventArgs e)
		{
			m_TimerFilterUpdate.Stop();
			UpdateSortGroupInfo();
		} // OnFilterUpdateTick

		/// <summary>
		/// The split button's text decides the direction, so it searches whichever way
		/// OnMenuItemFind last switched it to.
		/// </summary>
		private void OnFind(object sender, EventArgs e)
		{
			if (String.Equals(m_ButtonFind.Text, Resources.FindPreviousText, StringComparison.CurrentCulture))
			{
				m_GridTextFinder.FindPrevious();
			}
			else
			{
				m_GridTextFinder.FindNext();
			}
		} // OnFind

		/// <summary>
		/// Keeps a multi-row selection when the user right-clicks inside it, so the context menu
		/// acts on the whole selection.
		/// </summary>
		private void OnGridTableModelSelectionChanging(object sender, GridSelectionChangingEventArgs e)
		{
			// Cancel right mouse selection change when the clicked cell is within current selection.
			if (MouseButtons == MouseButtons.Right && m_GridQueryResults.TableControl.Selections.Ranges.AnyRangeContains(e.ClickRange))
				e.Cancel = true;
		} // OnGridTableModelSelectionChanging

		/// <summary>
		/// Grouping changes are saved to the layout and passed to the frame's navigation, but only
		/// while the grid is bound.
		/// </summary>
		private void OnGridGroupedColumnsChanged(object sender, ListPropertyChangedEventArgs e)
		{
			if (m_GridQueryResults.DataSource != null)
			{
				SaveColumnManagementInfo();
				UpdateSortGroupInfo();
			}
		} // OnGridGroupedColumnsChanged

		/// <summary>
		/// Per-cell styling: the Name column shows the item's image index, and a custom-field cell
		/// whose item lacks that field gets a light gray background.
		/// </summary>
		private void OnGridTableControlPrepareViewStyleInfo(object sender, GridTableControlPrepareViewStyleInfoEventArgs e)
		{
			InjectionQueryResultItem injectionListItem = null;
			var gridStyle = e.Inner.Style as GridTableCellStyleInfo;
			if (gridStyle != null && gridStyle.TableCellIdentity != null && gridStyle.TableCellIdentity.Column != null
				&& gridStyle.TableCellIdentity.DisplayElement != null && gridStyle.TableCellIdentity.DisplayElement.ParentRecord != null)
			{
				injectionListItem = gridStyle.TableCellIdentity.DisplayElement.ParentRecord.GetData() as InjectionQueryResultItem;
				if (injectionListItem != null)
				{
					if (gridStyle.TableCellIdentity.Column.Name == "Name")
					{
						gridStyle.ImageIndex = injectionListItem.ImageIndex;
					}
					else if (IsCustomFieldColumn(gridStyle.TableCellIdentity.Column.Name))
					{
						var customFieldName = GetCustomFieldShortName(gridStyle.TableCellIdentity.Column.Name);
						if (!injectionListItem.CustomFieldValues.ContainsKey(customFieldName))
						{
							// Highlight missing custom field value.
							gridStyle.BackColor = Color.LightGray;
						}
					}
				}
			}
		} // OnGridTableControlPrepareViewStyleInfo

		/// <summary>
		/// Supplies values the grid cannot read from the item itself. A report column defined in
		/// ViewLayout is checked first and read from ReportColumnCache for the item's resolved
		/// channel; otherwise an unbound custom-field column gets the item's BindingValue, or null
		/// when the field is missing.
		/// </summary>
		private void OnGridQueryValue(object sender, FieldValueEventArgs e)
		{
			if (e.Record != null)
			{
				var injectionListItem = e.Record.GetData() as InjectionQueryResultItem;
				if (injectionListItem != null)
				{
					bool handled = false;
					if (ViewLayout != null)
					{
						// Bound report column value.
						var reportColumn = ViewLayout.ReportColumns[e.Field.Name];
						if (reportColumn != null)
						{
							string channel = ChromatogramPlotModel.GetResolvedChannel(injectionListItem, SelectedChannel);
							e.Value = ReportColumnCache.GetReportValue(injectionListItem.InjectionItem, channel, reportColumn, QueryDataItem);
							handled = true;
						}
					}
					if (!handled && e.TableDescriptor.UnboundFields.Contains(e.Field) && IsCustomFieldColumn(e.Field.Name))
					{
						// Unbound custom field value.
						var customFieldName = GetCustomFieldShortName(e.Field.Name);
						IValue customFieldValue;
						e.Value = injectionListItem.CustomFieldValues.TryGetValue(customFieldName, out customFieldValue)
							&& customFieldValue != null ? customFieldValue.BindingValue : null;
					}
				}
			}
		} // OnGridQueryValue

		/// <summary>
		/// Same handling as for grouping changes.
		/// </summary>
		private void OnGridSortedColumnsChanged(object sender, ListPropertyChangedEventArgs e)
		{
			if (m_GridQueryResults.DataSource != null)
			{
				SaveColumnManagementInfo();
				UpdateSortGroupInfo();
			}
		} // OnGridSortedColumnsChanged

		/// <summary>
		/// Shows the empty-filter hint when records exist but none pass the filter, and restarts
		/// the timer so navigation updates only after filtering settles. The text is cleared in the
		/// other cases, including when the query item has no open frame.
		/// </summary>
		private void OnGridRecordFiltersChanged(object sender, ListPropertyChangedEventArgs e)
		{
			string text = string.Empty;
			if (m_GridQueryResults.DataSource != null &&
				FrameManager.FindFrameOfItem(m_QueryDataItem) != null)
			{
				if (m_GridQueryResults.Table.UnsortedRecords.Count > 0 &&
					m_GridQueryResults.Table.FilteredRecords.Count == 0)
				{
					text = Resources.EmptyFilterListText;
				}

				// Update filter frame.
				m_TimerFilterUpdate.Stop();
				if (m_GridQueryResults.Table.FilteredRecords.Count > 0)
				{
					m_TimerFilterUpdate.Start();
				}
			}
			ShowGridText(text);
		} // OnGridRecordFiltersChanged

		/// <summary>
		/// A right click on a summary cell opens the statistics menu and on a column header is
		/// cancelled. A left click on the chromatogram header opens the channel menu at the
		/// header's top right corner and cancels the editor.
		/// </summary>
		private void OnGridTableControlCellClick(object sender, GridTableControlCellClickEventArgs e)
		{
			var gridStyle = e.TableControl.GetTableViewStyleInfo(e.Inner.RowIndex, e.Inner.ColIndex);
			if (gridStyle != null && gridStyle.TableCellIdentity != null)
			{
				if (e.Inner.MouseEventArgs.Button == MouseButtons.Right)
				{
					if (gridStyle.TableCellIdentity.TableCellType == GridTableCellType.SummaryFieldCell)
					{
						Point location = e.TableControl.PointToClient(Cursor.Position);
						this.m_StatisticsContextMenuStrip.Show(e.TableControl, location);
					}
					else
					{
						e.Inner.Cancel = (gridStyle.TableCellIdentity.TableCellType == GridTableCellType.ColumnHeaderCell);
					}
				}
				else
				{
					if (gridStyle.TableCellIdentity.TableCellType == GridTableCellType.ColumnHeaderCell && IsChromatogramColumn(gridStyle.TableCellIdentity.Column))
					{
						var chomatogramPlotColumnHeaderCellBounds = e.TableControl.ViewLayout.RangeInfoToRectangle(
							GridRangeInfo.Cell(e.Inner.RowIndex, e.Inner.ColIndex), GridCellSizeKind.VisibleSize);
						m_ContextMenuChannels.Show(e.TableControl, new Point(chomatogramPlotColumnHeaderCellBounds.Right,
							chomatogramPlotColumnHeaderCellBounds.Top));

						// Do not show any in place editor control.
						e.Inner.Cancel = true;
					}
				}
			}
		} // OnGridTableControlCellClick

		/// <summary>
		/// A double click on any kind of record cell, including the row header and preview, opens
		/// that row's injection.
		/// </summary>
		private void OnGridTableControlCellDoubleClick(object sender, GridTableControlCellClickEventArgs e)
		{
			var gridStyle = e.TableControl.GetTableViewStyleInfo(e.Inner.RowIndex, e.Inner.ColIndex);
			if (gridStyle.TableCellIdentity.TableCellType == GridTableCellType.RecordFieldCell
				|| gridStyle.TableCellIdentity.TableCellType == GridTableCellType.AlternateRecordFieldCell
				|| gridStyle.TableCellIdentity.TableCellType == GridTableCellType.RecordRowHeaderCell
				|| gridStyle.TableCellIdentity.TableCellType == GridTableCellType.RecordPreviewCell)
			{
				OpenStudio(e.Inner.RowIndex);
			}
		} // OnGridTableControlCellDoubleClick

		/// <summary>
		/// Draws the arrow at the right of the chromatogram header text, centred with the image
		/// width as its height: a 20 px high text area and a 9 px image give a top offset of (20 -
		/// 9) / 2 - 1 = 4.
		/// </summary>
		private void OnGridTableControlDrawCellDisplayText(object sender, GridTableControlDrawCellDisplayTextEventArgs e)
		{
			var gridStyle = e.Inner.Style as GridTableCellStyleInfo;
			if (gridStyle.TableCellIdentity.TableCellType == GridTableCellType.ColumnHeaderCell
				&& IsChromatogramColumn(gridStyle.TableCellIdentity.Column))
			{
				// Draw a right align arrow to the chromatogram plot column header cell.
				Point topRight;

				var textRectangle = e.Inner.TextRectangle;
				topRight = new Point(textRectangle.Right - Resources.ArrowHeadRight.Width - 2,
					e.Inner.TextRectangle.Top + (e.Inner.TextRectangle.Height - Resources.ArrowHeadRight.Width) / 2 - 1);

				e.Inner.Graphics.DrawImage(Resources.ArrowHeadRight, topRight);
			}
		} // OnGridTableControlDrawCellDisplayText

		/// <summary>
		/// Outside edit mode, Enter opens the current injection in a query frame and Shift+Enter in
		/// its sequence frame; other modifiers are left to the grid.
		/// </summary>
		private void OnGridTableControlCurrentCellKeyDown(object sender, GridTableControlKeyEventArgs e)
		{
			if (!e.TableControl.CurrentCell.IsEditing
				&& e.Inner.KeyCode == Keys.Return)
			{
				if (e.Inner.Modifiers == Keys.None)
				{
					OnOpenStudio(null, null);
					e.Inner.Handled = true;
				}
				else if (e.Inner.Shift)
				{
					OnOpenSequence(null, null);
					e.Inner.Handled = true;
				}
			}
		} // OnGridTableControlCurrentCellKeyDown

		/// <summary>
		/// A hide request (first value true) on a visible column is cancelled and the column shrunk
		/// to the minimum width instead, so it stays in VisibleColumns and in the saved layout.
		/// </summary>
		private void OnGridTableModelColsHiding(object sender, GridRowColHidingEventArgs e)
		{
			// Check hidden state set for columns.
			if (e.Values.Length > 0 && e.Values[0])
			{
				var visibleColumnIndex = m_GridQueryResults.TableDescriptor.ColIndexToField(e.From);
				if (visibleColumnIndex >= 0 && visibleColumnIndex < m_GridQueryResults.TableDescriptor.VisibleColumns.Count)
				{
					var columnMappingName = m_GridQueryResults.TableDescriptor.VisibleColumns[visibleColumnIndex].Name;
					var gridColumnDescriptor = m_GridQueryResults.TableDescriptor.Columns[columnMappingName];

					// Set minimum width for removed (hidden) column, so that all removed columns represent an invisibles column.
					gridColumnDescriptor.Width = m_MinimumColumnWidth;

					// Save layout xml changes, current JIT compiler does not recognize changes according to these events.
					SaveColumnManagementInfo();

					// Do not allow hiding columns
					e.Cancel = true;
				}
			}
		} // OnGridTableModelColsHiding

		/// <summary>
		/// After a width change the top row of the cell range is resized to fit before the layout
		/// is saved.
		/// </summary>
		private void OnGridTableModelColWidthsChanged(object sender, GridRowColSizeChangedEventArgs e)
		{
			m_GridQueryResults.TableModel.RowHeights.ResizeToFit(GridRangeInfo.Row(m_GridQueryResults.TableControl.GridCellsRange.Top));
			// Save layout xml changes, current JIT compiler does not recognize changes according to these events.
			SaveColumnManagementInfo();
		} // OnGridTableModelColWidthsChanged

		/// <summary>
		/// Returns before saving when exactly one row changed and it is a column header row, so
		/// header resizing never reaches the layout XML.
		/// </summary>
		private void OnGridTableModelRowHeightsChanged(object sender, GridRowColSizeChangedEventArgs e)
		{
			// Do not change the header row height, since this causes display errors.
			if (e.From == e.To && e.From > 0 && e.From < m_GridQueryResults.Table.DisplayElements.Count
				&& m_GridQueryResults.Table.DisplayElements[e.From].Kind == DisplayElementKind.ColumnHeader)
				return;
			// Save layout xml changes, current JIT compiler does not recognize changes according to these events.
			SaveColumnManagementInfo();
		} // OnGridTableModelRowHeightsChanged

		/// <summary>
		/// Clamps only the first requested height: a drag to 4 pixels becomes 10.
		/// </summary>
		private void OnGridTableModelRowHeightsChanging(object sender, GridRowColSizeChangingEventArgs e)
		{
			// Set minimum record height.
			if (e.Values.Length > 0 && e.Values[0] < m_MinimumRowHeight)
				e.Values[0] = m_MinimumRowHeight;
		} // OnGridTableModelRowHeightsChanging

		private void OnGridVisibleColumnsChanged(object sender, ListPropertyChangedEventArgs e)
		{
			if (m_GridQueryResults.DataSource != null)
			{
				// Save layout xml changes, current JIT compiler does not recognize changes according to these events.
				SaveColumnManagementInfo();
			}
		} // OnGridVisibleColumnsChanged

		private void OnGrouping(object sender, EventArgs e)
		{
			IsGrouping = !IsGrouping;
		} // OnGrouping

		/// <summary>
		/// Swaps directions: the button takes the direction the menu item offered and the item
		/// offers the opposite one, then one search runs in the new direction.
		/// </summary>
		private void OnMenuItemFind(object sender, EventArgs e)
		{
			if (String.Equals(m_MenuItemFind.Text, Resources.FindPreviousText, StringComparison.CurrentCulture))
			{
				m_ButtonFind.Text = Resources.FindPreviousText;
				m_ButtonFind.Image = Resources.FindPrevious_16x16;
				m_MenuItemFind.Text = Resources.FindNextText;
				m_MenuItemFind.Image = Resources.FindNext_16x16;
			}
			else
			{
				m_ButtonFind.Text = Resources.FindNextText;
				m_ButtonFind.Image = Resources.FindNext_16x16;
				m_MenuItemFind.Text = Resources.FindPreviousText;
				m_MenuItemFind.Image = Resources.FindPrevious_16x16;
			}
			OnFind(m_ButtonFind, e);
		} // OnMenuItemFind

		/// <summary>
		/// Opens the current injection, or the first filtered result when there is no current cell,
		/// in a query frame; nothing happens without results.
		/// </summary>
		private void OnOpenStudio(object sender, EventArgs e)
		{
			if (ResultCollection != null && ResultCollection.Count > 0)
			{
				var injection = CurrentInjection;

				// If no injection is current, use the first visible injection.
				if (injection == null)
				{
					var element = FilteredResults.FirstOrDefault();
					if (element != null)
					{
						injection = element.GetRealInjection();
					}
				}

				if (injection != null)
				{
					OpenStudio(injection);
				}
			}
		} // OnOpenStudio

		/// <summary>
		/// Prints all results regardless of filter; the same list is passed for both injection-list
		/// parameters.
		/// </summary>
		private void OnPrintReport(object sender, EventArgs e)
		{
			if(ResultCollection.Any())
			{
				var injections = ResultInjections.ToList();
				var batchInjections = new BatchReportInjectionCollection(m_QueryDataItem, injections, injections, false);
				ConsoleHelper.PrintInjections(batchInjections, FindForm());
			}
		}

		private void OnPrintInjectionList(object sender, EventArgs e)
		{
			if (ResultCollection.Any())
			{
				Print(false);
			}
		}

		/// <summary>
		/// Builds a landscape print document and, unless quickPrint, shows a print dialog that
		/// starts on Selection when grid rows are selected. Missing privileges and other errors are
		/// reported instead of thrown.
		/// </summary>
		private void Print(bool quickPrint)
		{
			try
			{
				using (var printDocument = PrintDocumentFactory.Instance.CreatePrintDocument(
					PrintHeaderHelper.GetInjectionQueryNameWithOperator(QueryDataItem), 
					Resources.SearchDataVaultPrintHeaderPrefix + DataVaultFavorites.DisplayName(SearchedDataVault), 
					Mivotor.Common.Controls.PageOrientation.Landscape,
					Resources.InjectionQueryPrintJobTitle, 
					new Printing.Implementation.PrintDataContext { InjectionList = ResultInjections.ToList() }))
				{
					using (PrintDialog printDialog = new PrintDialog())
					{
						printDialog.PrinterSettings = printDocument.PrinterSettings;
						printDialog.AllowSelection = m_GridQueryResults.TableModel.Selections.GetSelectedRows(true, false).Count > 0;
						printDialog.PrinterSettings.PrintRange = printDialog.AllowSelection ? PrintRange.Selection : PrintRange.AllPages;
						if (quickPrint || printDialog.ShowDialog() == DialogResult.OK)
						{
							printDocument.PrinterSettings = printDialog.PrinterSettings;
							// A Selection print range converts only the selected rows; any other
							// range prints the whole grid.
							PreparePrinting(printDocument, printDialog.PrinterSettings.PrintRange == PrintRange.Selection ? Printing.GroupingGridConverter.ConverterOptions.SelectedRows : Printing.GroupingGridConverter.ConverterOptions.Default);
							PrintEngine printEngine = new PrintEngine();
							printEngine.Print(printDocument);
						}
					}
				}
			}
			catch (MissingPrivilegeException ex)
			{
				Mivotor.Torrerix.UserManager.UserInterface.MissingPrivilegeExceptionHandler.ReportMissingPrivilege(ex);
			}
			catch (Exception ex)
			{
				ChromeleonExceptionHandler.ReportError(ex);
			}
		}

		/// <summary>
		/// Switches the plot model to print mode and sets a caption such as "Query: 3 items",
		/// counting selected rows or, with no selection, filtered records. The finally block
		/// restores both even when writing the sheet fails, so the screen view stays as it was.
		/// </summary>
		private void PreparePrinting(IPrintDocument printDocument, Printing.GroupingGridConverter.ConverterOptions options)
		{
			try
			{
				ChromatogramPlotModel.PrintMode = true;
				// Each selected range counts Bottom - Top + 1 rows, so rows 4 to 6 give 3.
				int selectionRecordCount = m_GridQueryResults.TableModel.Selections.GetSelectedRows(true, false)
					.OfType<GridRangeInfo>().Sum(rangeInfo => rangeInfo.Bottom - rangeInfo.Top + 1);
				int recordCount = selectionRecordCount > 0 ? selectionRecordCount : m_GridQueryResults.Table.FilteredRecords.Count;
				m_GridQueryResults.TopLevelGroupOptions.CaptionText = string.Format(CultureInfo.CurrentCulture,
					"{0}: {1} {2}", QueryDataItem.Name, recordCount.ToString(CultureInfo.CurrentCulture),
					recordCount == 1 ? Resources.ItemText : Resources.ItemPluralText);
				var printSheet = printDocument.AddSheet(Resources.InjectionQueryPrintHeader);
				Printing.Implementation.PrintSheetExtensions.WriteGridGroupingControl(printSheet, m_GridQueryResults, 0, options);
			}
			finally
			{
				// Remove caption entirely
				m_GridQueryResults.TopLevelGroupOptions.CaptionText = string.Empty;
				ChromatogramPlotModel.PrintMode = false;
			}
		} // PreparePrinting

		/// <summary>
		/// Re-posts itself to the UI thread when raised elsewhere. The first change that brings
		/// items while unbound sets up columns, binds the collection and reapplies the saved
		/// layout; later additions or resets only mark the table dirty. Ignored while hidden or
		/// without a query item.
		/// </summary>
		private void OnResultCollectionListChanged(object sender, ListChangedEventArgs e)
		{
			// No need for marshalling when disposing or disposed
			// or if no handle has yet been created.
			if (IsDisposed || !IsHandleCreated)
				return;

			if (InvokeRequired)
			{
				BeginInvoke(new Action<object, ListChangedEventArgs>(OnResultCollectionListChanged), sender, e);
				return;
			}

			// Update view based on result collection changes.
			if (Visible && QueryDataItem != null)
			{
				if (m_GridQueryResults.DataSource == null)
				{
					// must only run once!
					if (ResultCollection.Count > 0)
					{
						SetupGridColumns();

						// Column descriptors exist before binding; ApplyColumnManagementInfo
						// afterwards only acts once VisibleColumns is non-empty.
						m_GridQueryResults.DataSource = ResultCollection;

						// reapply layout
						ApplyColumnManagementInfo();

						if (m_GridQueryResults.Table.FilteredRecords.Count == 0)
						{
							ShowGridText(Resources.NoItemsFoundText);
						}
						else
						{
							ShowGridText(string.Empty);
							MoveToDefaultCell();
						}
					}
				}
				else if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.Reset)
				{
					m_GridQueryResults.Table.TableDirty = true;
					m_GridQueryResults.Update();
				}

				UpdateResultCount();
			}
		} // OnResultCollectionListChanged

		/// <summary>
		/// Navigates the console to the current injection's parent, only when that parent is a
		/// sequence and a console environment is set.
		/// </summary>
		private void OnGotoSequence(object sender, EventArgs e)
		{
			if (ConsoleEnvironment != null)
			{
				// Find currently selected injection
				var injection = CurrentInjection;
				if (injection != null)
				{
					// Get the parent sequence
					var injectionListItem = injection.Parent as ISequence;
					if (injectionListItem != null)
					{
						ConsoleEnvironment.NavigateToItem(injectionListItem.Url);
					}
				}
			}
		} // OnGotoSequence

		/// <summary>
		/// When the parent is not a Data.Sequence the cast yields null and OpenStudio opens a query
		/// frame instead.
		/// </summary>
		private void OnOpenSequence(object sender, EventArgs e)
		{
			var injection = CurrentInjection;
			if (injection != null)
			{
				OpenStudio(injection.Parent as Data.Sequence, injection);
			}
		}

		/// <summary>
		/// Copies cell text when the grid allows it, then, when injections are selected, sets a
		/// data object holding their URIs in the sequence editor's clipboard format, which replaces
		/// the clipboard content.
		/// </summary>
		private void OnCopy(object sender, EventArgs e)
		{
			// As result of pointing to a sequence, the headerrows table also contains a copy feature. This call will check if a copy is allowed, otherwise it would be stuck at copying.
			if (m_GridQueryResults.TableModel.CutPaste.CanCopy())
			{
				m_GridQueryResults.TableModel.CutPaste.Copy();
			}
			// Add injections to clipboard.
			CopyInjections();
		}

		/// <summary>
		/// Shows the cell's tooltip text through the grid's own tooltip, which handles multi-line
		/// text, and cancels the default tip; skipped while a mouse drag-scroll is active.
		/// </summary>
		private void OnTableControlActivateToolTip(object sender, GridActivateToolTipEventArgs e)
		{
			// Show not usual cell tooltip behaviour using custom tooltip containing multi-line text.
			if (IntelliMouseDragScroll.ActiveIntelliMouseDragScroll == null)
			{
				string toolTipText = e.Style.CellTipText;
				if (!string.IsNullOrEmpty(toolTipText))
				{
					m_GridQueryResults.TableControl.CellToolTip.SetToolTip(
						m_GridQueryResults.TableControl, toolTipText);
					m_GridQueryResults.TableControl.CellToolTip.Active = true;

					e.Cancel = true;
				}
			}
		} // OnTableControlActivateToolTip

		/// <summary>
		/// Only the error details link is handled; the exception ShowGridText stored in the label's
		/// Tag is reported in a dialog.
		/// </summary>
		private void OnGridTextLinkClicked(object sender, DataEventArgs<string> e)
		{
			if (e.Data == s_ErrorDetailsLinkId)
			{
				// Show additional error infromation, including exception dialog.
				var exception = m_LabelGridText.Tag as Exception;
				if (exception != null)
				{
					ChromeleonExceptionHandler.ReportError(exception, ErrorReportMode.NotifyUnsupportedUse);
				}
			}
		} // OnGridTextLinkClicked

		#endregion //Event handlers
		#endregion

		#region Methods

		/// <summary>
		/// Reapplies the saved columns, groups and sorts with column events detached and painting
		/// suspended, so the grid's change events do not write a half-applied state back into the
		/// layout. Errors are swallowed, and events are reattached in the finally block.
		/// </summary>
		private void ApplyColumnManagementInfo()
		{
			if (m_GridQueryResults.TableDescriptor.VisibleColumns.Count > 0)
			{
				try
				{
					UnsubscribeColumnEvents();
					m_GridQueryResults.BeginUpdate();

					ViewLayout.UpdateGrid(m_GridQueryResults, QueryDataItem);
					ViewLayout.ApplyGroups(m_GridQueryResults);
					ViewLayout.ApplySorts(m_GridQueryResults);
					m_GridQueryResults.Table.ExpandAllGroups();

				}
				catch (Exception)
				{
				}
				finally
				{
					m_GridQueryResults.EndUpdate(false);
					m_GridQueryResults.Update();
					SubscribeColumnEvents();
				}
			}
		}

		/// <summary>
		/// Gathers URIs from every selected row range; rows without a result record contribute
		/// nothing.
		/// </summary>
		private void CopyInjections()
		{
			var injectionUris = new List<Uri>();
			foreach (GridRangeInfo range in m_GridQueryResults.TableControl.Selections.GetSelectedRows(true, false))
			{
				injectionUris.AddRange(GetInjectionUrls(range));
			}

			if (injectionUris.Count > 0)
			{
				var uriItem = new UriItems();
				uriItem.ItemOrigin = ItemOrigin.DataVault;
				uriItem.AddMany(injectionUris);
				var sequenceClipboardFormat = DataFormats.GetFormat(SequenceEditorControl.SequenceEditorViewControl.ClipboardFormat);
				Clipboard.SetDataObject(new DataObject(sequenceClipboardFormat.Name, uriItem));
			}
		} // CopyInjections

		/// <summary>
		/// Walks display rows Top to Bottom inclusive and yields the URL of each row's parent
		/// record when it is a result item.
		/// </summary>
		IEnumerable<Uri> GetInjectionUrls(GridRangeInfo range)
		{
			for (int row = range.Top; row <= range.Bottom; row++)
			{
				var element = m_GridQueryResults.Table.DisplayElements[row];
				if (element.ParentRecord != null)
				{
					var injectionListItem = element.ParentRecord.GetData() as InjectionQueryResultItem;
					if (injectionListItem != null)
					{
						yield return injectionListItem.Url;
					}
				}
			}
		}

		private ToolStripMenuItem CreateChannelMenuItem(string channelText)
		{
			return new ToolStripMenuItem(channelText)
			{
				Checked = (channelText == SelectedChannel)
			};
		} // CreateChannelMenuItem

		/// <summary>
		/// Strips every leading "*" from the header, reversing SetupCustomFieldColumns; the mapping
		/// name cannot serve, since spaces were removed from it.
		/// </summary>
		private string GetCustomFieldShortName(string columnName)
		{
			// Get header text for current grid column name.
			string headerText = m_GridQueryResults.Table.TableDescriptor.Columns[columnName].HeaderText;

			// Strip-off custom column prefix text.
			return headerText.TrimStart(CustomColumnTextPrefix.ToCharArray());
		}

		/// <summary>
		/// Entry 0 of the column mapper is the plot column.
		/// </summary>
		private bool IsChromatogramColumn(GridColumnDescriptor column)
		{
			return column.Name == m_ColumnMapper[0].Name;
		} // IsChromatogramColumn
		
		private static bool IsCustomFieldColumn(string columnName)
		{
			return columnName.StartsWith(m_CustomColumnNamePrefix);
		} // IsCustomFieldColumn

		/// <summary>
		/// Resolves a display row to its result item and opens its injection; rows without a
		/// record, such as captions, are ignored.
		/// </summary>
		private void OpenStudio(int rowIndex)
		{
			if (rowIndex >= 0 && rowIndex < m_GridQueryResults.Table.DisplayElements.Count)
			{
				var record = m_GridQueryResults.Table.DisplayElements[rowIndex].ParentRecord;
				if (record != null)
				{
					var injectionListItem = record.GetData() as InjectionQueryResultItem;
					if (injectionListItem != null)
					{
						OpenStudio(injectionListItem.GetRealInjection());
					}
				}
			}
		}

		private void OpenStudio(IInjection injection)
		{
			OpenStudio(null, injection);
		} // OpenStudio

		/// <summary>
		/// With a sequence, opens the sequence frame on the injection's preferred channel and
		/// switches to data processing. Otherwise opens a query frame with the preferred or first
		/// presentation layout and the selected channel resolved for the injection. The wait cursor
		/// is restored in finally.
		/// </summary>
		private void OpenStudio(Sequence sequence, IInjection injection)
		{
			if (injection != null && QueryDataItem != null)
			{
				try
				{
					Cursor = Cursors.WaitCursor;

					FrameInfo activeFrame;
					if (sequence != null)
					{
						// Open a sequence data processing frame to display the injection
						activeFrame = FrameManager.OpenSequenceFrame(sequence, injection, injection.GetResolvedPreferredChannel());
						// Selecting the active category is delayed until the frame is completely loaded
						activeFrame.SelectActiveCategory("DataProcessing");
					}
					else
					{
						// Open a query frame to display the injection
						IDataPresentationLayout dataPresentationLayout = (QueryDataItem.PreferredDataPresentationLayout != null) ?
							QueryDataItem.PreferredDataPresentationLayout :
							QueryDataItem.DataPresentationLayouts.FirstOrDefault<IDataPresentationLayout>();
						var channelName = ChromatogramPlotModel.GetResolvedChannel(injection, SelectedChannel);
						var injectionNavigationGroup = CreateInjectionNavigationGroup();
						activeFrame = FrameManager.FindFrameOfItem(QueryDataItem);
						if (activeFrame != null)
						{
							activeFrame.UpdateSortGroupInfo(injectionNavigationGroup);
							// The open frame already received the groups, so OpenQueryFrame gets
							// null instead of a new group.
							injectionNavigationGroup = null;
						}
						activeFrame = FrameManager.OpenQueryFrame(QueryDataItem, injectionNavigationGroup, injection, channelName, dataPresentationLayout);
					}

					activeFrame.ActivateFrame();
				}
				finally
				{
					Cursor = DefaultCursor;
				}
			}
		} // OpenStudio

		/// <summary>
		/// Clears sorted, grouped and visible column lists before the column and field definitions
		/// they refer to, then the descriptor itself.
		/// </summary>
		private void ResetGridColumns()
		{
			m_GridQueryResults.TableDescriptor.ResetSortedColumns();
			m_GridQueryResults.TableDescriptor.ResetGroupedColumns();
			m_GridQueryResults.TableDescriptor.ResetVisibleColumns();
			m_GridQueryResults.TableDescriptor.ResetColumns();
			m_GridQueryResults.TableDescriptor.ResetUnboundFields();
			m_GridQueryResults.TableDescriptor.ResetFields();
			m_GridQueryResults.TableDescriptor.ResetTableDescriptor();
		} // ResetGridColumns

		/// <summary>
		/// Captures the grid's current arrangement into ViewLayout and writes it to the query item
		/// when it changed.
		/// </summary>
		private void SaveColumnManagementInfo()
		{
			// Update layout xml.
			ViewLayout.UpdateLayout(m_GridQueryResults);
			// Update Query data item layout xml.
			SaveViewLayout();
		} // SaveColumnManagementInfo

		/// <summary>
		/// QueryValue is detached while columns are added, so no value queries are raised for
		/// columns being built, and reattached even on failure.
		/// </summary>
		private void SetupCustomFieldColumns()
		{
			try
			{
				m_GridQueryResults.QueryValue -= OnGridQueryValue;

				foreach (InjectionQueryResultItem item in ResultCollection)
				{
					SetupCustomFieldColumns(item);
				}
			}
			finally
			{
				m_GridQueryResults.QueryValue += OnGridQueryValue;
			}
		} // SetupCustomFieldColumns

		/// <summary>
		/// Adds an unbound, filterable, visible column for each custom field key not yet present;
		/// keys that differ only by spaces share one column. Column events are detached so the
		/// additions are not saved as user changes.
		/// </summary>
		private void SetupCustomFieldColumns(InjectionQueryResultItem resultItem)
		{
			UnsubscribeColumnEvents();

			foreach (var fieldValue in resultItem.CustomFieldValues)
			{
				var mappingName = m_CustomColumnNamePrefix + fieldValue.Key.Replace(" ", String.Empty);
				if (!m_GridQueryResults.Table.TableDescriptor.Columns.Contains(mappingName))
				{
					m_GridQueryResults.TableDescriptor.UnboundFields.Add(mappingName);
					m_GridQueryResults.TableDescriptor.UnboundFields[mappingName].ReferencedFields = mappingName;

					var column = new GridColumnDescriptor(mappingName);
					column.HeaderText = CustomColumnTextPrefix + fieldValue.Key;
					column.AllowFilter = true;
					m_GridQueryResults.TableDescriptor.Columns.Add(column);
					m_GridQueryResults.TableDescriptor.VisibleColumns.Add(column.Name);
				}
			}
			SubscribeColumnEvents();
		} // SetupCustomFieldColumns

		/// <summary>
		/// Rebuilds all descriptors from the column mapper after clearing previous ones. Column
		/// events stay detached on return; ApplyColumnManagementInfo, run after binding, reattaches
		/// them.
		/// </summary>
		private void SetupGridColumns()
		{
			UnsubscribeColumnEvents();

			// Clear all previous stored column entries
			ResetGridColumns();

			// Hide dataset text displayed in upper left corner when RelationsVisibles = false.
			m_GridQueryResults.TableDescriptor.Name = string.Empty;

			m_GridQueryResults.TableDescriptor.Appearance.AnyCell.VerticalAlignment = GridVerticalAlignment.Middle;
			m_GridQueryResults.TableDescriptor.Appearance.AnyRecordFieldCell.CellType = m_StaticCellType;
			m_GridQueryResults.TableDescriptor.Appearance.RowHeaderCell.CellType = m_RowHeaderCellType;
			m_GridQueryResults.TableDescriptor.Appearance.RowHeaderCell.HorizontalAlignment = GridHorizontalAlignment.Right;
			m_GridQueryResults.TableDescriptor.Appearance.RowHeaderCell.VerticalAlignment = GridVerticalAlignment.Middle;
			m_GridQueryResults.TableDescriptor.Appearance.FilterBarCell.CellType = m_FilterCellType;

			// Each mapper entry becomes a column with its caption, read-only flag and optional
			// width and format; unbound entries also get an unbound field.
			foreach (ColumnSchema columnInfo in m_ColumnMapper)
			{
				var column = new GridColumnDescriptor(columnInfo.Name, columnInfo.Name, columnInfo.Caption, columnInfo.ReadOnly);
				if (columnInfo.Width > 0)
					column.Width = columnInfo.Width;
				if (!string.IsNullOrEmpty(columnInfo.ValueFormat))
					column.Appearance.AnyRecordFieldCell.Format = columnInfo.ValueFormat;
				column.AllowFilter = true;
				m_GridQueryResults.TableDescriptor.Columns.Add(column);

				// Initialize unbound field
				if (columnInfo.Unbound)
				{
					m_GridQueryResults.TableDescriptor.UnboundFields.Add(columnInfo.Name);
				}
			}

			// Initialize chromatogram plot column
			var chromatogramPlotColumnDescriptor = m_GridQueryResults.TableDescriptor.Columns[m_ColumnMapper[0].Name];
			// The plot column uses the chromatogram cell model, cannot be sorted, filtered or
			// grouped, starts 155 px wide and shows the selected channel as header.
			chromatogramPlotColumnDescriptor.Appearance.AnyRecordFieldCell.CellType = ChromatogramCellType;
			chromatogramPlotColumnDescriptor.AllowSort = false;
			chromatogramPlotColumnDescriptor.AllowFilter = false;
			chromatogramPlotColumnDescriptor.AllowGroupByColumn = false;
			chromatogramPlotColumnDescriptor.HeaderText = SelectedChannel;
			chromatogramPlotColumnDescriptor.Width = 155;

			// Initialize image list holding any enumerated item image. Display enumerated item icon in name column.
			m_GridQueryResults.TableDescriptor.Columns["Name"]
				.Appearance.AnyRecordFieldCell.ImageList = ContainedObjectType.ImageList;
		} // SetupGridColumns

		/// <summary>
		/// Must pair with UnsubscribeColumnEvents: an event handler attached twice runs twice,
		/// saving each change twice.
		/// </summary>
		private void SubscribeColumnEvents()
		{
			// Handle events from the grid table model
			m_GridQueryResults.TableModel.ColWidthsChanged += OnGridTableModelColWidthsChanged;
			m_GridQueryResults.TableModel.ColsHiding += OnGridTableModelColsHiding;
			m_GridQueryResults.TableModel.RowHeightsChanging += OnGridTableModelRowHeightsChanging;
			m_GridQueryResults.TableModel.RowHeightsChanged += OnGridTableModelRowHeightsChanged;

			m_GridQueryResults.TableDescriptor.SortedColumns.Changed += OnGridSortedColumnsChanged;
			m_GridQueryResults.TableDescriptor.GroupedColumns.Changed += OnGridGroupedColumnsChanged;
			m_GridQueryResults.TableDescriptor.VisibleColumns.Changed += OnGridVisibleColumnsChanged;
			m_GridQueryResults.TableDescriptor.RecordFilters.Changed += OnGridRecordFiltersChanged;

			// Handle ReportColumn property changed events.
			if (ViewLayout != null)
			{
				foreach (var reportColumn in ViewLayout.ReportColumns)
				{
					reportColumn.ReportColumnPropertyChanged += OnReportColumnPropertyChanged;
				}
			}
		} // SubscribeColumnEvents

		/// <summary>
		/// Removing a handler that is not attached has no effect, so repeated calls are allowed.
		/// </summary>
		private void UnsubscribeColumnEvents()
		{
			if (m_GridQueryResults.TableModel != null)
			{
				// Remove auto update of visual layout xml.
				m_GridQueryResults.TableModel.ColWidthsChanged -= OnGridTableModelColWidthsChanged;
				m_GridQueryResults.TableModel.ColsHiding -= OnGridTableModelColsHiding;
				m_GridQueryResults.TableModel.RowHeightsChanging -= OnGridTableModelRowHeightsChanging;
				m_GridQueryResults.TableModel.RowHeightsChanged -= OnGridTableModelRowHeightsChanged;
			}
			if (m_GridQueryResults.TableDescriptor != null)
			{
				// Remove auto update of visual layout xml.
				m_GridQueryResults.TableDescriptor.SortedColumns.Changed -= OnGridSortedColumnsChanged;
				m_GridQueryResults.TableDescriptor.GroupedColumns.Changed -= OnGridGroupedColumnsChanged;
				m_GridQueryResults.TableDescriptor.VisibleColumns.Changed -= OnGridVisibleColumnsChanged;
				m_GridQueryResults.TableDescriptor.RecordFilters.Changed -= OnGridRecordFiltersChanged;
			}

			// Unsubscribe ReportColumn property changed events.
			if (ViewLayout != null)
			{
				foreach (var reportColumn in ViewLayout.ReportColumns)
				{
					reportColumn.ReportColumnPropertyChanged -= OnReportColumnPropertyChanged;
				}
			}
		} // UnsubscribeColumnEvents

		/// <summary>
		/// Picks the singular word for exactly one result and the plural otherwise, and disables
		/// the toolbar when there are none.
		/// </summary>
		private void UpdateResultCount()
		{
			int resultCount = ResultCollection.Count;

			// Update number of items displayed.
			m_LabelItemsFound.Text = String.Format(CultureInfo.CurrentCulture, Resources.ItemsFoundFormat, 
				resultCount, resultCount == 1 ? Resources.ItemText : Resources.ItemPluralText);
			m_ToolStripQueryResults.Enabled = resultCount > 0;
		} // UpdateResultCount

		/// <summary>
		/// Overlays the label from the table's top-left corner down to the bottom of the control to
		/// show hints or errors; red marks an error, whose exception stays in Tag for the details
		/// link. Empty text hides the label and brings the grid to the front.
		/// </summary>
		private void ShowGridText(string text, Exception exception = null)
		{
			m_LabelGridText.Text = text;
			m_LabelGridText.Tag = exception;

			if (!string.IsNullOrEmpty(m_LabelGridText.Text))
			{
				Point cornerScreenPosition = m_GridQueryResults.TableControl.PointToScreen(
					m_GridQueryResults.TableControl.ViewLayout.Corner);
				Point cornerClientPosition = PointToClient(cornerScreenPosition);
				m_LabelGridText.SetBounds(0, cornerClientPosition.Y, ClientRectangle.Width, ClientRectangle.Height - cornerClientPosition.Y);
				m_LabelGridText.ForeColor = (exception != null) ? Color.Red : Color.Black;
				m_LabelGridText.Visible = true;
				m_LabelGridText.BringToFront();
			}
			else
			{
				m_LabelGridText.Visible = false;
				m_GridQueryResults.BringToFront();
			}
		} // ShowGridText

		/// <summary>
		/// Pushes the current grouping of filtered records to the query's open frame as navigation
		/// groups; skipped without records or frame.
		/// </summary>
		private void UpdateSortGroupInfo()
		{
			if (m_QueryDataItem != null &&
				m_GridQueryResults.Table.FilteredRecords.Count > 0)
			{
				var frame = FrameManager.FindFrameOfItem(m_QueryDataItem);
				if (frame != null)
				{
					frame.UpdateSortGroupInfo(CreateInjectionNavigationGroup());
				}
			}
		} // UpdateSortGroupInfo

		/// <summary>
		/// Cancels the running query, then clears queued plot tasks and the plot cache so later
		/// plot work starts empty.
		/// </summary>
		private void ResetQuery()
		{
			// Stop any task match execution.
			StopSearch();

			// Initialize task matcher.
			ChromatogramPlotModel.ResetTasks();

			ChromatogramPlotModel.ResetCache();
		}

		/// <summary>
		/// Makes the first record row current when there is no current cell, as after binding.
		/// </summary>
		private void MoveToDefaultCell()
		{
			if (!m_GridQueryResults.TableControl.CurrentCell.HasCurrentCell)
			{
				var element = m_GridQueryResults.Table.DisplayElements.OfType<Element>()
					.FirstOrDefault(item => item.Kind == DisplayElementKind.Record);
				if (element != null)
				{
					m_GridQueryResults.TableControl.CurrentCell.MoveTo(GridRangeInfo.Row(element.GetRowIndex()));
				}
			}
		} // MoveToDefaultCell

		/// <summary>
		/// Without grouping the navigation is one flat group of filtered injections; with grouping
		/// it mirrors the group tree.
		/// </summary>
		private InjectionNavigationGroup CreateInjectionNavigationGroup()
		{
			if (m_GridQueryResults.Table.TopLevelGroup.Groups.Count <= 0)
				return new InjectionNavigationGroup(Resources.InjectionNavigationGroupText,
				FilteredResults.Select(item => item.GetRealInjection()));

			return new InjectionNavigationGroup(Resources.InjectionNavigationGroupText,
				CreateInjectionNavigationGroups(m_GridQueryResults.Table.TopLevelGroup.Groups));
		} // CreateInjectionNavigationGroup

		/// <summary>
		/// Recurses into nested groups; leaf groups become groups of their filtered injections and
		/// empty leaves are dropped. A null category gives an empty name.
		/// </summary>
		private IEnumerable<InjectionNavigationGroup> CreateInjectionNavigationGroups(GroupsInDetailsCollection groups)
		{
			var injectionNavigationGroups = new List<InjectionNavigationGroup>();
			foreach (Syncfusion.Grouping.Group group in groups)
			{
				var categoryName = group.Category != null ? group.Category.ToString() : string.Empty;

				// Recursive loop suitable when the number of child groups per group is rather small.
				if (group.Groups.Count > 0)
				{
					injectionNavigationGroups.Add(new InjectionNavigationGroup(
						categoryName, CreateInjectionNavigationGroups(group.Groups)));
				}
				else if (group.FilteredRecords.Count > 0)
				{
					injectionNavigationGroups.Add(new InjectionNavigationGroup(
					   categoryName, TransformToInjections(group.FilteredRecords.OfType<Record>())));
				}
			}

			return injectionNavigationGroups;
		} // CreateInjectionNavigationGroups

		/// <summary>
		/// Lazily maps records to injections, skipping records that are not result items or have no
		/// injection.
		/// </summary>
		private static IEnumerable<IInjection> TransformToInjections(IEnumerable<Record> records)
		{
			foreach (var record in records)
			{
				var item = record.GetData() as InjectionQueryResultItem;
				if (item != null)
				{
					var injection = item.GetRealInjection();
					if (injection != null)
						yield return injection;
				}
			}
		}

		/// <summary>
		/// An inaccessible data vault shows its own message. Otherwise a more meaningful wrapped
		/// data exception is shown directly, and without one the base exception picks a generic
		/// SQL, data or fallback text. A hint and a link tagged with s_ErrorDetailsLinkId follow.
		/// </summary>
		private void ShowException(Exception exception)
		{
			StringBuilder message = new StringBuilder();

			var baseException = exception.GetBaseException();
			if (baseException is InaccessibleDataVaultException)
			{
				message.AppendLine(baseException.Message);
			}
			else 
			{
				var meaningfulException = DataVaultExceptionExtensions.GetMeaningfulDataException(exception);
				if (meaningfulException == baseException)
				{
					if (baseException is System.Data.SqlClient.SqlException || baseException.InnerException is System.Data.SqlClient.SqlException)
					{
						message.AppendLine(Resources.ExecuteSQLErrorText);
					}
					else if (baseException is Data.Common.DataAdapterException || baseException is Data.DataException)
					{
						message.AppendLine(Resources.ExecuteDataErrorText);
					}
					else
					{
						message.AppendLine(Resources.ExecuteErrorText);
					}
				}
				else
				{
					message.AppendLine(meaningfulException.Message);
				}
			}
			
			message.AppendLine();
			message.AppendLine(Resources.ErrorHintText);
			message.AppendLine();
			message.AppendFormat("<link id={0}>{1}</link>", s_ErrorDetailsLinkId, Resources.ErrorDetailsLinkText);

			ShowGridText(message.ToString(), exception);
		} // ShowException

		/// <summary>
		/// True when the exception or any exception in its inner chain is OutOfMemoryException;
		/// null gives false.
		/// </summary>
		private bool IsOutOfMemoryException(Exception ex)
		{
			if (ex == null)
			{
				return false;
			}
			if (ex is OutOfMemoryException)
			{
				return true;
			}
			for (Exception exception = ex; exception.InnerException != null; exception = exception.InnerException)
			{
				if (exception.InnerException is OutOfMemoryException)
				{
					return true;
				}
			}

			return false;
		}

		#region Custom column management

		/// <summary>
		/// Created on first use around the grid, with CreateSummaryMethod supplying numeric values
		/// for statistics rows.
		/// </summary>
		public CustomColumnManager ReportVariableManager
		{
			get
			{
				if (m_ReportColumnManger == null)
				{
					m_ReportColumnManger = new CustomColumnManager(m_GridQueryResults, CreateSummaryMethod);
				}
				return m_ReportColumnManger;
			}
		}

		/// <summary>
		/// Queues work for one result item: a plot task for the selected channel when the plot
		/// column is visible, the result item task, and one task per report column. Handed to the
		/// engine as InjectionTasker and reused by ChromatogramPlotsViewRangeChanged.
		/// </summary>
		private void AddInjectionTask(InjectionQueryResultItem resultItem)
		{
			if (IsChromatogramPlotColumnVisible())
			{
				ChromatogramPlotModel.AddChromatogramPlotTask(resultItem.Url, SelectedChannel);
			}

			AddResultItemTask(resultItem);

			if (ViewLayout != null)
			{
				AddReportColumnTasks(resultItem, SelectedChannel, ViewLayout.ReportColumns);
			}
		} // AddInjectionTask

		/// <summary>
		/// Queues plot tasks for all results on the selected channel; used when the plot column
		/// becomes visible.
		/// </summary>
		private void AddChromatogramPlotInjectionTasks()
		{
			if (ResultCollection != null && IsChromatogramPlotColumnVisible())
			{
				foreach (var resultItem in ResultCollection)
				{
					ChromatogramPlotModel.AddChromatogramPlotTask(resultItem.Url, SelectedChannel);
				}
			}
		} // AddChromatogramPlotInjectionTasks

		/// <summary>
		/// Used after a channel change: queues plot tasks only for chromatograms not cached for
		/// that channel, requeues result item and report tasks for every item, then updates report
		/// column headers.
		/// </summary>
		private void AddInjectionTasks(string channel)
		{
			foreach (var resultItem in ResultCollection)
			{
				if (!ChromatogramPlotModel.IsChromatogramCached(resultItem, channel) && IsChromatogramPlotColumnVisible())
				{
					ChromatogramPlotModel.AddChromatogramPlotTask(resultItem.Url, channel);
				}

				AddResultItemTask(resultItem);

				if (ViewLayout != null)
				{
					AddReportColumnTasks(resultItem, channel, ViewLayout.ReportColumns);
				}
			}

			if (ViewLayout != null)
			{
				foreach (var reportColumn in ViewLayout.ReportColumns)
				{
					reportColumn.UpdateHeaderText(channel, m_GridQueryResults, null, null, false);
				}
			}
		} // AddInjectionTasks

		private bool IsChromatogramPlotColumnVisible()
		{
			return m_GridQueryResults.TableDescriptor.VisibleColumns.IndexOf(InjectionColumnMapper.ChromatogramColumnName) >= 0;
		}

		/// <summary>
		/// Hands all result URLs to DemoteInjectionTasks for this control's subscriber and, when
		/// present, the plot model's own subscriber; SelectedChannel's setter calls it before
		/// switching channels.
		/// </summary>
		private void DemoteInjectionTasks()
		{
			if (ResultCollection != null)
			{
				var subscribers = new List<InjectionTaskSubscriber> { TaskSubscriber };
				
				// Chromatogram plot task matching is independant of main frame task matching. Helps to keep view items correctly in sync with the
				// sorted/filtered items. Own task matching also helps to minimalize dependance on changing items, since less tasks are used.
				if (ChromatogramPlotModel != null && ChromatogramPlotModel.TaskSubscriber != null)
					subscribers.Add(ChromatogramPlotModel.TaskSubscriber);

				TaskMaster.DemoteInjectionTasks(ResultCollection.Select(item => item.Url).ToList(), string.Empty, subscribers);
			}
		} // DemoteInjectionTasks

		/// <summary>
		/// Removes plot tasks of all results for the selected channel; used when the plot column
		/// becomes hidden.
		/// </summary>
		private void RemoveChromatogramPlotInjectionTasks()
		{
			if (ResultCollection != null)
			{
				ChromatogramPlotModel.RemoveChromatogramPlotTasks(
					ResultCollection.Select(item => item.Url).ToList(), SelectedChannel);
			}
		} // RemoveChromatogramPlotInjectionTasks

		/// <summary>
		/// Created on first use; binds task completion to the table control and to
		/// InjectionWorkCompletion.
		/// </summary>
		private InjectionTaskSubscriber TaskSubscriber
		{
			get
			{
				if (m_TaskSubscriber == null)
				{
					m_TaskSubscriber = new InjectionTaskSubscriber(m_GridQueryResults.TableControl, null, InjectionWorkCompletion);
				}
				return m_TaskSubscriber;
			}
		}

		/// <summary>
		/// Cached so the same delegate instance is passed with every report column task.
		/// </summary>
		private Func<IInjection, InjectionTask, InjectionTaskResult> CreateReportColumnAction
		{
			get
			{
				if (m_CreateReportColumnAction == null)
				{
					m_CreateReportColumnAction = GetReportColumnValue;
				}
				return m_CreateReportColumnAction;
			}
		}

		/// <summary>
		/// Runs as a task: computes and caches the report value unless already cached, and always
		/// reports success.
		/// </summary>
		private InjectionTaskResult GetReportColumnValue(IInjection injection, InjectionTask task)
		{
			var reportColumn = task.WorkData as ReportColumn;
			if (reportColumn != null)
			{
				if (!ReportColumnCache.IsReportValueCached(injection, task.Channel, reportColumn))
				{
					ReportColumnCache.AddReportValue(injection, task.Channel, reportColumn, QueryDataItem);
				}
			}
			return InjectionTaskResult.Succeeded;
		}

		private Func<IInjection, InjectionTask, InjectionTaskResult> CreateResultItemTaskAction
		{
			get
			{
				if (m_ResultItemTaskAction == null)
				{
					m_ResultItemTaskAction = PerformResultItemTask;
				}
				return m_ResultItemTaskAction;
			}
		}

		/// <summary>
		/// Implements all result item task actions by centralizing them in one single task.
		/// <remarks>
		/// For simplification, access to result items is kept on UI thread for all result item actions. This way
		/// no data locking is required.
		/// </remarks>
		/// </summary>
		private InjectionTaskResult PerformResultItemTask(IInjection injection, InjectionTask task)
		{
			// Results are found by URL; an item no longer present is skipped with success. Channel
			// lists are filled once, while either is null, and the instrument once, taken from the
			// sequence when the audit trail names none.
			var resultItem = ResultCollection.FindItem(task.InjectionUri);
			if (resultItem != null)
			{
				// Has-RawData request

				resultItem.HasRawData = InjectionQueryViewHelper.HasRawData(injection);

				// Has-3DFieldsOnly request

				resultItem.Has3DFieldsOnly = InjectionQueryViewHelper.Has3DFieldsOnly(injection);

				// Update result item with evaluated channel names.

				if (resultItem.EvaluatedChannelNames == null || resultItem.NotEvaluatedChannelNames == null)
				{
					IList<string> evaluatedChannelNames;
					IList<string> notEvaluatedChannelNames;
					SequenceHelper.GetChannelNames(new IInjection[] { injection }, false, out evaluatedChannelNames, out notEvaluatedChannelNames);

					resultItem.EvaluatedChannelNames = evaluatedChannelNames ?? new List<string>();
					resultItem.NotEvaluatedChannelNames = notEvaluatedChannelNames ?? new List<string>();
				}

				// Update result item instrument information.

				if (resultItem.Instrument == null && injection.AuditTrail != null)
				{
					resultItem.Instrument = (string.IsNullOrEmpty(injection.AuditTrail.Instrument)) ? injection.Sequence.Instrument : injection.AuditTrail.Instrument;
				}
			}
			return InjectionTaskResult.Succeeded;	
		}

		/// <summary>
		/// Report column tasks cache the value on completion when the injection is valid and
		/// accessible, and refresh that column's cell in any case. Other tasks carry a column name,
		/// the instrument column for result item tasks, and refresh that cell.
		/// </summary>
		private void InjectionWorkCompletion(InjectionTask task, InjectionTaskResult result)
		{
			var reportColumn = task.WorkData as ReportColumn;
			if (reportColumn != null)
			{
				if (result.Status == InjectionTaskStatus.Completed)
				{
					var injection = InjectionQueryViewHelper.GetInjectionFromUri(task.InjectionUri);
					if (injection != null && CanCreateReportColumn(injection))
					{
						ReportColumnCache.AddReportValue(injection, task.Channel, reportColumn, QueryDataItem);
					}
				}
				RefreshCell(m_GridQueryResults.TableControl, reportColumn.Id, ResultCollection.FindIndex(task.InjectionUri));
			}
			else
			{
				string columnName = task.WorkData as string;
				if (!String.IsNullOrWhiteSpace(columnName))
				{
					RefreshCell(m_GridQueryResults.TableControl, columnName, ResultCollection.FindIndex(task.InjectionUri));
				}
			}
		}
		#endregion //Custom column management

		#region Report column members

		/// <summary>
		/// Queues this report column for every result on the selected channel and updates its
		/// header.
		/// </summary>
		private void AddReportColumnTasks(ReportColumn reportColumn)
		{
			foreach (var resultItem in ResultCollection)
			{
				AddReportColumnTask(resultItem, SelectedChannel, reportColumn);
			}

			if (ViewLayout != null)
			{
				reportColumn.UpdateHeaderText(SelectedChannel, m_GridQueryResults, null, null, false);
			}
		}

		private void AddReportColumnTasks(InjectionQueryResultItem resultItem, string selectedChannel, IEnumerable<ReportColumn> reportColumns)
		{
			foreach (var reportColumn in reportColumns)
			{
				AddReportColumnTask(resultItem, selectedChannel, reportColumn);
			}
		} // AddReportColumnTasks

		/// <summary>
		/// The channel is resolved per item from selectedChannel, the same resolution
		/// OnGridQueryValue uses when it reads the cached value.
		/// </summary>
		private void AddReportColumnTask(InjectionQueryResultItem resultItem, string selectedChannel, ReportColumn reportColumn)
		{
			var channelName = ChromatogramPlotModel.GetResolvedChannel(resultItem, selectedChannel);

			// Need this to allow InjectionWorkCompletion do RefreshCell for the column.
			ReportColumnCache.RemoveReportValue(resultItem.InjectionItem, channelName);

			TaskMaster.AddInjectionTask(resultItem.Url, channelName, reportColumn, CreateReportColumnAction, TaskSubscriber);
		} // AddReportColumnTask

		/// <summary>
		/// No channel; the instrument column name is the work data, which InjectionWorkCompletion
		/// uses to repaint that cell.
		/// </summary>
		private void AddResultItemTask(InjectionQueryResultItem resultItem)
		{
			TaskMaster.AddInjectionTask(resultItem.Url, null, InjectionColumnMapper.InstrumentColumnName, CreateResultItemTaskAction, TaskSubscriber);
		} // AddResultItemTask

		/// <summary>
		/// Update (all) statistics values and statistics rows.
		/// </summary>
		private void UpdateSummaries()
		{
			// Runs only with global statistics on and at least one summary report column; summary
			// columns with no task left get their summary rows, and headers are refreshed with the
			// first result's injection.
			if (QueryDataItem != null &&
				ViewLayout != null && ViewLayout.ReportColumns.Count > 0 &&
				ViewLayout.GlobalStatistics && ViewLayout.ReportColumns.SummaryColumns.Count > 0)
			{
				var tasks = TaskMaster.GetTasks(ResultCollection.Select(item => item.Url).ToList());

				// Refresh summary rows when:
				//	All report column tasks, including all result item tasks, are completed and removed from task matcher.
				//	Not for all tasks, only the chromatogram plot tasks.
				// Use TaskFinished event to properly refresh summary rows might result in bad display quality,
				// and huge performance penalties.
				List<ReportColumn> missingSummaryRowReportColumns = new List<ReportColumn>();
				foreach (var column in ViewLayout.ReportColumns.SummaryColumns)
				{
					if (!tasks.Any(item => item.WorkData != null && item.WorkData.Equals(column)))
					{
						missingSummaryRowReportColumns.Add(column);
					}
				}

				// Reset column header text based on valid channel name value and number of evaluated injections.
				var injection = ResultCollection != null && ResultCollection.Count > 0 ? ResultCollection[0].GetRealInjection() : null;
				foreach (var reportColumn in ViewLayout.ReportColumns)
				{
					reportColumn.UpdateHeaderText(SelectedChannel, m_GridQueryResults, injection, QueryDataItem, false);
				}

				// Update missing summary rows, do not update existing statistics summary rows.
				// Since a task was created for each report column value, the base set of statistics and the one displayed
				// is similar and a final update is not required.
				if (missingSummaryRowReportColumns.Count > 0)
				{
					ReportVariableManager.SummaryRowsColumns.UpdateSummaryColumns(missingSummaryRowReportColumns);
					ReportVariableManager.RefreshGridSummaries();
				}
			}
		} // UpdateSummaries

		/// <summary>
		/// Values are cached only for a valid data URI of an injection that is not deleted and
		/// whose data source is accessible.
		/// </summary>
		private bool CanCreateReportColumn(IInjection injection)
		{
			return InjectionQueryViewHelper.IsValidDataUri(injection.Url) &&
				!injection.Deleted && injection.DataSource != null && DataVaultStatusManagerHelper.IsAccessible(injection.DataSource);
		}

		/// <summary>
		/// Builds the wizard context from the current cell's record, using the first result when
		/// the index is 0 or out of range, plus the selected channel, data source and existing
		/// report columns.
		/// </summary>
		private ReportColumnWizard CreateReportColumnWizard()
		{
			GridCurrentCell currentCell = m_GridQueryResults.TableControl.GetNestedCurrentCell();
			int recordIndex = RowIndexToRecordIndex(m_GridQueryResults.Table, currentCell.RowIndex);
			if (recordIndex <= 0 || recordIndex >= ResultCollection.Count)
			{
				recordIndex = 0;
			}

			ReportColumnContext context = new ReportColumnContext(QueryDataItem);
			var resultItem = ResultCollection.ElementAtOrDefault(recordIndex);
			if (resultItem != null)
			{
				context.Injection = resultItem.GetRealInjection();
			}

			context.ChannelName = SelectedChannel;
			ISequence contextSequence = null;
			if (context.Injection != null)
			{
				contextSequence = context.Injection.Sequence;
			}
			ReportColumnWizard wizard = new ReportColumnWizard(contextSequence)
			{
				Context = context,
				ContainerType = CustomFieldContext.QueryColorField,
				ReportVariableInfo = GetSelectedReportVariableInfo,
				DataSource = QueryDataItem.DataSource,
				FilteredFields = ViewLayout.ReportColumns,

				// GetReportVariableInfo result callback parameter.
				ContextSource = QueryDataItem.Url == null ? String.Empty : QueryDataItem.Url.ToString()
			};

			return wizard;
		}

		/// <summary>
		/// Callback for other query items: when the URI exists and is an injection query with a
		/// saved layout, returns its selected channel and report columns; otherwise null.
		/// </summary>
		private ReportCallbackValues GetSelectedReportVariableInfo(Uri item)
		{
			if (ItemCache.TryExists(item))
			{
				var actionItem = ItemCache.GetItem(item) as IInjectionQueryDataItem;
				if (actionItem != null && !String.IsNullOrEmpty(actionItem.ViewLayout))
				{
					var layout = InjectionQueryViewLayout.LoadLayout(actionItem.ViewLayout);
					if (layout != null)
					{
						ReportCallbackValues values = new ReportCallbackValues()
						{
							SelectedChannel = layout.SelectedChannel,
							SelectedReportColumns = layout.ReportColumns,
						};

						return values;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Removes all summary rows when there are no summary columns, global statistics are off or
		/// no report column is visible; otherwise creates them only when none exist yet.
		/// </summary>
		private void UpdateSummaryRows()
		{
			if (ViewLayout == null || m_GridQueryResults == null)
			{
				return;
			}

			// Verify that at least one report column created from a report definition is visible.
			// The outcome of the current selection will be evaluated by the if statement below.
			List<GridVisibleColumnDescriptor> elementReportColumn = m_GridQueryResults.TableDescriptor.VisibleColumns
				.OfType<GridVisibleColumnDescriptor>()
				.Where(column => ViewLayout.ReportColumns.Any(item => item.Id == column.Name)).ToList();

			// Do only check for summary rows when:
			//	Current selection contains at least one summary report column.
			//	ViewLayout.GlobalStatistics flag is set
			//	The current column selection contains at least one report column created from a report definition (it will generate injection evaluation results).
			// When no report column created by a report definition was selected, all summary stat rows are removed.
			if (ViewLayout.ReportColumns.SummaryColumns.Count <= 0
				|| !ViewLayout.GlobalStatistics || (elementReportColumn != null && elementReportColumn.Count == 0))
			{
				ReportVariableManager.SummaryRowsColumns.RemoveAllSummaryRows();
				ReportVariableManager.RefreshGridSummaries();
			}
			// Verify that summary row statistics values are available:
			//	ViewLayout.GlobalStatistics is set
			//	Selection contails at least one summary report column.
			//	No existing summary rows present.
			else if (ViewLayout.GlobalStatistics && ViewLayout.ReportColumns.SummaryColumns.Count > 0
				&& m_GridQueryResults.TableDescriptor.SummaryRows.Count <= 0)
			{
				ReportVariableManager.SummaryRowsColumns.UpdateSummaryColumns(ViewLayout.ReportColumns.SummaryColumns);
				ReportVariableManager.RefreshGridSummaries();
			}
		}

		private void ShowReportColumnWizard()
		{
			ShowReportColumnWizard(m_GridQueryResults.TableControl.CurrentCell.RowIndex,
				m_GridQueryResults.TableControl.CurrentCell.ColIndex);
		}

		/// <summary>
		/// After OK, new report columns go right of the clicked column, or at the end when no
		/// column is there; after visible index 3 they are inserted at 4. Layout is saved, tasks
		/// queued and summary rows updated, with column events detached throughout.
		/// </summary>
		private void ShowReportColumnWizard(int rowIndex, int colIndex)
		{
			if (ViewLayout != null && m_GridQueryResults != null)
			{
				using (ReportColumnWizard wizard = CreateReportColumnWizard())
				{
					if (wizard.ShowDialog() == DialogResult.OK)
					{
						try
						{
							UnsubscribeColumnEvents();

							bool dirty = false;
							int mappedColumnIndex = m_GridQueryResults.TableDescriptor.VisibleColumns.Count;
							GridTableCellStyleInfo viewInfo = m_GridQueryResults.TableControl.GetTableViewStyleInfo(rowIndex, colIndex);
							if (viewInfo != null && viewInfo.TableCellIdentity != null && viewInfo.TableCellIdentity.Column != null)
							{
								mappedColumnIndex = m_GridQueryResults.TableDescriptor.VisibleColumns.IndexOf(viewInfo.TableCellIdentity.Column.Name) + 1;
							}

							// Reset column header text based on valid channel name value.
							var injection = ResultCollection != null && ResultCollection.Count > 0 ? ResultCollection[0].GetRealInjection() : null;

							foreach (ReportColumn reportColumn in wizard.SelectedReportFields)
							{
								if (!ViewLayout.ReportColumns.Contains(reportColumn.Id))
								{
									ViewLayout.ReportColumns.Add(mappedColumnIndex, m_GridQueryResults, reportColumn);
									reportColumn.UpdateHeaderText(SelectedChannel, m_GridQueryResults, injection, QueryDataItem, true);
									dirty = true;
								}
							}

							if (dirty)
							{
								ViewLayout.UpdateLayout(m_GridQueryResults);
								ViewLayout.SelectedChannel = SelectedChannel;
								ViewLayout.UpdateGrid(m_GridQueryResults, QueryDataItem);

								SaveViewLayout();

								foreach (ReportColumn reportColumn in wizard.SelectedReportFields)
								{
									AddReportColumnTasks(reportColumn);
								}

								UpdateSummaryRows();
							}
						}
						catch (Exception ex)
						{
							ChromeleonExceptionHandler.ReportError(ex);
						}
						finally
						{
							SubscribeColumnEvents();
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses the header-menu cell recorded in the tag when present, otherwise the current cell.
		/// </summary>
		private void EditCustomColumn()
		{
			int rowIndex = m_GridQueryResults.TableControl.CurrentCell.RowIndex;
			int colIndex = m_GridQueryResults.TableControl.CurrentCell.ColIndex;

			// Check for context menu location first
			GridRangeInfo contextRange = m_ReportColumnsToolStripMenuItem.Tag as GridRangeInfo;
			if (contextRange != (GridRangeInfo)null)
			{
				rowIndex = contextRange.Top;
				colIndex = contextRange.Left;
			}
			EditCustomColumn(rowIndex, colIndex);
		}

		/// <summary>
		/// Opens the column manager for the clicked column with the current record's injection as
		/// context. On OK, added columns go after the clicked one and removed ones are dropped;
		/// when anything changed, the grid is rebuilt, plot tasks follow the plot column's
		/// visibility, and added and edited columns are requeued before saving.
		/// </summary>
		private void EditCustomColumn(int rowIndex, int colIndex)
		{
			if (ViewLayout == null)
			{
				return;
			}

			GridTableCellStyleInfo viewInfo = m_GridQueryResults.TableControl.GetTableViewStyleInfo(rowIndex, colIndex);
			if (viewInfo != null && viewInfo.TableCellIdentity != null && viewInfo.TableCellIdentity.Column != null)
			{
				// The layout is synced from the grid first, so the manager sees the current
				// arrangement.
				ViewLayout.UpdateLayout(m_GridQueryResults);

				ReportColumnInfo reportColumnInfo = new ReportColumnInfo
				{
					SelectedChannel = SelectedChannel,
					Columns = ViewLayout.ReportColumns,
					SelectedColumnName = viewInfo.TableCellIdentity.Column.Name,
					ResultCallbackValues = GetSelectedReportVariableInfo,
					
					// GetReportVariableInfo result callback parameter.
					ContextSource = QueryDataItem.Url == null ? String.Empty : QueryDataItem.Url.ToString(),
				};

				GridCurrentCell currentCell = m_GridQueryResults.TableControl.GetNestedCurrentCell();
				int recordIndex = RowIndexToRecordIndex(m_GridQueryResults.Table, currentCell.RowIndex);
				if (recordIndex <= 0 || recordIndex >= ResultCollection.Count)
				{
					recordIndex = 0;
				}

				var resultItem = ResultCollection.ElementAtOrDefault(recordIndex);
				if (resultItem != null)
				{
					reportColumnInfo.Injection = resultItem.GetRealInjection();
				}

				bool dirty = false;
				if (ViewLayout.ShowColumnManager(m_GridQueryResults, reportColumnInfo, QueryDataItem, out dirty) == DialogResult.OK)
				{
					// update layout
					try
					{
						UnsubscribeColumnEvents();

						if (reportColumnInfo.AddedColumns != null)
						{
							// Reset column header text based on valid channel name value.
							var injection = ResultCollection != null && ResultCollection.Count > 0 ? ResultCollection[0].GetRealInjection() : null;

							foreach (ReportColumn reportColumn in reportColumnInfo.AddedColumns)
							{
								if (!ViewLayout.ReportColumns.Contains(reportColumn.Id))
								{
									int newColumnIndex = m_GridQueryResults.TableDescriptor.VisibleColumns.IndexOf(viewInfo.TableCellIdentity.Column.Name) + 1;
									ViewLayout.ReportColumns.Add(newColumnIndex, m_GridQueryResults, reportColumn);
									reportColumn.UpdateHeaderText(SelectedChannel, m_GridQueryResults, injection, QueryDataItem, true);
									dirty = true;
								}
							}
						}
						if (reportColumnInfo.RemovedColumns != null)
						{
							foreach (string columnId in reportColumnInfo.RemovedColumns)
							{
								ReportColumn reportColumn = ViewLayout.ReportColumns[columnId];
								if (reportColumn != null)
								{
									ViewLayout.ReportColumns.Remove(m_GridQueryResults, reportColumn);
									dirty = true;
								}
							}
						}

						if (dirty)
						{
							ViewLayout.SelectedChannel = SelectedChannel;

							// Visibility is compared around UpdateGrid to detect whether the edit
							// showed or hid the plot column.
							bool chromatogramPlotColumnVisibleBefore = IsChromatogramPlotColumnVisible();
							ViewLayout.UpdateGrid(m_GridQueryResults, QueryDataItem);
							bool chromatogramPlotColumnVisibleAfter = IsChromatogramPlotColumnVisible();

							// Update chromatogram plot tasks.
							UpdateChromatogramPlotTasks(chromatogramPlotColumnVisibleBefore, chromatogramPlotColumnVisibleAfter);

							SaveViewLayout();

							// Ensure that:
							//	Old template removed custom columns do not cause tasks and injection tasks.
							//	Custom column template removed sql variables do not cause tasks.
							if (reportColumnInfo.AddedColumns != null)
							{
								foreach (ReportColumn reportColumn in reportColumnInfo.AddedColumns)
								{
									if (reportColumn != null)
									{
										AddReportColumnTasks(reportColumn);
									}
								}
							}
							foreach (ReportColumn reportColumn in reportColumnInfo.EditedColumns)
							{
								if (reportColumn != null)
								{
									AddReportColumnTasks(reportColumn);
								}
							}

							UpdateSummaryRows();

							SaveColumnManagementInfo();
						}
					}
					catch (Exception ex)
					{
						ChromeleonExceptionHandler.ReportError(ex);
					}
					finally
					{
						SubscribeColumnEvents();
					}
				}
			}
		}

		/// <summary>
		/// Only a change in visibility triggers work; an unchanged state does nothing.
		/// </summary>
		private void UpdateChromatogramPlotTasks(bool chromatogramPlotColumnVisibleBefore, bool chromatogramPlotColumnVisibleAfter)
		{
			// From not visible state to visible state.
			if (!chromatogramPlotColumnVisibleBefore
				&& chromatogramPlotColumnVisibleAfter)
			{
				// Add chromatogram plot tasks.
				AddChromatogramPlotInjectionTasks();
				return;
			}

			// From visible state to not visible state.
			if (chromatogramPlotColumnVisibleBefore
				&& !chromatogramPlotColumnVisibleAfter)
			{
				// Remove chromatogram plot tasks.
				RemoveChromatogramPlotInjectionTasks();
			}
		}

		private void DeleteReportColumn()
		{
			DeleteReportColumn(m_GridQueryResults.TableControl.CurrentCell.RowIndex,
				m_GridQueryResults.TableControl.CurrentCell.ColIndex);
		}

		/// <summary>
		/// Only report columns are deleted: the clicked column's mapping name looks up the report
		/// column, which is removed before the layout is saved and summary rows updated.
		/// </summary>
		private void DeleteReportColumn(int rowIndex, int colIndex)
		{
			if (ViewLayout == null)
			{
				return;
			}

			if (m_GridQueryResults != null)
			{
				ReportColumn reportColumn = null;
				GridTableCellStyleInfo viewInfo = m_GridQueryResults.TableControl.GetTableViewStyleInfo(rowIndex, colIndex);
				if (viewInfo != null && viewInfo.TableCellIdentity != null && viewInfo.TableCellIdentity.Column != null
					&& CustomColumnManager.IsReportColumn(viewInfo.TableCellIdentity.Column))
				{
					reportColumn = ViewLayout.ReportColumns[viewInfo.TableCellIdentity.Column.MappingName];
				}

				if (reportColumn != null)
				{
					try
					{
						UnsubscribeColumnEvents();

						bool dirty = false;
						if (ViewLayout.ReportColumns.Contains(reportColumn.Id))
						{
							ViewLayout.ReportColumns.Remove(m_GridQueryResults, reportColumn);
							dirty = true;
						}
						if (dirty)
						{
							try
							{
								ViewLayout.UpdateLayout(m_GridQueryResults);
								ViewLayout.SelectedChannel = SelectedChannel;

								ViewLayout.UpdateGrid(m_GridQueryResults, QueryDataItem);

								SaveViewLayout();

								UpdateSummaryRows();
							}
							catch (Exception ex)
							{
								ChromeleonExceptionHandler.ReportError(ex);
							}
						}
					}
					finally
					{
						SubscribeColumnEvents();
					}
				}
			}
		}
		#endregion //Report column members

		#region Rowheader drawing

		/// <summary>
		/// Converts a display row to the record's index in the unsorted source, or -1 for rows out
		/// of range or not of kind Record; with grouping, row 5 may be a caption giving -1.
		/// </summary>
		private static int RowIndexToRecordIndex(GridTable gridTable, int rowIndex)
		{
			int result = -1;
			if (rowIndex >= 0 && rowIndex < gridTable.DisplayElements.Count)
			{
				var element = gridTable.DisplayElements[rowIndex];
				if (element.Kind == DisplayElementKind.Record)
				{
					var record = element.ParentRecord;
					result = record.GetSourceIndex();
				}
			}
			return result;
		}

		#endregion //Rowheader drawing

		#region Implement nested IInjectionQueryExecutionOwner members

		/// <summary>
		/// Subscribed in the TaskMaster getter to PrimaryTasksCompleted.
		/// </summary>
		private void OnInjectionTasksCompleted(object sender, EventArgs e)
		{
			// Update statistics rows because all report column tasks and in consequence all result item info tasks were completed.
			UpdateSummaries();
		} // OnInjectionTasksCompleted

		/// <summary>
		/// Keeps the column header and summary row name in line when a report column property
		/// changes.
		/// </summary>
		private void OnReportColumnPropertyChanged(object sender, EventArgs e)
		{
			ReportColumn reportColumn = sender as ReportColumn;
			if (reportColumn != null)
			{
				// Reset statistics summary row name when report column name was changed.
				var injection = ResultCollection != null && ResultCollection.Count > 0 ? ResultCollection[0].GetRealInjection() : null;
				reportColumn.UpdateHeaderText(SelectedChannel, m_GridQueryResults, injection, QueryDataItem, false);
			}
		}
		#endregion

		#region Event handler functions for custom columns

		/// <summary>
		/// Clears the column highlight that OnReportColumnDropDownOpened set while the menu was
		/// open.
		/// </summary>
		private void OnReportColumnDropDownClosed(object sender, EventArgs e)
		{
			ReportVariableManager.UnselectAllColumn();
		}

		private void OnReportColumnDropDownOpened(object sender, EventArgs e)
		{
			ReportVariableManager.SelectCurrentColumn();
		}

		/// <summary>
		/// Enables edit and delete according to the current column before the menu shows.
		/// </summary>
		private void OnReportColumnDropDownOpening(object sender, EventArgs e)
		{
			ReportVariableManager.UpdateCustomColumnControls(new List<ToolStripItem> { m_ReportColumnEditMenuItem, m_ReportColumnDeleteMenuItem }, false);
		}

		private void OnInsertReportColumn(object sender, EventArgs e)
		{
			ShowReportColumnWizard();
		}

		private void OnEditReportColumn(object sender, EventArgs e)
		{
			EditCustomColumn();
		}

		private void OnDeleteReportColumn(object sender, EventArgs e)
		{
			DeleteReportColumn();
		}

		/// <summary>
		/// Header menu actions act on the cell stored in the tag by
		/// OnColumnHeaderContextMenuOpening.
		/// </summary>
		private void OnInsertReportColumnMenuItemClick(object sender, EventArgs e)
		{
			if (m_ReportColumnsToolStripMenuItem.Tag != null)
			{
				GridRangeInfo tag = (GridRangeInfo)m_ReportColumnsToolStripMenuItem.Tag;
				ShowReportColumnWizard(tag.Top, tag.Left);
			}
		}

		private void OnEditReportColumnMenuItemClick(object sender, EventArgs e)
		{
			if (m_ReportColumnsToolStripMenuItem.Tag != null)
			{
				GridRangeInfo tag = (GridRangeInfo)m_ReportColumnsToolStripMenuItem.Tag;
				EditCustomColumn(tag.Top, tag.Left);
			}
		}

		private void OnDeleteReportColumnMenuItemClick(object sender, EventArgs e)
		{
			if (m_ReportColumnsToolStripMenuItem.Tag != null)
			{
				GridRangeInfo tag = (GridRangeInfo)m_ReportColumnsToolStripMenuItem.Tag;
				DeleteReportColumn(tag.Top, tag.Left);
			}
		}

		private void OnReportColumnMenuItemDropDownOpened(object sender, EventArgs e)
		{
			if (m_ReportColumnsToolStripMenuItem.Tag != null)
			{
				GridRangeInfo tag = (GridRangeInfo)m_ReportColumnsToolStripMenuItem.Tag;
				ReportVariableManager.SelectColumn(tag.Left);
			}
		}

		/// <summary>
		/// Records the clicked header cell in the tag and enables modify and delete for that
		/// column; when the point is not on a cell the tag keeps its earlier value.
		/// </summary>
		private void OnColumnHeaderContextMenuOpening(object sender, CancelEventArgs e)
		{
			var location = m_GridQueryResults.TableControl.GridPointToClient(MousePosition);
			int rowIndex, colIndex;
			if (m_GridQueryResults.TableControl.PointToRowCol(location, out rowIndex, out colIndex))
			{
				m_ReportColumnsToolStripMenuItem.Tag = GridRangeInfo.Cell(rowIndex, colIndex);
				ReportVariableManager.UpdateCustomColumnControls(new List<ToolStripItem> { m_ModifyReportColumnToolStripMenuItem, m_DeleteReportColumnToolStripMenuItem }, colIndex, false);
			}
		}

		/// <summary>
		/// Copies the grid selection only, without the injection URIs that OnCopy adds.
		/// </summary>
		private void OnCopyMenuItemClick(object sender, EventArgs e)
		{
			if (m_GridQueryResults != null)
			{
				m_GridQueryResults.TableModel.CutPaste.Copy();
			}
		}
		#endregion

		#region Overrides of GridGroupnigControl
		/// <summary>
		/// Statistics value for one record: the cached numeric report value for a report column,
		/// otherwise the field value as a double, skipping null, DBNull and NaN. An empty array is
		/// used when neither gives a value.
		/// </summary>
		private StatisticsSummary CreateSummaryMethod(SummaryDescriptor summaryDescriptor, Record record)
		{
			double[] collection = null;

			if (summaryDescriptor != null && record != null)
			{
				if (ViewLayout != null)
				{
					var reportColumn = ViewLayout.ReportColumns[summaryDescriptor.MappingName];
					if (reportColumn != null)
					{
						var resultItem = record.GetData() as InjectionQueryResultItem;
						if (resultItem != null)
						{
							var channel = ChromatogramPlotModel.GetResolvedChannel(resultItem, SelectedChannel);
							double reportValue;
							if (ReportColumnCache.TryGetNumericReportValue(resultItem.InjectionItem, channel,
								reportColumn, QueryDataItem, out reportValue))
							{
								collection = new double[] { reportValue };
							}
						}
					}
				}

				// Fallback. This code is useful when report item variable is created based on field value.
				// But should not be required when report item variable is created on report based entity value.
				if (collection == null)
				{
					object value = summaryDescriptor.GetValue(record);
					if (value != null && !(value is DBNull) && !(value is double && double.IsNaN((double)value)))
					{
						double numericValue;
						// The value is parsed from its string form using the current culture.
						if (double.TryParse(value.ToString(), out numericValue))
						{
							collection = new double[] { numericValue };
						}
					}
				}
			}
			return new StatisticsSummary(collection ?? new double[0]);
		}

		#endregion

		#region Track ChromatogramPlotModel view xml property
		/// <summary>
		/// Only a change of the time/signal range, as judged by PlotViewSettingsHelper, resets the
		/// query and requeues every record's tasks through AddInjectionTask.
		/// </summary>
		internal void ChromatogramPlotsViewRangeChanged(XmlDocument newLayoutXml)
		{
			IDictionary<string, object> previousPlotStyleValues = ChromatogramPlotModel.PlotStyles;
			IDictionary<string, object> newPlotStyleValues = (newLayoutXml != null) ? (IDictionary<string, object>)ChromatogramPlotCache.ExtractPlotStyles(newLayoutXml) :
				new Dictionary<string, object>();

			// Only act when a time range setting has been changed or is not defined.
			if (!PlotViewSettingsHelper.IsDifferentTimeSignalRange(previousPlotStyleValues, newPlotStyleValues))
			{
				return;
			}

			// Wait for previous query/task execution to complete.
			ResetQuery();

			// Add all chromatogram plot tasks using updated range settings.
			foreach (Record record in m_GridQueryResults.Table.Records)
			{
				var item = record.GetData() as InjectionQueryResultItem;
				if (item != null)
				{
					AddInjectionTask(item);
				}
			}
		} // ChromatogramPlotsViewRangeChanged
		#endregion

		/// <summary>
		/// Updates the progress dialog; the step matching Resources.CreatingSequence disables
		/// cancel. After the user cancels, the worker is asked to stop once. All exceptions are
		/// swallowed.
		/// </summary>
		private void OnSaveAsSequenceProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			try
			{
				if (IsDisposed || !m_SaveAsSequenceBackgroundWorker.IsBusy || m_SaveAsSequenceProgressDialog == null || m_SaveAsSequenceProgressDialog.Handle == IntPtr.Zero)
					return;

				var info = m_SaveAsSequenceProgressDialog;
				if (info != null)
				{
					if (!info.HasUserCancelled)
					{
						if (e.UserState != null)
						{
							info.Line1 = e.UserState.ToString();
							if (info.Line1 == Resources.CreatingSequence)	// this is the only thing we can't cancel at the moment!
							{
								info.CanCancel = false;
							}
						}
						info.UpdateProgress(e.ProgressPercentage, 100);
					}
					else if (!m_SaveAsSequenceBackgroundWorker.CancellationPending)
					{
						m_SaveAsSequenceBackgroundWorker.CancelAsync();
					}
				}
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Out-of-memory errors get a dedicated message, other errors go to the error handler, and
		/// the dialog is disposed. On success the conflicts view is shown when conflicts were
		/// reported, then the console navigates to the new sequence.
		/// </summary>
		private void OnSaveAsSequenceRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				if (IsOutOfMemoryException(e.Error)) 
				{
					MessageBox.Show(Resources.SaveInjectionResultOutOfMemoryError, m_SaveAsSequenceProgressDialog.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					ChromeleonExceptionHandler.ReportError(e.Error);
				}
			}

			DisposeSaveAsSequenceProgressDialog();

			if (!e.Cancelled && e.Error == null && e.Result != null)
			{
				var output = e.Result as Tuple<Uri, IList<InjectionQuerySequenceGenerator.ConflictResolutionInfo>>;
				if (output != null)
				{
					var conflictList = output.Item2;
					if (conflictList != null && conflictList.Count > 0)
					{
						using (var conflictWizard = new InjectionQueryConflictsResolutionView(conflictList))
						{
							conflictWizard.ShowDialog(this);
						}
					}

					var newSeqUri = output.Item1;
					if (newSeqUri != null)
					{
						ConsoleEnvironment.NavigateToItem(newSeqUri);
					}
				}
			}
		}

		/// <summary>
		/// Disposal errors are ignored; the field is cleared only when Dispose succeeds.
		/// </summary>
		private void DisposeSaveAsSequenceProgressDialog()
		{
			if (m_SaveAsSequenceProgressDialog != null)
			{
				try
				{
					m_SaveAsSequenceProgressDialog.Dispose();
					m_SaveAsSequenceProgressDialog = null;
				}
				catch { }
			}
		}

		/// <summary>
		/// Runs on the worker thread with only the parameters object; progress and cancellation are
		/// bridged by delegates, and a cancelled run sets Cancel so no result is produced.
		/// </summary>
		private void OnSaveAsSequenceWorkerThreadDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			var worker = sender as BackgroundWorker;
			var parameters = e.Argument as InjectionQuerySequenceGenerator.SequenceCreationParameters;

			IList<InjectionQuerySequenceGenerator.ConflictResolutionInfo> conflictList;
			// Keep in mind that it is not feasible to pass objects (IInjection etc) between threads.
			//	Thats why here we pass the main selected Uri, the destionation Uri selected by user and the comments/list of uris of the source injections etc.
			InjectionQuerySequenceGenerator.GenerateSequence(parameters,
				(progress, userState) => worker.ReportProgress(progress, userState),
				() => worker.CancellationPending, out conflictList);

			if (worker.CancellationPending)
			{
				e.Cancel = true;
				return;
			}

			e.Result = new Tuple<Uri, IList<InjectionQuerySequenceGenerator.ConflictResolutionInfo>>(parameters.SequenceUri, conflictList);
		}
		#endregion Methods

		#region Dispose

		/// <summary>
		/// Detaches handlers registered in OnLoad and by lazy getters, disposes the task master and
		/// engine, and clears QueryDataItem through its setter.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Handle events from the grid table model
				if (m_GridQueryResults.TableModel != null)
				{
					m_GridQueryResults.TableModel.SelectionChanging -= OnGridTableModelSelectionChanging;
				}

				m_GridQueryResults.TableControlCurrentCellStartEditing -= OnTableControlCurrentCellStartEditing;

				if (m_TaskMaster != null)
				{
					m_TaskMaster.PrimaryTasksCompleted -= OnInjectionTasksCompleted;
					m_TaskMaster.Dispose();
				}

				if (m_ExecutionEngine != null)
				{
					m_ExecutionEngine.ResultCollection.ListChanged -= OnResultCollectionListChanged;
					m_ExecutionEngine.Dispose();
				}

				UnsubscribeColumnEvents();

				QueryDataItem = null;

				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Properties

		// Indicates if data binding/visual layout was initialized.
		private bool m_Loaded;

		/// <summary>
		/// Key under which OnLoad registers the plot model and SetupGridColumns assigns the plot
		/// column.
		/// </summary>
		public static string ChromatogramCellType
		{
			get { return "Chromatogram"; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IConsoleEnvironment ConsoleEnvironment { get; set; }

		/// <summary>
		/// The private setter applies a new non-null layout to the grid at once; QueryDataItem's
		/// setter nulls it first so the next load always applies.
		/// </summary>
		[Browsable(false)]
		public InjectionQueryViewLayout ViewLayout
		{
			get { return m_ViewLayout; }
			private set
			{
				if (value != m_ViewLayout)
				{
					m_ViewLayout = value;

					// Apply new layout
					if (m_ViewLayout != null)
					{
						ApplyColumnManagementInfo();
					}
				}
			}
		}

		/// <summary>
		/// Lazily yields result items of records that pass the filter, in the table's filtered
		/// order.
		/// </summary>
		private IEnumerable<InjectionQueryResultItem> FilteredResults
		{
			get
			{
				var filteredRecords = m_GridQueryResults.Table.FilteredRecords.OfType<Record>();
				foreach (var record in filteredRecords)
				{
					var injectionListItem = record.GetData() as InjectionQueryResultItem;
					if (injectionListItem != null)
					{
						yield return injectionListItem;
					}
				}
			}
		} // Filtered InjectionQueryResultItems

		/// <summary>
		/// All results, regardless of the filter.
		/// </summary>
		private IEnumerable<IInjection> ResultInjections
		{
			get { return ResultCollection.Select(item => item.GetRealInjection()); }
		}

		/// <summary>
		/// Injection of the current cell's record; null without a current cell or on rows without a
		/// record.
		/// </summary>
		private IInjection CurrentInjection
		{
			get
			{
				IInjection injection = null;
				if (m_GridQueryResults.TableControl.CurrentCell.HasCurrentCell)
				{
					var record = m_GridQueryResults.Table.DisplayElements[m_GridQueryResults.TableControl.CurrentCell.RowIndex].ParentRecord;
					if (record != null)
					{
						var item = record.GetData() as InjectionQueryResultItem;
						injection = item.GetRealInjection();
					}
				}
				return injection;
			}
		} // CurrentInjection

		/// <summary>
		/// Shows or hides the filter bar and keeps the toolbar button in sync.
		/// </summary>
		private bool IsFiltering
		{
			get
			{
				return m_GridQueryResults.TopLevelGroupOptions.ShowFilterBar;
			}
			set
			{
				if (value != m_GridQueryResults.TopLevelGroupOptions.ShowFilterBar)
				{
					m_GridQueryResults.TopLevelGroupOptions.ShowFilterBar = value;
				}

				m_ButtonFiltering.Checked = value;
			}
		}

		/// <summary>
		/// Turning grouping off saves the layout first, then clears grouped columns; turning it on
		/// reapplies groups from ViewLayout and expands them. Column events are detached meanwhile
		/// so clearing groups is not saved as a change.
		/// </summary>
		private bool IsGrouping
		{
			set
			{
				if (value != m_GridQueryResults.ShowGroupDropArea)
				{
					// Save current group info, before clearing it.
					if (!value)
					{
						SaveColumnManagementInfo();
					}

					UnsubscribeColumnEvents();
					// Safe to show/hide the group drop area
					m_GridQueryResults.ShowGroupDropArea = value;
					m_GridQueryResults.BeginUpdate();

					if (m_GridQueryResults.ShowGroupDropArea && ViewLayout != null)
					{
						// Set initialized drop area and column group info.
						ViewLayout.ApplyGroups(m_GridQueryResults);
						m_GridQueryResults.Table.ExpandAllGroups();
					}
					else
					{
						// Manually clear all drop area groups and column group info.
						m_GridQueryResults.TableDescriptor.GroupedColumns.Clear();
					}

					m_GridQueryResults.EndUpdate(true);

					SubscribeColumnEvents();
				}
				m_ButtonGrouping.Checked = value;
			}
			get
			{
				return m_GridQueryResults.ShowGroupDropArea;
			}
		}

		/// <summary>
		/// A new item resets the query, drops the old layout, picks the preferred or default
		/// channel, loads the item's layout and shows the run-query hint; null unbinds the grid and
		/// empties the results.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IInjectionQueryDataItem QueryDataItem
		{
			get
			{
				return m_QueryDataItem;
			}
			set
			{
				if (value != m_QueryDataItem)
				{
					// Stop any running task match execution.
					ResetQuery();

					// Reset view layout to force saving of layout when reloaded.
					if (m_QueryDataItem != null)
					{
						ViewLayout = null;
					}

					m_QueryDataItem = value;
					if (m_QueryDataItem != null)
					{
						// The channel is chosen while ViewLayout is still null, so its setter does
						// not write into the layout about to load.
						SelectedChannel = m_QueryDataItem != null && !String.IsNullOrEmpty(m_QueryDataItem.PreferredChannel) ? m_QueryDataItem.PreferredChannel : Resources.SequenceDefaultChannelName;
						ViewLayout = InjectionQueryViewLayout.LoadLayout(m_QueryDataItem.ViewLayout);

						ShowGridText(String.Format(Resources.ExecuteQueryHintText, Resources.SearchCommandText));
					}
					else
					{
						m_GridQueryResults.TableControl.Selections.Clear();
						m_GridQueryResults.DataSource = null;

						// Reset query results.
						ExecutionEngine.ResetResultCollection();

						ShowGridText(string.Empty);
					}

					UpdateResultCount();
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IDataSource SearchedDataVault { get; set; }

		/// <summary>
		/// Created on first use with this control as owner; its result collection's ListChanged is
		/// handled here and detached in Dispose.
		/// </summary>
		private InjectionQueryExecutionEngine ExecutionEngine
		{
			get
			{
				if (m_ExecutionEngine == null)
				{
					m_ExecutionEngine = new InjectionQueryExecutionEngine(this);
					m_ExecutionEngine.ResultCollection.ListChanged += OnResultCollectionListChanged;
				}
				return m_ExecutionEngine;
			}
		}

		// Propagate query result list for easier coding.
		public InjectionQueryResultCollection ResultCollection
		{
			get { return ExecutionEngine.ResultCollection; }
		}

		/// <summary>
		/// Guarded by m_SelectedChannelLock; an empty value reads as the default channel name.
		/// Setting a value that differs ignoring case requeues plot and report tasks and updates
		/// the plot header and layout, all while holding the lock.
		/// </summary>
		[Browsable(false)]
		public string SelectedChannel
		{
			get
			{
				var lockTaken = false;
				string result;

				try
				{
					Monitor.Enter(m_SelectedChannelLock, ref lockTaken);

					result = !string.IsNullOrEmpty(m_SelectedChannel) ? m_SelectedChannel : Resources.SequenceDefaultChannelName;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(m_SelectedChannelLock);
					}
				}
				return result;
			}
			private set
			{
				var lockTaken = false;
				try
				{
					Monitor.Enter(m_SelectedChannelLock, ref lockTaken);
					if (!String.Equals(value, m_SelectedChannel, StringComparison.CurrentCultureIgnoreCase))
					{
						// Demote all currently queued chromatogram plot injection tasks.
						DemoteInjectionTasks();

						m_SelectedChannel = value;
						// Update channel column title text
						var chromatogramPlotColumnDescriptor = m_GridQueryResults.TableDescriptor.Columns.FindByMappingName(InjectionColumnMapper.ChromatogramColumnName);
						if (chromatogramPlotColumnDescriptor != null)
						{
							chromatogramPlotColumnDescriptor.HeaderText = m_SelectedChannel;
						}

						if (ViewLayout != null)
						{
							ViewLayout.SelectedChannel = m_SelectedChannel;
						}

						// Add new chromatogram plot injection tasks.
						AddInjectionTasks(m_SelectedChannel);
					}
				}
				finally
				{
					// Ensure that the lock is released.
					if (lockTaken)
					{
						Monitor.Exit(m_SelectedChannelLock);
					}
				}
			}
		}

		/// <summary>
		/// URLs of all selected rows' records, built eagerly into a list.
		/// </summary>
		[Browsable(false)]
		public IEnumerable<Uri> SelectedInjectionUris
		{
			get
			{
				List<Uri> selectedUris = new List<Uri>();
				foreach (GridRangeInfo range in m_GridQueryResults.TableControl.Selections.GetSelectedRows(true, false))
				{
					selectedUris.AddRange(GetInjectionUrls(range));
				}
				return selectedUris;
			}
		} // SelectedInjectionUris

		/// <summary>
		/// Created on first use on the grid's table model; OnLoad registers it as the chromatogram
		/// cell model.
		/// </summary>
		private ChromatogramCellModel ChromatogramPlotModel
		{
			get
			{
				if (m_ChromatogramPlotModel == null)
					m_ChromatogramPlotModel = new ChromatogramCellModel(m_GridQueryResults.TableModel, this);

				return m_ChromatogramPlotModel;
			}
		} 

		/// <summary>
		/// Cached delegate to AddInjectionTask that StartSearch passes to the engine.
		/// </summary>
		private Action<InjectionQueryResultItem> InjectionTasker
		{
			get
			{
				if (m_InjectionTasker == null)
				{
					m_InjectionTasker = AddInjectionTask;
				}
				return m_InjectionTasker;
			}
		} 

		/// <summary>
		/// Created on first use; its PrimaryTasksCompleted event drives UpdateSummaries, and it is
		/// disposed with the control.
		/// </summary>
		public InjectionTaskMaster TaskMaster
		{
			get
			{
				if (m_TaskMaster == null)
				{
					m_TaskMaster = new InjectionTaskMaster();
					m_TaskMaster.PrimaryTasksCompleted += OnInjectionTasksCompleted;
				}
				return m_TaskMaster;
			}
		}
		#endregion

		#region Inner fields
		/// <summary>
		/// Set only while a save-as run is active.
		/// </summary>
		private WindowsProgressDialog m_SaveAsSequenceProgressDialog;

		private InjectionQueryViewLayout m_ViewLayout;
		private IInjectionQueryDataItem m_QueryDataItem;

		private EventHandler m_SearchFinishedHandler;
		private EventHandler m_SearchStartedHandler;
		private ChromatogramCellModel m_ChromatogramPlotModel;

		private Action<InjectionQueryResultItem> m_InjectionTasker;

		/// <summary>
		/// Raw backing value; read through SelectedChannel, which maps empty to the default name.
		/// </summary>
		private string m_SelectedChannel;
		private InjectionQueryExecutionEngine m_ExecutionEngine;
		private InjectionTaskMaster m_TaskMaster;
		private InjectionTaskSubscriber m_TaskSubscriber;
		private CustomColumnManager m_ReportColumnManger;
		private Func<IInjection, InjectionTask, InjectionTaskResult> m_CreateReportColumnAction;
		private Func<IInjection, InjectionTask, InjectionTaskResult> m_ResultItemTaskAction;
		#endregion Inner fields

		#region Designer fields
		private IContainer components;
		private GridGroupingControl m_GridQueryResults;
		private ToolStripEx m_ToolStripQueryResults;
		private ToolStripButton m_ButtonFiltering;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripSeparator toolStripSeparator1;
		private ContextMenuStrip m_ContextMenuHeaders;
		private ToolStripMenuItem m_MenuItemColumnManager;
		private ToolStripButton m_ButtonOpenStudio;
		private ToolStripSplitButton m_ButtonFind;
		private ToolStripMenuItem m_MenuItemFind;
		private ToolStripButton m_ButtonGrouping;
		private SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
		private ContextMenuStrip m_ContextMenuChannels;
		private ToolStripLabel m_LabelItemsFound;
		private GradientLinkLabel m_LabelGridText;
		private ContextMenuStrip m_ContextMenuRows;
		private ToolStripMenuItem m_MenuItemCopy;
		private ToolStripMenuItem m_MenuItemGotoSequence;
		private ToolStripMenuItem m_MenuItemOpenSequence;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem m_MenuItemOpenQuery;
		private ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.Timer m_TimerFilterUpdate;
		private ToolStripSplitButton m_ButtonPrint;
		private ToolStripMenuItem m_MenuItemPrintReport;
		private ToolStripMenuItem m_MenuItemPrintInjectionList;
		private ToolStripGridTextFinder m_GridTextFinder;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripDropDownButton m_ReportColumnDropDownButton;
		private ToolStripMenuItem m_ReportColumnInsertMenuItem;
		private ToolStripMenuItem m_ReportColumnEditMenuItem;
		private ToolStripMenuItem m_ReportColumnDeleteMenuItem;
		private ToolStripMenuItem m_ReportColumnsToolStripMenuItem;
		private ToolStripMenuItem m_InsertReportColumnToolStripMenuItem;
		private ToolStripMenuItem m_ModifyReportColumnToolStripMenuItem;
		private ToolStripMenuItem m_DeleteReportColumnToolStripMenuItem;
		private ContextMenuStrip m_StatisticsContextMenuStrip;
		private ToolStripMenuItem m_CopyStatToolStripMenuItem;
		private ToolStripButton m_ButtonSaveAs;
		private BackgroundWorker m_SaveAsSequenceBackgroundWorker;
		#endregion Designer fields

		#region Component Designer generated code

		/// <summary>
		/// Creates controls, menus, the filter timer with its 1000 ms interval and the background
		/// worker with progress and cancellation support, and wires most event handlers.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(InjectionQueryResultsControl));
			m_GridQueryResults = new GridGroupingControl();
			m_ContextMenuRows = new ContextMenuStrip(components);
			m_MenuItemOpenQuery = new ToolStripMenuItem();
			m_MenuItemOpenSequence = new ToolStripMenuItem();
			m_MenuItemGotoSequence = new ToolStripMenuItem();
			toolStripMenuItem1 = new ToolStripSeparator();
			m_MenuItemCopy = new ToolStripMenuItem();
			m_ContextMenuHeaders = new ContextMenuStrip(components);
			m_MenuItemColumnManager = new ToolStripMenuItem();
			m_ReportColumnsToolStripMenuItem = new ToolStripMenuItem();
			m_InsertReportColumnToolStripMenuItem = new ToolStripMenuItem();
			m_ModifyReportColumnToolStripMenuItem = new ToolStripMenuItem();
			m_DeleteReportColumnToolStripMenuItem = new ToolStripMenuItem();
			m_ToolStripQueryResults = new ToolStripEx();
			m_ButtonPrint = new ToolStripSplitButton();
			m_MenuItemPrintReport = new ToolStripMenuItem();
			m_MenuItemPrintInjectionList = new ToolStripMenuItem();
			m_ButtonOpenStudio = new ToolStripButton();
			m_ButtonSaveAs = new ToolStripButton();
			toolStripSeparator2 = new ToolStripSeparator();
			m_ButtonFiltering = new ToolStripButton();
			m_ButtonGrouping = new ToolStripButton();
			toolStripSeparator4 = new ToolStripSeparator();
			m_ReportColumnDropDownButton = new ToolStripDropDownButton();
			m_ReportColumnInsertMenuItem = new ToolStripMenuItem();
			m_ReportColumnEditMenuItem = new ToolStripMenuItem();
			m_ReportColumnDeleteMenuItem = new ToolStripMenuItem();
			toolStripSeparator1 = new ToolStripSeparator();
			m_GridTextFinder = new ToolStripGridTextFinder();
			m_ButtonFind = new ToolStripSplitButton();
			m_MenuItemFind = new ToolStripMenuItem();
			m_LabelItemsFound = new ToolStripLabel();
			toolStripSeparator3 = new ToolStripSeparator();
			m_SimpleHelpManagerProvider = new SimpleHelpManagerProvider(components);
			m_ContextMenuChannels = new ContextMenuStrip(components);
			m_LabelGridText = new GradientLinkLabel();
			m_StatisticsContextMenuStrip = new ContextMenuStrip(components);
			m_CopyStatToolStripMenuItem = new ToolStripMenuItem();
			m_TimerFilterUpdate = new System.Windows.Forms.Timer(components);
			m_SaveAsSequenceBackgroundWorker = new BackgroundWorker();
			((ISupportInitialize)m_GridQueryResults).BeginInit();
			m_ContextMenuRows.SuspendLayout();
			m_ContextMenuHeaders.SuspendLayout();
			m_ToolStripQueryResults.SuspendLayout();
			m_StatisticsContextMenuStrip.SuspendLayout();
			SuspendLayout();
			// 
			// m_GridQueryResults
			// 
			m_GridQueryResults.AllowSetCurrentRecordOnFocus = true;
			m_GridQueryResults.Appearance.AnySummaryCell.Borders.Left = new GridBorder(GridBorderStyle.Solid, Color.Black);
			m_GridQueryResults.Appearance.AnySummaryCell.Borders.Right = new GridBorder(GridBorderStyle.Solid, Color.Black);
			m_GridQueryResults.Appearance.AnySummaryCell.Borders.Top = new GridBorder();
			m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(m_GridQueryResults, HelpTopicId.None);
			m_GridQueryResults.AutoPopulateRelations = false;
			m_GridQueryResults.BackColor = SystemColors.Window;
			m_GridQueryResults.BorderStyle = BorderStyle.None;
			m_GridQueryResults.ChildGroupOptions.ShowAddNewRecordBeforeDetails = false;
			m_GridQueryResults.ContextMenuStrip = m_ContextMenuRows;
			resources.ApplyResources(m_GridQueryResults, "m_GridQueryResults");
			m_GridQueryResults.GridOfficeScrollBars = OfficeScrollBars.Default;
			m_GridQueryResults.GridVisualStyles = GridVisualStyles.Office2007Silver;
			m_GridQueryResults.Name = "m_GridQueryResults";
			m_GridQueryResults.Office2007ScrollBars = true;
			m_GridQueryResults.Office2007ScrollBarsColorScheme = Office2007ColorScheme.Managed;
			m_GridQueryResults.ShowGroupDropArea = true;
			m_GridQueryResults.ShowNestedPropertiesFields = false;
			m_GridQueryResults.ShowRelationFields = ShowRelationFields.Hide;
			m_GridQueryResults.TableDescriptor.AllowEdit = false;
			m_GridQueryResults.TableDescriptor.AllowNew = false;
			m_GridQueryResults.TableDescriptor.AllowRemove = false;
			m_GridQueryResults.TableOptions.AllowDragColumns = true;
			m_GridQueryResults.TableOptions.AllowMultiColumnSort = false;
			m_GridQueryResults.TableOptions.AllowSelection = GridSelectionFlags.Any;
			m_GridQueryResults.TableOptions.RecordRowHeight = 20;
			m_GridQueryResults.TableOptions.ShowRecordPlusMinus = false;
			m_GridQueryResults.TableOptions.SummaryRowHeight = 20;
			m_GridQueryResults.TopLevelGroupOptions.CaptionText = "";
			m_GridQueryResults.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
			m_GridQueryResults.TopLevelGroupOptions.ShowCaption = false;
			m_GridQueryResults.VersionInfo = "5.202.0.25";
			m_GridQueryResults.TableControlCurrentCellKeyDown += OnGridTableControlCurrentCellKeyDown;
			m_GridQueryResults.TableControlPrepareViewStyleInfo += OnGridTableControlPrepareViewStyleInfo;
			m_GridQueryResults.TableControlDrawCellDisplayText += OnGridTableControlDrawCellDisplayText;
			m_GridQueryResults.TableControlCellClick += OnGridTableControlCellClick;
			m_GridQueryResults.TableControlCellDoubleClick += OnGridTableControlCellDoubleClick;
			m_GridQueryResults.QueryValue += OnGridQueryValue;
			// 
			// m_ContextMenuRows
			// 
			m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(m_ContextMenuRows, HelpTopicId.None);
			m_ContextMenuRows.Items.AddRange(new ToolStripItem[] {
				m_MenuItemOpenQuery,
				m_MenuItemOpenSequence,
				m_MenuItemGotoSequence,
				toolStripMenuItem1,
				m_MenuItemCopy});
			m_ContextMenuRows.Name = "m_ContextMenuGrid";
			resources.ApplyResources(m_ContextMenuRows, "m_ContextMenuRows");
			m_ContextMenuRows.Opening += OnContextMenuRowsOpening;
			// 
			// m_MenuItemOpenQuery
			// 
			resources.ApplyResources(m_MenuItemOpenQuery, "m_MenuItemOpenQuery");
			m_MenuItemOpenQuery.Name = "m_MenuItemOpenQuery";
			m_MenuItemOpenQuery.Click += OnOpenStudio;
			// 
			// m_MenuItemOpenSequence
			// 
			m_MenuItemOpenSequence.Name = "m_MenuItemOpenSequence";
			resources.ApplyResources(m_MenuItemOpenSequence, "m_MenuItemOpenSequence");
			m_MenuItemOpenSequence.Click += OnOpenSequence;
			// 
			// m_MenuItemGotoSequence
			// 
			m_MenuItemGotoSequence.Name = "m_MenuItemGotoSequence";
			resources.ApplyResources(m_MenuItemGotoSequence, "m_MenuItemGotoSequence");
			m_MenuItemGotoSequence.Click += OnGotoSequence;
			// 
			// toolStripMenuItem1
			// 
			toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// m_MenuItemCopy
			// 
			m_MenuItemCopy.Name = "m_MenuItemCopy";
			resources.ApplyResources(m_MenuItemCopy, "m_MenuItemCopy");
			m_MenuItemCopy.Click += OnCopy;
			// 
			// m_ContextMenuHeaders
			// 
			m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(m_ContextMenuHeaders, HelpTopicId.None);
			m_ContextMenuHeaders.Items.AddRange(new ToolStripItem[] {
				m_MenuItemColumnManager,
				m_ReportColumnsToolStripMenuItem});
			m_ContextMenuHeaders.Name = "m_ContextMenuGrid";
			resources.ApplyResources(m_ContextMenuHeaders, "m_ContextMenuHeaders");
			m_ContextMenuHeaders.Opening += OnColumnHeaderContextMenuOpening;
			// 
			// m_MenuItemColumnManager
			// 
			m_MenuItemColumnManager.Name = "m_MenuItemColumnManager";
			resources.ApplyResources(m_MenuItemColumnManager, "m_MenuItemColumnManager");
			m_MenuItemColumnManager.Click += OnColumnManager;
			// 
			// m_ReportColumnsToolStripMenuItem
			// 
			m_ReportColumnsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				m_InsertReportColumnToolStripMenuItem,
				m_ModifyReportColumnToolStripMenuItem,
				m_DeleteReportColumnToolStripMenuItem});
			m_ReportColumnsToolStripMenuItem.Name = "m_ReportColumnsToolStripMenuItem";
			resources.ApplyResources(m_ReportColumnsToolStripMenuItem, "m_ReportColumnsToolStripMenuItem");
			m_ReportColumnsToolStripMenuItem.DropDownClosed += OnReportColumnDropDownClosed;
			m_ReportColumnsToolStripMenuItem.DropDownOpened += OnReportColumnMenuItemDropDownOpened;
			// 
			// m_InsertReportColumnToolStripMenuItem
			// 
			m_InsertReportColumnToolStripMenuItem.Image = Resources.InsertColumn_16x16;
			m_InsertReportColumnToolStripMenuItem.Name = "m_InsertReportColumnToolStripMenuItem";
			resources.ApplyResources(m_InsertReportColumnToolStripMenuItem, "m_InsertReportColumnToolStripMenuItem");
			m_InsertReportColumnToolStripMenuItem.Click += OnInsertReportColumnMenuItemClick;
			// 
			// m_ModifyReportColumnToolStripMenuItem
			// 
			m_ModifyReportColumnToolStripMenuItem.Image = Resources.EditTable_16x16;
			m_ModifyReportColumnToolStripMenuItem.Name = "m_ModifyReportColumnToolStripMenuItem";
			resources.ApplyResources(m_ModifyReportColumnToolStripMenuItem, "m_ModifyReportColumnToolStripMenuItem");
			m_ModifyReportColumnToolStripMenuItem.Click += OnEditReportColumnMenuItemClick;
			// 
			// m_DeleteReportColumnToolStripMenuItem
			// 
			m_DeleteReportColumnToolStripMenuItem.Image = Resources.DeleteColumn_16x16;
			m_DeleteReportColumnToolStripMenuItem.Name = "m_DeleteReportColumnToolStripMenuItem";
			resources.ApplyResources(m_DeleteReportColumnToolStripMenuItem, "m_DeleteReportColumnToolStripMenuItem");
			m_DeleteReportColumnToolStripMenuItem.Click += OnDeleteReportColumnMenuItemClick;
			// 
			// m_ToolStripQueryResults
			// 
			m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(m_ToolStripQueryResults, HelpTopicId.None);
			m_ToolStripQueryResults.BorderStyle = ToolStripBorderStyle.Etched;
			m_ToolStripQueryResults.ForeColor = Color.MidnightBlue;
			m_ToolStripQueryResults.Image = null;
			m_ToolStripQueryResults.Items.AddRange(new ToolStripItem[] {
				m_ButtonPrint,
				m_ButtonOpenStudio,
				m_ButtonSaveAs,
				toolStripSeparator2,
				m_ButtonFiltering,
				m_ButtonGrouping,
				toolStripSeparator4,
				m_ReportColumnDropDownButton,
				toolStripSeparator1,
				m_GridTextFinder,
				m_ButtonFind,
				m_LabelItemsFound,
				toolStripSeparator3});
			resources.ApplyResources(m_ToolStripQueryResults, "m_ToolStripQueryResults");
			m_ToolStripQueryResults.Name = "m_ToolStripQueryResults";
			m_ToolStripQueryResults.OfficeColorScheme = ToolStripEx.ColorScheme.Silver;
			m_ToolStripQueryResults.ShowCaption = false;
			m_ToolStripQueryResults.ShowItemToolTips = true;
			// 
			// m_ButtonPrint
			// 
			m_ButtonPrint.DropDownItems.AddRange(new ToolStripItem[] {
				m_MenuItemPrintReport,
				m_MenuItemPrintInjectionList});
			m_ButtonPrint.Image = Resources.Print_16x16;
			resources.ApplyResources(m_ButtonPrint, "m_ButtonPrint");
			m_ButtonPrint.Name = "m_ButtonPrint";
			m_ButtonPrint.ButtonClick += OnPrintReport;
			// 
			// m_MenuItemPrintReport
			// 
			m_MenuItemPrintReport.Name = "m_MenuItemPrintReport";
			resources.ApplyResources(m_MenuItemPrintReport, "m_MenuItemPrintReport");
			m_MenuItemPrintReport.Click += OnPrintReport;
			// 
			// m_MenuItemPrintInjectionList
			// 
			m_MenuItemPrintInjectionList.Name = "m_MenuItemPrintInjectionList";
			resources.ApplyResources(m_MenuItemPrintInjectionList, "m_MenuItemPrintInjectionList");
			m_MenuItemPrintInjectionList.Click += OnPrintInjectionList;
			// 
			// m_ButtonOpenStudio
			// 
			m_ButtonOpenStudio.Image = Resources.ChromatographyStudio_16x16;
			resources.ApplyResources(m_ButtonOpenStudio, "m_ButtonOpenStudio");
			m_ButtonOpenStudio.Name = "m_ButtonOpenStudio";
			m_ButtonOpenStudio.Click += OnOpenStudio;
			// 
			// m_ButtonSaveAs
			// 
			m_ButtonSaveAs.Image = Resources.Save_16x16;
			resources.ApplyResources(m_ButtonSaveAs, "m_ButtonSaveAs");
			m_ButtonSaveAs.Name = "m_ButtonSaveAs";
			m_ButtonSaveAs.Click += OnSaveAs;
			// 
			// toolStripSeparator2
			// 
			toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
			// 
			// m_ButtonFiltering
			// 
			m_ButtonFiltering.Image = Resources.Filter_16x16;
			resources.ApplyResources(m_ButtonFiltering, "m_ButtonFiltering");
			m_ButtonFiltering.Name = "m_ButtonFiltering";
			m_ButtonFiltering.Click += OnFiltering;
			// 
			// m_ButtonGrouping
			// 
			m_ButtonGrouping.Image = Resources.Group_16x16;
			resources.ApplyResources(m_ButtonGrouping, "m_ButtonGrouping");
			m_ButtonGrouping.Name = "m_ButtonGrouping";
			m_ButtonGrouping.Click += OnGrouping;
			// 
			// toolStripSeparator4
			// 
			toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(toolStripSeparator4, "toolStripSeparator4");
			// 
			// m_ReportColumnDropDownButton
			// 
			m_ReportColumnDropDownButton.DropDownItems.AddRange(new ToolStripItem[] {
				m_ReportColumnInsertMenuItem,
				m_ReportColumnEditMenuItem,
				m_ReportColumnDeleteMenuItem});
			m_ReportColumnDropDownButton.Image = Resources.ReportFormula_16x16;
			resources.ApplyResources(m_ReportColumnDropDownButton, "m_ReportColumnDropDownButton");
			m_ReportColumnDropDownButton.Name = "m_ReportColumnDropDownButton";
			m_ReportColumnDropDownButton.DropDownClosed += OnReportColumnDropDownClosed;
			m_ReportColumnDropDownButton.DropDownOpening += OnReportColumnDropDownOpening;
			m_ReportColumnDropDownButton.DropDownOpened += OnReportColumnDropDownOpened;
			// 
			// m_ReportColumnInsertMenuItem
			// 
			m_ReportColumnInsertMenuItem.Image = Resources.InsertColumn_16x16;
			m_ReportColumnInsertMenuItem.Name = "m_ReportColumnInsertMenuItem";
			resources.ApplyResources(m_ReportColumnInsertMenuItem, "m_ReportColumnInsertMenuItem");
			m_ReportColumnInsertMenuItem.Click += OnInsertReportColumn;
			// 
			// m_ReportColumnEditMenuItem
			// 
			m_ReportColumnEditMenuItem.Image = Resources.EditTable_16x16;
			m_ReportColumnEditMenuItem.Name = "m_ReportColumnEditMenuItem";
			resources.ApplyResources(m_ReportColumnEditMenuItem, "m_ReportColumnEditMenuItem");
			m_ReportColumnEditMenuItem.Click += OnEditReportColumn;
			// 
			// m_ReportColumnDeleteMenuItem
			// 
			m_ReportColumnDeleteMenuItem.Image = Resources.DeleteColumn_16x16;
			m_ReportColumnDeleteMenuItem.Name = "m_ReportColumnDeleteMenuItem";
			resources.ApplyResources(m_ReportColumnDeleteMenuItem, "m_ReportColumnDeleteMenuItem");
			m_ReportColumnDeleteMenuItem.Click += OnDeleteReportColumn;
			// 
			// toolStripSeparator1
			// 
			toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
			// 
			// m_GridTextFinder
			// 
			m_GridTextFinder.Name = "m_GridTextFinder";
			resources.ApplyResources(m_GridTextFinder, "m_GridTextFinder");
			// 
			// m_ButtonFind
			// 
			m_ButtonFind.DropDownItems.AddRange(new ToolStripItem[] {
				m_MenuItemFind});
			m_ButtonFind.Image = Resources.FindNext_16x16;
			resources.ApplyResources(m_ButtonFind, "m_ButtonFind");
			m_ButtonFind.Name = "m_ButtonFind";
			m_ButtonFind.ButtonClick += OnFind;
			// 
			// m_MenuItemFind
			// 
			m_MenuItemFind.Image = Resources.FindPrevious_16x16;
			m_MenuItemFind.Name = "m_MenuItemFind";
			resources.ApplyResources(m_MenuItemFind, "m_MenuItemFind");
			m_MenuItemFind.Click += OnMenuItemFind;
			// 
			// m_LabelItemsFound
			// 
			m_LabelItemsFound.Alignment = ToolStripItemAlignment.Right;
			m_LabelItemsFound.Name = "m_LabelItemsFound";
			resources.ApplyResources(m_LabelItemsFound, "m_LabelItemsFound");
			// 
			// toolStripSeparator3
			// 
			toolStripSeparator3.Alignment = ToolStripItemAlignment.Right;
			toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
			// 
			// m_ContextMenuChannels
			// 
			m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(m_ContextMenuChannels, HelpTopicId.None);
			m_ContextMenuChannels.Name = "m_ContextMenuChannels";
			resources.ApplyResources(m_ContextMenuChannels, "m_ContextMenuChannels");
			m_ContextMenuChannels.Opening += OnContextMenuChannelsOpening;
			m_ContextMenuChannels.ItemClicked += OnChannelMenuItemClicked;
			// 
			// m_LabelGridText
			// 
			m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(m_LabelGridText, HelpTopicId.None);
			m_LabelGridText.BackColor = Color.White;
			m_LabelGridText.BackgroundColor = new Syncfusion.Drawing.BrushInfo();
			resources.ApplyResources(m_LabelGridText, "m_LabelGridText");
			m_LabelGridText.Name = "m_LabelGridText";
			m_LabelGridText.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// m_StatisticsContextMenuStrip
			// 
			m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(m_StatisticsContextMenuStrip, HelpTopicId.None);
			m_StatisticsContextMenuStrip.Items.AddRange(new ToolStripItem[] {
				m_CopyStatToolStripMenuItem});
			m_StatisticsContextMenuStrip.Name = "m_StatisticsContextMenuStrip";
			resources.ApplyResources(m_StatisticsContextMenuStrip, "m_StatisticsContextMenuStrip");
			// 
			// m_CopyStatToolStripMenuItem
			// 
			m_CopyStatToolStripMenuItem.Name = "m_CopyStatToolStripMenuItem";
			resources.ApplyResources(m_CopyStatToolStripMenuItem, "m_CopyStatToolStripMenuItem");
			m_CopyStatToolStripMenuItem.Click += OnCopyMenuItemClick;
			// 
			// m_TimerFilterUpdate
			// 
			m_TimerFilterUpdate.Interval = 1000;
			m_TimerFilterUpdate.Tick += OnFilterUpdateTick;
			// 
			// m_SaveAsSequenceBackgroundWorker
			// 
			m_SaveAsSequenceBackgroundWorker.WorkerReportsProgress = true;
			m_SaveAsSequenceBackgroundWorker.WorkerSupportsCancellation = true;
			m_SaveAsSequenceBackgroundWorker.DoWork += OnSaveAsSequenceWorkerThreadDoWork;
			m_SaveAsSequenceBackgroundWorker.ProgressChanged += OnSaveAsSequenceProgressChanged;
			m_SaveAsSequenceBackgroundWorker.RunWorkerCompleted += OnSaveAsSequenceRunWorkerCompleted;
			// 
			// InjectionQueryResultsControl
			// 
			m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, HelpTopicId.InjectionQueryResults);
			AutoScaleMode = AutoScaleMode.Inherit;
			Controls.Add(m_GridQueryResults);
			Controls.Add(m_LabelGridText);
			Controls.Add(m_ToolStripQueryResults);
			DoubleBuffered = true;
			Name = "InjectionQueryResultsControl";
			resources.ApplyResources(this, "$this");
			((ISupportInitialize)m_GridQueryResults).EndInit();
			m_ContextMenuRows.ResumeLayout(false);
			m_ContextMenuHeaders.ResumeLayout(false);
			m_ToolStripQueryResults.ResumeLayout(false);
			m_ToolStripQueryResults.PerformLayout();
			m_StatisticsContextMenuStrip.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion
	}
}
