/*
 * Wraps one report value with a last-access timestamp and an active flag, and caches its most
 * recently formatted string. Reading the value, setting it and formatting it each refresh the
 * timestamp.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
	class ReportValueCacheItem
	{
		private ReportValue m_ReportValue;
		private KeyValuePair<string, string> m_FormattedValue;
		public ReportValue ReportValue
		{
			get
			{
				this.LastAccessed = DateTime.Now;
				return this.m_ReportValue;
			}
			set
			{
				this.m_ReportValue = value;
				this.LastAccessed = DateTime.Now;
			}
		}
		public DateTime LastAccessed
		{
			get;
			private set;
		}
		public bool IsActive
		{
			get;
			set;
		}
		public ReportValueCacheItem(ReportValue reportValue)
		{
			// Report-object values are stored as their default value, not as the object itself.
			this.ReportValue = (reportValue.IsReportObject ? reportValue.ReportObjectValue.GetDefaultValue() : reportValue);
			this.IsActive = true;
		}
		public string ToString(string format)
		{
			// Only the most recent format is remembered; asking for a different format
			// replaces it and reformats.
			if (!string.Equals(format, this.m_FormattedValue.Key, StringComparison.Ordinal))
			{
				this.m_FormattedValue = new KeyValuePair<string, string>(format, ReportColumn.FormatReportValue(this.ReportValue, format));
			}
			// Stamped even on a cache hit, where the ReportValue getter is not called.
			this.LastAccessed = DateTime.Now;
			return this.m_FormattedValue.Value;
		}
	}
}
