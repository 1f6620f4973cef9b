using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.UserInterface.Data;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager {
	/// <summary>
	/// Global used by ReportColumn class to reduce calculation time.
	/// </summary>
	public static class ReportColumnCache {

		/// <summary>
		/// Read and written outside the lock, so two callers can both see false; at worst that
		/// queues a second cleanup.
		/// </summary>
		private static bool s_CleanupRunning;
		/// <summary>
		/// Also the lock object for every cache access; all reads, writes and cleanup go through
		/// this one dictionary.
		/// </summary>
		private static Dictionary<ReportValueCacheKey, ReportValueCacheItem> s_ReportValuesCache = new Dictionary<ReportValueCacheKey, ReportValueCacheItem>();
		/// <summary>
		/// Entries not accessed for longer than this many minutes are dropped first during cleanup.
		/// </summary>
		private static readonly int s_CacheExpireDuration = 60; // minutes
		/// <summary>
		/// Cleanup only starts once the count exceeds this, and trims back to exactly this many
		/// entries.
		/// </summary>
		private static readonly int s_MaxCacheSize = 10000; // max number of cached values

		/// <summary>
		/// Adds a report value to the cache or updates the cached report value.
		/// </summary>
		/// <param name="injection">The injection the report value is created for.</param>
		/// <param name="channel">The report value calculation will use this channel or "&lt;active&gt;" to calculate the value for all channels.</param>
		public static void AddReportValue(IInjection injection, string channel, ReportColumn column, IInjectionQueryDataItem query) {
			if (injection == null) {
				throw new ArgumentNullException("injection");
			}
			if (column == null) {
				throw new ArgumentNullException("column");
			}
			// Injections being edited are never cached because their values change with every
			// edit; they are evaluated on each read instead.
			var itemEditable = injection.Status == DataStatus.Edit;
			if (!itemEditable) {
				// The key stores the evaluated channel rather than the passed one, so different
				// passed channels that evaluate alike share one entry.
				var evaluatedChannel = column.EvaluatedChannel(channel);
				// Evaluation runs before taking the lock, keeping slow calculations from blocking
				// other readers.
				var reportValue = column.EvaluateValue(injection, evaluatedChannel, query);
				var key = new ReportValueCacheKey(injection, evaluatedChannel, column.Component, column.Formula, column.HeaderFormula, column.UnitFormula, column.Id);
				lock (s_ReportValuesCache) {
					if (!s_ReportValuesCache.ContainsKey(key)) {
						s_ReportValuesCache.Add(key, new ReportValueCacheItem(reportValue));
					} else {
						// Updating the existing item in place keeps its IsActive flag.
						s_ReportValuesCache[key].ReportValue = reportValue;
					}
				}
			}
		}

		/// <summary>
		/// Gets the report value given the injection, channel, and column.  Retrieves from
		/// the cache if the injection status is not Edit.  Otherwise, calculates
		/// the report value and formats it.
		/// </summary>
		/// <param name="channel">The report value calculation will use this channel or "&lt;active&gt;" to calculate the value for all channels.</param>
		public static string GetReportValue(IInjection injection, string channel, ReportColumn column, IInjectionQueryDataItem query) {
			if (injection == null) {
				throw new ArgumentNullException("injection");
			}
			if (column == null) {
				throw new ArgumentNullException("column");
			}

			string result;
			bool isInjectionEditable = injection.Status == DataStatus.Edit;

			// A missing cache entry yields an empty string here; the value is not calculated on a
			// miss.
			if (!isInjectionEditable) {
				result = GetCachedReportValue(injection, channel, column);
			} else {
				string evaluatedChannel = column.EvaluatedChannel(channel);
				var reportValue = column.EvaluateValue(injection, evaluatedChannel, query);
				result = ReportColumn.FormatReportValue(reportValue, column.Format);
			}
			return result;
		}

		/// <summary>
		/// Checks if the given report value is currently cached without calculating or adding the report value if the check fails.
		/// </summary>
		public static bool IsReportValueCached(IInjection injection, string channel, ReportColumn column) {
			if (injection != null && column != null) {
				// DON'T cache values for injections which are being edited
				bool itemEditable = injection.Status == DataStatus.Edit;
				if (!itemEditable) {
					lock (s_ReportValuesCache) {
						// Check if all parameters are identical
						string evaluatedChannel = column.EvaluatedChannel(channel);
						var key = new ReportValueCacheKey(injection, evaluatedChannel, column.Component, column.Formula, column.HeaderFormula, column.UnitFormula, column.Id);
						if (s_ReportValuesCache.ContainsKey(key)) {
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Remove cached report values for the given injections.  Does not check status of injection.
		/// </summary>
		public static void RemoveReportValues(IEnumerable<IInjection> injections) {
			if (injections == null) {
				throw new ArgumentNullException("injections");
			}
			lock (s_ReportValuesCache) {
				foreach (var injection in injections) {
					// Matching is case-insensitive on the injection id, so ids differing only in
					// case count as the same injection.
					string injectionId = ReportValueCacheKey.ToInjectionId(injection); // Cached report values are using the Injection Id now not the data item id
					// Keys are copied with ToList before removal because the dictionary cannot
					// change while its key collection is being enumerated.
					RemoveItems(s_ReportValuesCache.Keys.Where(key => string.Equals(key.InjectionId, injectionId, StringComparison.CurrentCultureIgnoreCase)).ToList());
				}
			}
		}

		/// <summary>
		/// Remove cached report values for a given injection and evaluated channel.
		/// </summary>
		/// <param name="evaluatedChannel">Report values track the channel used in the calculation (calling the EvaluatedChannel() method to convert a passed channel to an evaluated channel</param>
		public static void RemoveReportValues(IEnumerable<IInjection> injections, string evaluatedChannel) {
			if (injections == null) {
				throw new ArgumentNullException("injections");
			}
			lock (s_ReportValuesCache) {
				foreach (var injection in injections) {
					// Taking the lock here too makes the whole batch atomic; the nested lock in
					// RemoveReportValue re-enters on the same thread.
					RemoveReportValue(injection, evaluatedChannel);
				}
			}
		}

		/// <summary>
		/// Remove cached report values for a given injection and evaluated channel.
		/// </summary>
		/// <param name="evaluatedChannel">Report values track the channel used in the calculation (calling the EvaluatedChannel() method to convert a passed channel to an evaluated channel</param>
		public static void RemoveReportValue(IInjection injection, string evaluatedChannel) {
			if (injection == null) {
				throw new ArgumentNullException("injection");
			}
			lock (s_ReportValuesCache) {
				string injectionId = ReportValueCacheKey.ToInjectionId(injection); // Cached report values are using the Injection Id now not the data item id
				// The key list is copied first so entries can be removed during the loop.
				foreach (var key in s_ReportValuesCache.Keys.ToList()) {
					if (
						string.Equals(key.InjectionId, injectionId, StringComparison.CurrentCultureIgnoreCase)
						&& string.Equals(key.EvaluatedChannel, evaluatedChannel, StringComparison.CurrentCultureIgnoreCase)) {
						s_ReportValuesCache.Remove(key);
					}
				}
			}
		}

		/// <summary>
		/// Marks all existing entries as inactive, which means their numeric values won't be used
		/// anymore unless they are marked as active again.
		/// </summary>
		public static void ResetActive() {
			// The flag only affects TryGetNumericReportValue; GetReportValue still returns
			// inactive entries.
			lock (s_ReportValuesCache) {
				foreach (var item in s_ReportValuesCache.Values) {
					item.IsActive = false;
				}
			}
		}

		/// <summary>
		/// Marks all existing entries that have the same channel and column setup as
		/// "active".
		/// </summary>
		/// <param name="channel">The report value calculation will use this channel or "&lt;active&gt;" to calculate the value for all channels.</param>
		public static void SetActive(string channel, ReportColumn column) {
			if (column == null) {
				throw new ArgumentNullException("column");
			}

			string evaluatedChannel = column.EvaluatedChannel(channel);

			lock (s_ReportValuesCache) {
				// Formulas compare ordinal-insensitive while channel and component use current
				// culture; Id must match exactly.
				var items = s_ReportValuesCache.Keys.Where(item => string.Equals(item.EvaluatedChannel, evaluatedChannel, StringComparison.CurrentCultureIgnoreCase)
								&& string.Equals(item.Component, column.Component, StringComparison.CurrentCultureIgnoreCase)
								&& string.Equals(item.Formula, column.Formula, StringComparison.OrdinalIgnoreCase)
								&& string.Equals(item.HeaderFormula, column.HeaderFormula, StringComparison.OrdinalIgnoreCase)
								&& string.Equals(item.UnitFormula, column.UnitFormula, StringComparison.OrdinalIgnoreCase)
								&& string.Equals(item.Id, column.Id, StringComparison.InvariantCulture));
				foreach (var key in items) {
					s_ReportValuesCache[key].IsActive = true;
				}
			}
		}

		/// <summary>
		/// Will try to get a numeric report value from the cache. Will fail if value is not cached
		/// or report value is not a numeric report value.
		/// </summary>
		/// <param name="channel">The report value calculation will use this channel or "&lt;active&gt;" to calculate the value for all channels.</param>
		public static bool TryGetNumericReportValue(IInjection injection, string channel, ReportColumn column, IInjectionQueryDataItem query, out double value) {
			if (injection == null) {
				throw new ArgumentNullException("injection");
			}
			if (column == null) {
				throw new ArgumentNullException("column");
			}
			bool itemEditable = injection.Status == DataStatus.Edit;
			if (!itemEditable) {
				// Inactive or non-numeric cached entries, and misses, all return false with value
				// 0.
				return TryGetCachedNumericReportValue(injection, channel, column, out value);
			} else {
				string evaluatedChannel = column.EvaluatedChannel(channel);
				var reportValue = column.EvaluateValue(injection, evaluatedChannel, query);
				// A null value or a non-numeric one yields false, the same as a cache miss.
				if (!(reportValue == null) && reportValue.IsNumeric) {
					value = reportValue.NumericValue;
					return true;
				}
				value = 0;
				return false;
			}
		}


		private static void RemoveItems(IEnumerable<ReportValueCacheKey> keys) {
			lock (s_ReportValuesCache) {
				foreach (var key in keys) {
					s_ReportValuesCache.Remove(key);
				}
			}
		}

		private static void CheckCleanup() {
			if (!s_CleanupRunning) {
				// Only reads trigger this check; adding entries never starts a cleanup by itself.
				if (s_ReportValuesCache.Count > s_MaxCacheSize) {
					s_CleanupRunning = true;
					// Runs on a pool thread and blocks on the cache lock until the caller releases
					// it.
					ThreadPool.QueueUserWorkItem(new WaitCallback(CleanupCache));
				}
			}
		}

		private static void CleanupCache(Object state) {
			lock (s_ReportValuesCache) {
				// First remove all items older than the expiration duration
				var keysToRemove = s_ReportValuesCache.Keys.Where(key => DateTime.Now.Subtract(s_ReportValuesCache[key].LastAccessed).TotalMinutes > s_CacheExpireDuration).ToList();
				if (keysToRemove.Count > 0) {
					RemoveItems(keysToRemove);
				}
				// If that's not enough remove the least recently accessed items beyond the maximum size
				if (s_ReportValuesCache.Count > s_MaxCacheSize) {
					// Newest first, so skipping the first 10000 leaves the oldest surplus entries
					// to remove; with 10500 left, 500 go.
					var remainingKeysToRemove = s_ReportValuesCache.OrderByDescending(item => item.Value.LastAccessed).Select(item => item.Key).Skip(s_MaxCacheSize).ToList();
					RemoveItems(remainingKeysToRemove);
				}
			}

			// Cleared after the lock is released, so a new check may queue another pass right
			// after this one.
			s_CleanupRunning = false;
		}

		private static string GetCachedReportValue(IInjection injection, string channel, ReportColumn column) {
			string result = string.Empty;

			string evaluatedChannel = column.EvaluatedChannel(channel);
			lock (s_ReportValuesCache) {
				var key = new ReportValueCacheKey(injection, evaluatedChannel, column.Component, column.Formula, column.HeaderFormula, column.UnitFormula, column.Id);
				ReportValueCacheItem reportValue;
				if (s_ReportValuesCache.TryGetValue(key, out reportValue)) {
					result = reportValue.ToString(column.Format);
				}
				// Called while holding the lock, so the count read here is consistent with the
				// lookup.
				CheckCleanup();
			}

			return result;
		}

		private static bool TryGetCachedNumericReportValue(IInjection injection, string channel, ReportColumn column, out double value) {
			string evaluatedChannel = column.EvaluatedChannel(channel);
			lock (s_ReportValuesCache) {
				var key = new ReportValueCacheKey(injection, evaluatedChannel, column.Component, column.Formula, column.HeaderFormula, column.UnitFormula, column.Id);
				ReportValueCacheItem reportValue;
				if (s_ReportValuesCache.TryGetValue(key, out reportValue)) {
					// Numeric values are only served from entries marked active by SetActive since
					// the last ResetActive.
					if (reportValue.IsActive) {
						if (!(reportValue.ReportValue == null) && reportValue.ReportValue.IsNumeric) {
							value = reportValue.ReportValue.NumericValue;
							return true;
						}
					}
				}
			}

			value = 0;
			return false;
		}

	}
}
