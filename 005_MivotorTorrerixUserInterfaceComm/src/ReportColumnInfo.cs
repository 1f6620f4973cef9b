using System;
using System.Collections.Generic;
using Mivotor.Torrerix.Data;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
    /// <summary>
    /// Context for managing report columns.
    /// </summary>
    public class ReportColumnInfo
    {
        public ReportColumnInfo()
        {
            // All lists and strings start empty rather than null, so callers can add to them or
            // compare them without null checks.
            AddedColumns = new List<ReportColumn>();
            RemovedColumns = new List<string>();
            EditedColumns = new List<ReportColumn>();
            // Injection and ResultCallbackValues are left null until a caller sets them.
            Columns = new ReportColumnCollection();
            SelectedChannel = string.Empty;
            SelectedColumnName = string.Empty;
            ContextSource = string.Empty;
        }

        /// <summary>
        /// Get or Set actual injection enumerator.
        /// </summary>
        public IInjection Injection { get; set; }

        /// <summary>
        /// Get or Set the actual channel.
        /// </summary>
        public string SelectedChannel { get; set; }

        /// <summary>
        /// Gets or sets current report column collection.
        /// </summary>
        public ReportColumnCollection Columns { get; set; }

        /// <summary>
        /// Get or Set the selected column name.
        /// </summary>
        public string SelectedColumnName { get; set; }

        /// <summary>
        /// Gets or sets a collection that contains all added columns.
        /// </summary>
        public IList<ReportColumn> AddedColumns { get; set; }

        /// <summary>
        /// Gets or sets a collection that contains all removed columns.
        /// </summary>
        public IList<string> RemovedColumns { get; set; }

        /// <summary>
        /// Gets or sets a collection that contains all edited columns (column formulas etc.)
        /// </summary>
        public IList<ReportColumn> EditedColumns { get; set; }

        /// <summary>
        /// Gets or sets the callback that allows to provide all values of a certain formula of a given result.
        /// </summary>
        public Func<Uri, ReportCallbackValues> ResultCallbackValues { get; set; }

        /// <summary>
        /// Get or Set the Context Source in the Column Management Dialog.
        /// </summary>
        public String ContextSource { get; set; }
    }
}
