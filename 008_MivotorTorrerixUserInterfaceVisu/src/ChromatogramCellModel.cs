using Mivotor.Torrerix.ConsoleFramework;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.Functionality.DataItemUtilities;
using Mivotor.Torrerix.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView.Properties;
using Mivotor.Common.Utilities;
using Syncfusion.Windows.Forms.Grid;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView
{
	/// <summary>
	/// A custom cell model that can be associated with a plot cell identifier to show plots in the grid cells.
	/// </summary>
	[Serializable]
	internal class ChromatogramCellModel : GridStaticCellModel
	{
		#region Private members

		/// <summary>
		/// Plots are drawn on worker tasks and read by the paint code, which is why the cache is
		/// concurrent and the plot styles are guarded by a lock.
		/// </summary>
		private readonly ICellModelDataProvider m_DataProvider;
		private ChromatogramCellRenderer m_CellRenderer;
		private InjectionTaskSubscriber m_TaskSubscriber;
		private Func<IInjection, InjectionTask, InjectionTaskResult> m_InjectionTaskAction;
		private readonly ConcurrentDictionary<CacheKey, CacheItem> m_ChromatogramCache = new ConcurrentDictionary<CacheKey, CacheItem>();
		private readonly object m_PlotStyleLock = new object();
		private IDictionary<string, object> m_PlotStyles;

		/// <summary>
		/// Keys are compared by URI match and by channel name ignoring case. GetHashCode has to
		/// stay consistent with that: if IsUriMatch ever treats two URIs as equal when their hashes
		/// differ, lookups will miss.
		/// </summary>
		private class CacheKey
		{
			public Uri InjectionUri { get; private set; }
			public string Channel { get; private set; }

			public CacheKey(Uri injectionUri, string channel)
			{
				InjectionUri = injectionUri;
				Channel = channel;
			}

			public override bool Equals(object obj)
			{
				var that = obj as CacheKey;
				return that != null && UriHelper.IsUriMatch(InjectionUri, that.InjectionUri) &&
					string.Equals(Channel, that.Channel, StringComparison.CurrentCultureIgnoreCase);
			}

			public override int GetHashCode()
			{
				return InjectionUri.GetHashCode() ^ StringComparer.CurrentCultureIgnoreCase.GetHashCode(Channel);
			}
		}

		/// <summary>
		/// Holds the image bytes together with any error text, so a failed plot is cached too and
		/// is not drawn again.
		/// </summary>
		private class CacheItem
		{
			private readonly byte[] m_ImageData;
			private readonly string m_ErrorMessage;

			public string ErrorMessage
			{
				get { return m_ErrorMessage; }
			}

			public byte[] ImageData
			{
				get { return m_ImageData; }
			}

			public CacheItem(byte[] imageData) : this(imageData, null)
			{
			}

			public CacheItem(byte[] imageData, string errorMessage)
			{
				m_ImageData = imageData;
				m_ErrorMessage = errorMessage;
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Initializes a new instance of the <see cref="ChromatogramCellModel"/> class.
		/// </summary>
		/// <param name="grid">The grid.</param>
		/// <param name="dataProvider">The data provider.</param>
		public ChromatogramCellModel(GridModel grid, ICellModelDataProvider dataProvider) : base(grid)
		{
			if (dataProvider == null)
			{
				throw new ArgumentNullException("dataProvider");
			}

			// Plot cells never float into or merge with neighbouring cells.
			AllowFloating = false;
			AllowMerging = false;
			m_DataProvider = dataProvider;
		}

		/// <summary>
		/// Creates the cell renderer that gets associated to the grid control.
		/// </summary>
		/// <param name="control">The grid control that will render the cells.</param>
		/// <returns>The cell renderer instance.</returns>
		public override GridCellRendererBase CreateRenderer(GridControlBase control)
		{
			// The last renderer created is the one that gets completion refreshes and the
			// print-mode setting.
			m_CellRenderer = new ChromatogramCellRenderer(control, this);
			return m_CellRenderer;
		}

		/// <summary>
		/// Determines whether the result item has a cached preview for the currently selected channel. May return <c>false</c> if the specified chromatogram is still being plotted.
		/// </summary>
		/// <param name="resultItem">The result.</param>
		/// <returns><c>true</c> if cached, <c>false</c> otherwise.</returns>
		public bool IsChromatogramCached(InjectionQueryResultItem resultItem)
		{
			return IsChromatogramCached(resultItem, SelectedChannel);
		}

		/// <summary>
		/// Determines whether the result item has a cached preview for the specified channel. May return <c>false</c> if the specified chromatogram is still being plotted.
		/// </summary>
		/// <param name="resultItem">The result item.</param>
		/// <param name="channel">The channel name.</param>
		/// <returns><c>true</c> if cached, <c>false</c> otherwise.</returns>
		public bool IsChromatogramCached(InjectionQueryResultItem resultItem, string channel)
		{
			// An item without raw data counts as cached, so callers do not queue a plot task for
			// it.
			if (!resultItem.HasRawData)
			{
				return true;
			}

			string resolvedChannel = GetResolvedChannel(resultItem, channel);

			// A channel that does not resolve is reported as not cached, yet
			// AddChromatogramPlotTask ignores empty channels, so such an item never gets a plot.
			return !string.IsNullOrEmpty(resolvedChannel) && m_ChromatogramCache.ContainsKey(new CacheKey(resultItem.Url, resolvedChannel));
		}

		/// <summary>
		/// Tries the get image for the specified result and the currently selected channel. May return <c>false</c> if the specified chromatogram is still being plotted.
		/// </summary>
		/// <param name="resultItem">The result item.</param>
		/// <param name="imageData">The image.</param>
		/// <param name="errorMessage">A textual message describing any problems with the raw data.</param>
		/// <returns><c>true</c> if cached, <c>false</c> otherwise.</returns>
		public bool TryGetPlotImageData(InjectionQueryResultItem resultItem, out byte[] imageData, out string errorMessage)
		{
			errorMessage = null;
			string resolvedChannel = GetResolvedChannel(resultItem, SelectedChannel);

			if (!string.IsNullOrEmpty(resolvedChannel))
			{
				CacheKey key = new CacheKey(resultItem.Url, resolvedChannel);
				CacheItem cachedPlot;

				if (m_ChromatogramCache.TryGetValue(key, out cachedPlot))
				{
					imageData = cachedPlot.ImageData;
					errorMessage = cachedPlot.ErrorMessage;
					return true;
				}
			}

			imageData = null;
			return false;
		}

		/// <summary>
		/// Resets the task.
		/// </summary>
		public void ResetTasks()
		{
			if (ResultCollection != null)
			{
				// first remove and cancel any pending plot tasks for all injections
				var injectionUris = ResultCollection.Select(item => item.Url).ToList();
				// An empty channel combined with the subscriber filter removes tasks for every
				// channel of these injections.
				TaskMaster.RemoveInjectionTasks(injectionUris, string.Empty, new[] { TaskSubscriber });
			}
		}

		/// <summary>
		/// Resets the cache.
		/// </summary>
		public void ResetCache()
		{
			ClearChromatogramCache();
			InvalidatePlotStyles();
		}

		/// <summary>
		/// Adds a task to render a chromatogram.
		/// </summary>
		/// <param name="injectionUri">The injection URI.</param>
		/// <param name="channel">The channel name.</param>
		public void AddChromatogramPlotTask(Uri injectionUri, string channel)
		{
			// Nothing is queued for an empty channel name.
			if (string.IsNullOrEmpty(channel))
			{
				return;
			}

			TaskMaster.AddInjectionTask(injectionUri, channel, null, InjectionTaskAction, TaskSubscriber);
		}

		/// <summary>
		/// Removes tasks for rendering a chromatogram.
		/// </summary>
		/// <param name="injectionUris">The injection URIs.</param>
		/// <param name="channel">The channel name.</param>
		public void RemoveChromatogramPlotTasks(IEnumerable<Uri> injectionUris, string channel)
		{
			TaskMaster.RemoveInjectionTasks(injectionUris, channel, InjectionTaskAction, new List<InjectionTaskSubscriber> { TaskSubscriber });
		}

		/// <summary>
		/// Gets the resolved channel name for the specified injection and channel name.
		/// </summary>
		/// <param name="resultItem">The result item.</param>
		/// <param name="channel">The channel name.</param>
		/// <returns>The resolved channel name.</returns>
		public string GetResolvedChannel(InjectionQueryResultItem resultItem, string channel)
		{
			// The default-channel name resolves per injection: first the preferred channel, then
			// the first evaluated channel, then the first non-evaluated one. The result is an
			// empty string when there is none.
			if (string.Equals(channel, Resources.SequenceDefaultChannelName, StringComparison.CurrentCultureIgnoreCase))
			{
				string resolvedChannel = resultItem.PreferredChannel;

				if (string.IsNullOrEmpty(resolvedChannel) && resultItem.EvaluatedChannelNames != null)
				{
					resolvedChannel = resultItem.EvaluatedChannelNames.FirstOrDefault();
				}

				if (string.IsNullOrEmpty(resolvedChannel) && resultItem.NotEvaluatedChannelNames != null)
				{
					resolvedChannel = resultItem.NotEvaluatedChannelNames.FirstOrDefault();
				}

				return resolvedChannel ?? string.Empty;
			}

			return channel;
		}

		/// <summary>
		/// Gets the resolved channel name for the specified injection and channel name.
		/// </summary>
		/// <param name="injection">The injection.</param>
		/// <param name="channel">The channel name.</param>
		/// <returns>The resolved channel name.</returns>
		public string GetResolvedChannel(IInjection injection, string channel)
		{
			// Uses the same order of precedence as the result-item overload, so the cache keys
			// written by the task match the keys read by the grid.
			if (string.Equals(channel, Resources.SequenceDefaultChannelName, StringComparison.CurrentCultureIgnoreCase))
			{
				string resolvedChannel = injection.GetResolvedPreferredChannel();

				if (string.IsNullOrEmpty(resolvedChannel))
				{
					IList<string> evalChannels;
					IList<string> nonEvalChannels;
					SequenceHelper.GetChannelNames(new List<IInjection> { injection }, false, out evalChannels, out nonEvalChannels);

					resolvedChannel = evalChannels.FirstOrDefault();
					if (string.IsNullOrEmpty(resolvedChannel))
					{
						resolvedChannel = nonEvalChannels.FirstOrDefault();
					}
				}

				return resolvedChannel ?? string.Empty;
			}

			return channel;
		}

		/// <summary>
		/// Invalidates the cached plot styles.
		/// </summary>
		public void InvalidatePlotStyles()
		{
			lock (m_PlotStyleLock)
			{
				m_PlotStyles = null;
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Runs when a task finishes. The row is found from the task's URI, because the row order
		/// may have changed since the task was queued.
		/// </summary>
		private void ReportTaskCompletion(InjectionTask task, InjectionTaskResult result)
		{
			if (m_CellRenderer != null && ResultCollection != null)
			{
				// A task has completed, so force a refresh of the cell associated with
				// this task.

				m_CellRenderer.RefreshCell(ResultCollection.FindIndex(task.InjectionUri));
			}
		}

		private InjectionTaskResult PerformInjectionTask(IInjection injection, InjectionTask task)
		{
			// draw a preview of the channel
			string channel = GetResolvedChannel(injection, task.Channel);

			if (!string.IsNullOrEmpty(channel))
			{
				string errorMessage;

				// The error text is cached together with the image, so the message can be shown
				// without plotting again.
				using (Image thumbnail = injection.CreateChromatogramThumbnail(channel, PlotStyles, out errorMessage))
				{
					byte[] imageData = ChromatogramPlotCache.ExtractMetafileData(thumbnail);
					var key = new CacheKey(injection.Url, channel);
					// A newer plot replaces any entry already stored for the same injection and
					// channel.
					m_ChromatogramCache.AddOrUpdate(key, new CacheItem(imageData, errorMessage), (aKey, oldItem) => new CacheItem(imageData, errorMessage));
				}
			}

			// Reports success even when the channel cannot be resolved, so no image is cached for
			// that injection.
			return InjectionTaskResult.Succeeded;
		}

		private void ClearChromatogramCache()
		{
			m_ChromatogramCache.Clear();
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the result collection.
		/// </summary>
		/// <value>The result collection.</value>
		public InjectionQueryResultCollection ResultCollection
		{
			get { return m_DataProvider.ResultCollection; }
		}
		/// <summary>
		/// Gets or sets a value indicating whether printing mode is active.
		/// </summary>
		/// <value><c>true</c> if in printing mode, <c>false</c> otherwise.</value>
		public bool PrintMode
		{
			get
			{
				return m_CellRenderer != null && m_CellRenderer.PrintMode;
			}
			set
			{
				if (m_CellRenderer != null)
				{
					m_CellRenderer.PrintMode = value;
				}
			}
		}
		private Func<IInjection, InjectionTask, InjectionTaskResult> InjectionTaskAction
		{
			get
			{
				// Created once and reused, so that removing tasks by action compares against the
				// same delegate instance that was used to add them.
				return m_InjectionTaskAction ?? (m_InjectionTaskAction = PerformInjectionTask);
			}
		}
		/// <summary>
		/// Gets the task subscriber.
		/// </summary>
		/// <value>The task subscriber.</value>
		public InjectionTaskSubscriber TaskSubscriber
		{
			get
			{
				// Created on first use and then reused, because task removal filters by this
				// subscriber instance.
				return m_TaskSubscriber ?? (m_TaskSubscriber = new InjectionTaskSubscriber(Grid.ActiveGridView, null, ReportTaskCompletion));
			}
		}

		private string SelectedChannel
		{
			get { return m_DataProvider.SelectedChannel; }
		}

		/// <summary>
		/// Gets the cached plot styles for chromatogram plotting.
		/// </summary>
		public IDictionary<string, object> PlotStyles
		{
			get
			{
				lock (m_PlotStyleLock)
				{
					// Built lazily from the layout XML while the lock is held. A null layout gives
					// an empty style set, and InvalidatePlotStyles forces a rebuild on the next
					// access.
					return m_PlotStyles ?? (m_PlotStyles = m_DataProvider.GetLayoutXml() is var xml && xml != null ? ChromatogramPlotCache.ExtractPlotStyles(xml) : new Dictionary<string, object>());
				}
			}
		}

		private InjectionTaskMaster TaskMaster
		{
			get
			{
				return m_DataProvider.TaskMaster;
			}
		}

		#endregion
	}
}
