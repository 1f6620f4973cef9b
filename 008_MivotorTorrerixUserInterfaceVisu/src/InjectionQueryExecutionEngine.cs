/*
 * Runs one injection query per data-vault URI as a separate task, passes matching result items in
 * batches to the owner's collection, and reports once when the last task of a run completes.
 * ExecuteAsync clears the results, creates a new cancellation source and starts the tasks. Each
 * task's continuation removes that task from the running list and gathers its exceptions.
 * CancelAsync cancels the current source and waits briefly for the tasks still running. The
 * running-task list is shared between the caller and the continuations, and it also serves as the
 * lock for the exception list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Mivotor.Torrerix.UserInterface.CommonControls.ContainedObjects;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView
{
	class InjectionQueryExecutionEngine : IDisposable
	{
		private class QueryTaskData
		{
			public Mivotor.Torrerix.Common.InjectionQuery.IInjectionQueryDataModel QuickSearch { get; set; }
			public Mivotor.Torrerix.Common.InjectionQuery.IInjectionQueryDataModel Computed { get; set; }
			public Uri DataVaultUri { get; set; }
			public Action<InjectionQueryResultItem> InjectionTasker { get; set; }
			public CancellationTokenSource CancellationTokenSource { get; set; }
		}

		/// <summary>
		/// Batch size: each time 100 items are gathered, they are handed to the collection and the
		/// tasker, and a new list is started.
		/// </summary>
		private static readonly int s_ResultItemsCapacity = 100;

		/// <summary>
		/// Longest time CancelAsync waits for running tasks; tasks still running after 2 seconds
		/// are not waited for.
		/// </summary>
		private static readonly TimeSpan s_CancellationTimeout = TimeSpan.FromSeconds(2);

		private readonly IInjectionQueryExecutionOwner m_Owner;
		private readonly InjectionQueryResultCollection m_ResultCollection;

		private readonly List<Task> m_RunningTasks = new List<Task>();
		private readonly List<AggregateException> m_TaskExceptions = new List<AggregateException>();

		private CancellationTokenSource m_CancellationTokenSource;
		private bool m_Disposed = false;

		private CancellationTokenSource CancellationTokenSource
		{
			get { return m_CancellationTokenSource; }
			// Assigning a different source disposes the previous one, and assigning the same
			// instance does nothing; assigning null only disposes the current source.
			set
			{
				if (!ReferenceEquals(value, m_CancellationTokenSource))
				{
					if (m_CancellationTokenSource != null)
						m_CancellationTokenSource.Dispose();

					m_CancellationTokenSource = value;
				}
			}
		}

		public InjectionQueryResultCollection ResultCollection
		{
			get { return m_ResultCollection; }
		}

		public InjectionQueryExecutionEngine(IInjectionQueryExecutionOwner owner)
		{
			if (owner == null) throw new ArgumentNullException("owner");

			m_Owner = owner;
			m_ResultCollection = new InjectionQueryResultCollection();
		}

		public void ExecuteAsync(Mivotor.Torrerix.Common.InjectionQuery.IInjectionQueryDataModel quickSearch, Mivotor.Torrerix.Common.InjectionQuery.IInjectionQueryDataModel computed, IEnumerable<Uri> dataVaultUris, Action<InjectionQueryResultItem> injectionTasker)
		{
			m_ResultCollection.Clear();

			CancellationTokenSource = new CancellationTokenSource();

			lock (m_RunningTasks)
			{
				// Clears the earlier run's tracking, so the completion count in
				// CompleteQueryExecution covers only this run's tasks.
				m_RunningTasks.Clear();
				m_TaskExceptions.Clear();
			}

			foreach (Uri dataVaultUri in dataVaultUris)
			{
				var taskData = new QueryTaskData
				{
					QuickSearch = quickSearch,
					Computed = computed,
					DataVaultUri = dataVaultUri,
					InjectionTasker = injectionTasker,
					CancellationTokenSource = CancellationTokenSource
				};

				// The task is created unstarted so its continuation is attached and it is in the
				// list before it can run and complete.
				var task = new Task(ExecuteQuery, taskData, CancellationTokenSource.Token);

				task.ContinueWith(CompleteQueryExecution);

				lock (m_RunningTasks)
					m_RunningTasks.Add(task);

				task.Start();
			}
		}

		public void CancelAsync()
		{
			// Does nothing when no run has started or cancellation was already requested, so
			// repeated calls wait only once.
			if (CancellationTokenSource != null && !CancellationTokenSource.IsCancellationRequested)
			{
				CancellationTokenSource.Cancel();

				lock (m_RunningTasks)
				{
					if (m_RunningTasks.Any())
					{
						try
						{
							// WaitAll throws AggregateException when a task faulted or was
							// cancelled; it is swallowed because CompleteQueryExecution reports
							// those exceptions. Continuations wait on the same lock until this
							// wait ends.
							Task.WaitAll(m_RunningTasks.ToArray(), s_CancellationTimeout);
						}
						catch (AggregateException)
						{
						}
					}
				}
			}
		}

		public void ResetResultCollection()
		{
			m_ResultCollection.Clear();
		}

		private void ExecuteQuery(object state)
		{
			var taskData = state as QueryTaskData;

			// A disposed engine, or a state that is not QueryTaskData, ends the task with no
			// results.
			if (taskData != null && !Disposed)
			{
				try
				{
					using (var itemCache = new Mivotor.Torrerix.Data.ItemCache())
					{
						Mivotor.Torrerix.Data.ItemCache.Current = itemCache;

						if (Mivotor.Torrerix.Data.ItemCache.TryExists(taskData.DataVaultUri))
						{
							var dataVault = Mivotor.Torrerix.Data.ItemCache.GetItem(taskData.DataVaultUri) as Mivotor.Torrerix.Data.IDataSource;

							if (dataVault != null && VerifyDataVault(dataVault) && Mivotor.Torrerix.Data.AccessCheck.HasAccess(dataVault))
							{
								var InjectionQuery = new Mivotor.Torrerix.Data.InjectionQuery();
								// Polled by the query and before each injection; it becomes true
								// once the engine is disposed or this run's source is cancelled.
								Func<bool> cancellationQuery = () => Disposed || taskData.CancellationTokenSource.IsCancellationRequested;

								var results = new List<InjectionQueryResultItem>(s_ResultItemsCapacity);

								// ToArray materializes the results because they are enumerated
								// twice below.
								var injections = InjectionQuery.Execute(taskData.QuickSearch, taskData.Computed, dataVault, cancellationQuery).ToArray();

								// Count the injections per sequence; the count decides below whether the injection data is read.
								var injectionCountPerSequence = new Dictionary<Guid, int>();

								foreach (var injection in injections)
								{
									var sequenceId = ((Mivotor.Torrerix.Data.IDataItem)injection.Sequence).Id;
									int injectionCountPerSeq;
									if (injectionCountPerSequence.TryGetValue(sequenceId, out injectionCountPerSeq))
										injectionCountPerSequence[sequenceId] = ++injectionCountPerSeq;
									else
										injectionCountPerSequence[sequenceId] = 1;
								}

								foreach (var injection in injections)
								{
									if (cancellationQuery())
										break;

									// Injections in the recycle bin are skipped here, but they
									// were still counted above.
									if (!Mivotor.Torrerix.Data.RecycleBin.IsInRecycleBin(injection.Url))
									{
										var sequence = injection.Sequence;
										var injectionCount = injectionCountPerSequence[sequence.Id];
										bool readData;
										// When the sequence's children are loaded, data is read if
										// the hits exceed 10% of its injections: 3 of 20 is 15%,
										// so it is read; 2 of 20 is exactly 10%, so it is not.
										// Otherwise at least 3 hits are needed.
										if (sequence.ChildrenLoaded)
										{
											var sequenceInjectionCount = sequence.Injections.Count;
											readData = sequenceInjectionCount > 0 &&
												((double)injectionCount / sequenceInjectionCount) > 0.1;
										}
										else
											readData = injectionCount >= 3;
										injection.LoadData(readData);

										InjectionQueryResultItem item;

										if (InjectionQueryResultItem.TryCreateFromInjection(injection, out item))
										{
											results.Add(item);

											// The list starts with capacity 100 and is replaced
											// after each flush, so this fires when it reaches 100
											// items; the flushed list is not reused.
											if ((results.Count % results.Capacity) == 0)
											{
												m_Owner.SafeInvoke(m_ResultCollection.AddRange, results);
												// The tasker runs on the task's thread after the
												// batch is passed to the owner.
												results.ForEach(x => taskData.InjectionTasker(x));

												results = new List<InjectionQueryResultItem>(s_ResultItemsCapacity);
											}
										}
									}
								}

								// Flushes the final partial batch, which also happens after a
								// cancellation break.
								if (results.Any())
								{
									m_Owner.SafeInvoke(m_ResultCollection.AddRange, results);
									results.ForEach(x => taskData.InjectionTasker(x));
								}
							}
						}
					}
				}
				finally
				{
					// Runs even when the query throws; the exception then faults the task and
					// reaches CompleteQueryExecution.
					Mivotor.Torrerix.Data.ItemCache.Current = null;
				}
			}
		}

		/// <summary>
		/// Returns true or throws. An inaccessible vault raises InaccessibleDataVaultException,
		/// which faults the task instead of skipping the vault. The status is checked only when the
		/// vault has not been accessed yet.
		/// </summary>
		private bool VerifyDataVault(Mivotor.Torrerix.Data.IDataSource dataVault)
		{
			var dataVaultStatusManager = DataVaultStatusManagerHelper.GetDataVaultStatusManager(dataVault);

			var isVaultAccessed = dataVaultStatusManager.IsVaultAccessed;
			if (!isVaultAccessed)
				dataVaultStatusManager.CheckStatus();

			if (!dataVaultStatusManager.IsVaultAccessible)
				throw new InaccessibleDataVaultException(dataVaultStatusManager.Error);

			return true;
		}

		/// <summary>
		/// Continuation of every query task; it runs whether the task completed, faulted or was
		/// cancelled.
		/// </summary>
		private void CompleteQueryExecution(Task task)
		{
			// Used only when this task is last. If any task of the run faulted, it is replaced by
			// the combined exception below, and it is null otherwise.
			Exception exception = task.Exception;

			var isLast = false;

			lock (m_RunningTasks)
			{
				// Tasks of an earlier run were cleared from the list by ExecuteAsync, so their
				// late continuations report nothing.
				if (m_RunningTasks.Contains(task))
				{
					m_RunningTasks.Remove(task);

					if (task.Exception != null)
						m_TaskExceptions.Add(task.Exception);

					// Only the task that empties the list reports completion, passing the
					// exceptions of all tasks of the run.
					isLast = m_RunningTasks.Count == 0;

					if (isLast && m_TaskExceptions.Any())
						exception = new AggregateException(m_TaskExceptions.SelectMany(e => e.InnerExceptions));
				}
			}

			if (isLast)
			{
				// Called outside the lock, and it resets the collection's bindings before the
				// owner is told that the run ended.
				m_Owner.SafeInvoke(ResultCollection.ResetBindings);
				m_Owner.CompleteQueryExecution(exception);
			}
		}

		protected bool Disposed
		{
			get
			{
				// Locks on the instance, the same lock under which Dispose sets the flag.
				lock (this)
					return m_Disposed;
			}
		}

		public void Dispose()
		{
			lock (this)
			{
				if (!m_Disposed)
				{
					Dispose(true);
					
					m_Disposed = true;

					GC.SuppressFinalize(this);
				}
			}
		}

		/// <summary>
		/// Only the disposing path releases the cancellation source, and the finalizer path does
		/// nothing here.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Goes through the property setter, which disposes the current source.
				CancellationTokenSource = null;
			}
		}

		~InjectionQueryExecutionEngine()
		{
			Dispose(false);
		}

		protected void CheckDisposed()
		{
			if (Disposed)
			{
				throw new ObjectDisposedException(ToString());
			}
		}
	}

	/// <summary>
	/// Thrown by VerifyDataVault; the message is the status manager's error, and the task ends as
	/// faulted.
	/// </summary>
	class InaccessibleDataVaultException : Exception
	{
		public InaccessibleDataVaultException(string message) : base(message) { }
	}
}
