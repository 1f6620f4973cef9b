/*
 * Keeps an ordered list of report columns in step with a Syncfusion grouping grid: adding appends
 * a column and has it place itself in the grid, and removing detaches it. Only the list is
 * serialized, and GetKnownTypes tells the serializer about ReportColumn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Mivotor.Common.Serialization;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager {
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	public class ReportColumnCollection : IEnumerable<ReportColumn> {

		/// <summary>
		/// A new list is built on each call, so changing it leaves the collection untouched.
		/// </summary>
		public IList<ReportColumn> SummaryColumns {
			get { return m_ReportColumns.FindAll(item => item.Summary != Summaries.None); }
		}


		public ReportColumn this[int index] {
			get {
				if (index < 0 || index >= Count) {
					throw new ArgumentOutOfRangeException("index");
				}
				return m_ReportColumns[index];
			}
		}

		public int Count {
			get {
				return m_ReportColumns.Count;
			}
		}

		public ReportColumn this[string id] {
			get {
				// Gives null when no id matches; with duplicate ids the earliest added wins.
				return m_ReportColumns.FirstOrDefault(item => item.Id == id);
			}
		}

		public bool Contains(string id) {
			return m_ReportColumns.Any(item => item.Id == id);
		}

		public void Add(int index, GridGroupingControl gridCtrl, ReportColumn column) {
			// Duplicates and negative indexes are ignored silently; index places only the grid
			// column, while the list always appends.
			if (!m_ReportColumns.Contains(column) && index >= 0) {
				m_ReportColumns.Add(column);
				column.UpdateGrid(index, gridCtrl, true);
			}
		}

		public void Remove(GridGroupingControl gridCtrl, ReportColumn column) {
			if (m_ReportColumns.Contains(column)) {
				m_ReportColumns.Remove(column);
				column.RemoveFromGrid(gridCtrl);
			}
		}

		public void RemoveAll(GridGroupingControl gridCtrl) {
			foreach (var column in m_ReportColumns) {
				column.RemoveFromGrid(gridCtrl);
			}
			// Clearing comes after the loop because clearing inside the foreach would invalidate
			// its enumerator.
			m_ReportColumns.Clear();
		}

		public static IEnumerable<Type> GetKnownTypes() {
			return new[] { typeof(ReportColumn) };
		}

		#region IEnumerable<ReportColumn> Members

		public IEnumerator<ReportColumn> GetEnumerator() {
			return ((IEnumerable<ReportColumn>)m_ReportColumns).GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return ((IEnumerable<ReportColumn>)m_ReportColumns).GetEnumerator();
		}

		#endregion

		[CmDataMember]
		private List<ReportColumn> m_ReportColumns = new List<ReportColumn>();

	}
}
