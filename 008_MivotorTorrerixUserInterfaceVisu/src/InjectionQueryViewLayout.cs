using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Torrerix.CustomVariableManager;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager;
using Mivotor.Common.Serialization;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView
{
	/// <summary>
	/// Layout abstraction for query's result. It contains information about Quick Step Criteria,
	/// groups, Sorts and columns. 
	/// </summary>
	[CmDataContract]
	public class InjectionQueryViewLayout : ColumnManagement<IInjectionQueryDataItem>
	{
		/// <summary>
		/// Element name used both when writing and when reading the layout XML; changing it makes
		/// saved layouts unreadable.
		/// </summary>
		private static readonly string s_SerializationName = "InjectionQueryViewLayout";
		/// <summary>
		/// The sort on this column is applied whenever no saved sort survives, and it is never
		/// saved itself.
		/// </summary>
		private static readonly string s_DefaultSortColumnName = "InjectTime";
		private static readonly int s_DefaultRecordRowHeight = 40;
		private bool m_QuickSearchCriteriaCollapsed;
		/// <summary>
		/// The computed criteria panel starts collapsed, matching its DefaultValue(true).
		/// </summary>
		private bool m_ComputedCriteriaCollapsed = true;
		[CmDataMember(MemberName="GroupDescriptors", IsRequired = false)]
		private List<InjectionQuerySortDescriptor> m_GroupDescriptors = new List<InjectionQuerySortDescriptor>();
		[CmDataMember(MemberName="SortDescriptors", IsRequired = false)]
		private List<InjectionQuerySortDescriptor> m_SortDescriptors = new List<InjectionQuerySortDescriptor>();
		[CmDataMember(MemberName="ReportColumns", IsRequired = false)]
		private ReportColumnCollection m_ReportColumns = new ReportColumnCollection();
		/// <summary>
		/// Columns named here are added to the visible set only if some layout entry's text matches
		/// the name, ignoring case.
		/// </summary>
		private static readonly System.Collections.Generic.List<string> s_HideColumn = new List<string> { "Guid" };

		internal ReportColumnCollection ReportColumns
		{
			get
			{
				return m_ReportColumns;
			}
		}

		internal string SelectedChannel { get; set; }

		public IEnumerable<InjectionQuerySortDescriptor> GroupDescriptors
		{
			get { return m_GroupDescriptors; }
		}

		public IEnumerable<InjectionQuerySortDescriptor> SortDescriptors
		{
			get { return m_SortDescriptors; }
		}

		/// <summary>
		/// Controls whether the Quick Step Criteria is in its collapsed state.
		/// </summary>
		[CmDataMember(IsRequired = false)]
		[DefaultValue(false)]
		public bool QuickSearchCriteriaCollapsed
		{
			get
			{
				return m_QuickSearchCriteriaCollapsed;
			}
			set
			{
				m_QuickSearchCriteriaCollapsed = value;
			}
		}

		/// <summary>
		/// Controls whether the Computed Criteria is in its collapsed state.
		/// </summary>
		[CmDataMember(IsRequired = false)]
		[DefaultValue(true)]
		public bool ComputedCriteriaCollapsed
		{
			get
			{
				return m_ComputedCriteriaCollapsed;
			}
			set
			{
				m_ComputedCriteriaCollapsed = value;
			}
		}

		// Default constructor for serialization support
		// ReSharper disable UnusedMember.Local
		public InjectionQueryViewLayout()
		// ReSharper restore UnusedMember.Local
		{
		}

		public InjectionQueryViewLayout(InjectionQueryViewLayout layout)
			: base(layout)
		{
		}

		public void ApplySorts(GridGroupingControl grid)
		{
			if (grid == null)
				throw new ArgumentNullException("grid");

			grid.TableDescriptor.SortedColumns.Clear();

			foreach (InjectionQuerySortDescriptor gd in SortDescriptors)
			{
				// Saved sorts whose column no longer exists in the grid are skipped silently.
				if (grid.TableDescriptor.Columns.FindByMappingName(gd.Name) != null)
				{
					SortColumnDescriptor scd = new SortColumnDescriptor(gd.Name, gd.Direction);
					grid.TableDescriptor.SortedColumns.Add(scd);
				}
			}

			// With nothing restored, the grid falls back to the default sort column.
			if (grid.TableDescriptor.SortedColumns.Count == 0)
				grid.TableDescriptor.SortedColumns.Add(s_DefaultSortColumnName);
		}

		public void ApplyGroups(GridGroupingControl grid)
		{
			if (grid == null)
				throw new ArgumentNullException("grid");

			// Groups are only restored when the group drop area is shown; otherwise the grid's
			// current grouping is left untouched.
			if (grid.ShowGroupDropArea)
			{
				grid.TableDescriptor.GroupedColumns.Clear();

				foreach (InjectionQuerySortDescriptor gd in GroupDescriptors)
				{
					if (grid.TableDescriptor.Columns.FindByMappingName(gd.Name) != null)
					{
						SortColumnDescriptor scd = new SortColumnDescriptor(gd.Name, gd.Direction);
						grid.TableDescriptor.GroupedColumns.Add(scd);
					}
				}
			}
		}

		public void SaveSorts(GridGroupingControl grid)
		{
			if (grid == null)
				throw new ArgumentNullException("grid");

			m_SortDescriptors.Clear();
			foreach (SortColumnDescriptor scd in grid.TableDescriptor.SortedColumns)
			{
				// sort by injection time is by default
				if (scd.Name != s_DefaultSortColumnName)
					m_SortDescriptors.Add(new InjectionQuerySortDescriptor(scd.Name, scd.SortDirection));
			}
		}

		public void SaveGroups(GridGroupingControl grid)
		{
			if (grid == null)
				throw new ArgumentNullException("grid");

			m_GroupDescriptors.Clear();
			foreach (SortColumnDescriptor scd in grid.TableDescriptor.GroupedColumns)
				m_GroupDescriptors.Add(new InjectionQuerySortDescriptor(scd.Name, scd.SortDirection));
		}

		/// <summary>
		/// Updates the layout to reflect the specified grid.
		/// </summary>
		public void UpdateLayout(GridGroupingControl grid)
		{
			if (grid == null)
				throw new ArgumentNullException("grid");

			// FrozenColumns holds the count of visible columns up to and including the frozen one,
			// e.g. frozen third column gives 3; 0 means none.
			FrozenColumns = 0;
			ColumnVisibilityManagement.Clear();

			foreach (GridVisibleColumnDescriptor vc in grid.TableDescriptor.VisibleColumns)
			{
				GridColumnDescriptor gridColumn = grid.TableDescriptor.Columns[vc.Name];

				ColumnInfo columnInfo = CreateColumnInfo(gridColumn, true);
				ColumnVisibilityManagement.Add(columnInfo);

				if (grid.TableDescriptor.FrozenColumn == columnInfo.OriginalName)
					FrozenColumns = grid.TableDescriptor.VisibleColumns.IndexOf(vc) + 1;
			}

			// Hidden columns are appended after the visible ones, so the stored order is the
			// visible order followed by the rest.
			foreach (GridColumnDescriptor cd in grid.TableDescriptor.Columns.OfType<GridColumnDescriptor>().Where(item => grid.TableDescriptor.VisibleColumns.Contains(item.Name) == false))
				ColumnVisibilityManagement.Add(CreateColumnInfo(cd, false));

			// Saving header height.
			HeaderRowHeight = grid.Table.DefaultColumnHeaderRowHeight;

			// Saving Table row height.
			TableRowHeight = grid.Table.DefaultRecordRowHeight;

			//update it because first?? Quick step criteria load take place before any grid related information 
			//is known and QSC cannot manipulate with grid's columns
			SaveGroups(grid);
			// Groups and sorts are read from the grid last, so the layout reflects the grid at the
			// moment of saving.
			SaveSorts(grid);
		}

		/// <summary>
		/// Loads layout from given xml string and returns new InjectionQueryViewLayout instance.
		/// </summary>
		/// <param name="layoutXml">Xml layout to load from.</param>
		/// <returns>A new InjectionQueryViewLayout instance with loaded values.</returns>
		public static InjectionQueryViewLayout LoadLayout(string layoutXml)
		{
			// A null or empty string, or XML without the layout element, yields a fresh default
			// layout; malformed XML throws from LoadXml.
			InjectionQueryViewLayout result = null;

			if (string.IsNullOrEmpty(layoutXml) == false)
			{
				var doc = new XmlDocument();
				doc.LoadXml(layoutXml);

				// The sort descriptor type is passed to the reader so the descriptor lists can be
				// read back.
				var reader = new CmDataReader(doc, new[] { typeof(InjectionQuerySortDescriptor) });
				result = reader.Source.TryReadKnownObject(s_SerializationName, (InjectionQueryViewLayout)null);
			}

			return result ?? new InjectionQueryViewLayout();
		}

		/// <summary>
		/// Saves the given InjectionQueryViewLayout instance to an xml string.
		/// </summary>
		/// <param name="layout">InjectionQueryViewLayout instance to save.</param>
		/// <returns>The xml layout.</returns>
		public static string SaveLayout(InjectionQueryViewLayout layout)
		{
			if (layout == null)
				throw new ArgumentNullException("layout");

			var writer = new CmDataWriter();
			writer.Target.WriteObject(s_SerializationName, layout);
			return writer.XmlDocument.InnerXml;
		}

		public override object Clone()
		{
			return new InjectionQueryViewLayout(this);
		}

		protected override void UpdateColumnInfoType(GridGroupingControl gridCtrl, IInjectionQueryDataItem procMethod, ColumnInfo colInfo)
		{
			//Nothing.  Injection Query results do not have subsetted types of columns.
		}

		/// <summary>
		/// Updates the grid to reflect the current layout.
		/// </summary>
		public override void UpdateGrid(GridGroupingControl gridCtrl, IInjectionQueryDataItem data)
		{
			if (gridCtrl == null)
				throw new ArgumentNullException("gridCtrl");

			gridCtrl.BeginUpdate();

			// An empty column list leaves the grid's columns untouched.
			if (ColumnVisibilityManagement.Count > 0)
			{
				// remember the currently visible columns so they can be restored if none remain
				GridVisibleColumnDescriptor[] removedColumns = gridCtrl.TableDescriptor.VisibleColumns.OfType<GridVisibleColumnDescriptor>().ToArray();

				// Re-populate the columns in the grid based on the layout information (order, visibility, etc).
				gridCtrl.TableDescriptor.VisibleColumns.Clear();

				// To prevent the mouse pointer turning to "no entry" cursor after adding/removing report colums from xmq editor.
				bool IsRemoveAddReportCol = false;
				foreach (IColumnVisibilityManagement columnInfo in ColumnVisibilityManagement)
				{
					GridColumnDescriptor gridColumn = gridCtrl.TableDescriptor.Columns.FindByMappingName(columnInfo.OriginalName);

					// A layout column not in the grid may be a report column, which is added back
					// here from the stored report columns.
					if (gridColumn == null)
					{
						//deal with situation when the report column has been removed from report category
						ReportColumn rc = ReportColumns[columnInfo.OriginalName];
						if (rc != null)
						{
							//add the report column to the grid and update the grid column
							gridColumn = rc.UpdateGrid(gridCtrl.TableDescriptor.VisibleColumns.Count, gridCtrl, columnInfo.Visible);
							rc.UpdateHeaderText(SelectedChannel, gridCtrl, null, null, false);

							IsRemoveAddReportCol = true;
						}
					}

					if (gridColumn != null)
					{
						//Update the current generic properties of the grid columns to match the layout.

						if ((gridColumn.Width != columnInfo.Width) && (!IsRemoveAddReportCol))
							gridColumn.Width = columnInfo.Width;

						if (columnInfo.CellFont != null && gridColumn.Appearance.AnyRecordFieldCell.Font != columnInfo.CellFont)
							gridColumn.Appearance.AnyRecordFieldCell.Font = columnInfo.CellFont;

						//Setting the Appearance alignment not the same as setting the cell alignment.
						//Set it here are result into cell alignment of the column.
						if (gridColumn.Appearance.AnyRecordFieldCell.HorizontalAlignment != columnInfo.HorizontalAlignment)
							gridColumn.Appearance.AnyRecordFieldCell.HorizontalAlignment = columnInfo.HorizontalAlignment;

						if (columnInfo.Visible)
						{
							if (s_HideColumn.Contains(gridColumn.Name) == false || ColumnVisibilityManagement.Any(item => item.ToString().ToLower() == gridColumn.Name.ToLower()))
								gridCtrl.TableDescriptor.VisibleColumns.Add(gridColumn.Name);

							// A column becomes the frozen one when the visible count reaches
							// FrozenColumns, e.g. 3 freezes the third visible column.
							if (gridCtrl.TableDescriptor.VisibleColumns.Count == FrozenColumns)
								gridCtrl.TableDescriptor.FrozenColumn = columnInfo.OriginalName;
						}
					}
				}

				// restore the previously visible columns if none remain
				if(gridCtrl.TableDescriptor.VisibleColumns.Count == 0 && removedColumns.Length > 0) gridCtrl.TableDescriptor.VisibleColumns.AddRange(removedColumns);
			}

			if (HeaderRowHeight > 0 && gridCtrl.Table.DefaultColumnHeaderRowHeight != HeaderRowHeight)
			{
				//Update the height of the header to the layout.
				gridCtrl.Table.DefaultColumnHeaderRowHeight = HeaderRowHeight;
			}

			// A stored row height wins; without one, the grid height is raised to at least 40 but
			// never lowered.
			if (TableRowHeight > 0 && gridCtrl.Table.DefaultRecordRowHeight != TableRowHeight)
			{
				// Update the Row height of the Table to the layout.
				gridCtrl.Table.DefaultRecordRowHeight = TableRowHeight;
			}
			else if (TableRowHeight <= 0 && gridCtrl.Table.DefaultRecordRowHeight < s_DefaultRecordRowHeight)
			{
				//set default value
				gridCtrl.Table.DefaultRecordRowHeight = s_DefaultRecordRowHeight;
			}

			//clear the frozen column when no columns are frozen
			if (FrozenColumns == 0)
				gridCtrl.TableDescriptor.FrozenColumn = string.Empty;

			// Pairs with the BeginUpdate call above; every path between the two runs through here.
			gridCtrl.EndUpdate(false);
			gridCtrl.Update();
		}

		/// <summary>
		/// On OK, copies the edited layout into this one and applies each changed formula column,
		/// and sets updated to true.
		/// </summary>
		public DialogResult ShowColumnManager(GridGroupingControl gridCtrl, ReportColumnInfo columnInfo, IInjectionQueryDataItem data, out bool updated)
		{
			if (gridCtrl == null)
				throw new ArgumentNullException("gridCtrl");

			updated = false;
			using (var dlg = new ColumnManagerForm(this, CustomFieldContext.InjectionQuery, columnInfo, data))
			{
				DialogResult result = dlg.ShowDialog();

				if (result == DialogResult.OK)
				{
					updated = true;
					Update(dlg.EditedObject as InjectionQueryViewLayout);
					foreach (EditedFormulaEditor editedEditor in dlg.EditedFormulaEditors)
					{
						if (editedEditor.Column.UpdateFrom(editedEditor))
						{
							// Header text is refreshed only when an injection is given; the edited
							// column is recorded either way.
							if (columnInfo.Injection != null)
								editedEditor.Column.UpdateHeaderText(columnInfo.SelectedChannel, gridCtrl, columnInfo.Injection, data, false);
							columnInfo.EditedColumns.Add(editedEditor.Column);
						}
					}
				}
				return result;
			}
		}

		/// <summary>
		/// A column counts as custom when its header text starts with the custom column prefix.
		/// </summary>
		private static ColumnInfo CreateColumnInfo(GridColumnDescriptor column, bool visible)
		{
			return new ColumnInfo(column.HeaderText, column.Name, string.Empty, visible, column.Width,
				column.HeaderText.StartsWith(InjectionQueryResultsControl.CustomColumnTextPrefix),
				column.Appearance.AnyRecordFieldCell.CellType,
				column.Appearance.AnyRecordFieldCell.Font,
				column.Appearance.AnyRecordFieldCell.HorizontalAlignment,
				column.ReadOnly);
		}
	}
}
