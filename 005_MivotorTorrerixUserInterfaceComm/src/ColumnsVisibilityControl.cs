/*
 * A Windows Forms user control that lets the user order columns and pick which are shown by
 * placing them above or below a marker row in a drag-and-drop list view.
 * SetColumnsVisibilityManagement fills the list from a collection it keeps by reference. Drag
 * reorders, MoveUp and MoveDown move rows, and UpdateList then sets each entry's Visible flag from
 * its position relative to the marker and refills that same collection in list order. The host
 * gets VisibleCountChanged after drag reorders and SelectionChanged on selection changes, and can
 * use CanMoveUp and CanMoveDown to enable buttons. A collection must be set before any reorder,
 * since UpdateList writes into it.
 */
namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
    using Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Properties;
    using Mivotor.Common.Controls;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public class ColumnsVisibilityControl : UserControl
    {
        /// <summary>
        /// Held by reference: UpdateList clears and refills this very collection, so the caller
        /// sees the new order and flags.
        /// </summary>
        private Collection<IColumnVisibilityManagement> m_ColumnInfoCollection;
        private IContainer components;
        /// <summary>
        /// Rows are the visible columns, then the splitter row, then the hidden columns; each
        /// column row's Tag is its IColumnVisibilityManagement, while the splitter row has no Tag.
        /// </summary>
        private ExtendedDragDropListView m_DragDropListViewColumns;
        private ColumnHeader m_ColumnName;
        private ImageList m_ImageList;

        /// <summary>
        /// Raised only after a drag reorder, not after MoveUp or MoveDown.
        /// </summary>
        public event EventHandler VisibleCountChanged;

        public event EventHandler SelectionChanged;

        public ColumnsVisibilityControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds every row in two passes so that visible entries come before the splitter and
        /// hidden ones after it, keeping collection order within each group.
        /// </summary>
        public void SetColumnsVisibilityManagement(Collection<IColumnVisibilityManagement> columnsVisibility, string selectedColumnName)
        {
            m_ColumnInfoCollection = columnsVisibility;
            m_DragDropListViewColumns.Items.Clear();
            if (columnsVisibility != null)
            {
                // 1, visible items
                foreach (var info in columnsVisibility)
                {
                    if (info.ColumnChangeState != ColumnChangeState.Removed)
                    {
                        if (info.Visible)
                        {
                            var item = m_DragDropListViewColumns.Items.Add(info.HeaderText);
                            item.Tag = info;
                        }
                    }
                    else
                    {
                        // Removed entries get no row at all; their Visible flag is just reset to
                        // true.
                        info.Visible = true;
                    }
                }

                // 2, splitter
                var splitter = m_DragDropListViewColumns.Items.Add(Resources.VisibleHiddenListViewSplit);
                // Image 0 is the triangle that OnLoad adds to the image list.
                splitter.ImageIndex = 0;

                // 3, hidden items
                foreach (var info in columnsVisibility)
                {
                    if (!info.Visible && info.ColumnChangeState != ColumnChangeState.Removed)
                    {
                        var item = m_DragDropListViewColumns.Items.Add(info.HeaderText);
                        item.Tag = info;
                        item.ForeColor = Color.Gray;
                    }
                }

                // 4, select the appropriate item
                var selectedColumn = columnsVisibility.FirstOrDefault(item => item.OriginalName == selectedColumnName && item.ColumnChangeState != ColumnChangeState.Removed);
                if (selectedColumn != null)
                {
                    // Every non-removed entry received a row in pass 1 or pass 3, so this lookup
                    // finds one.
                    var selectedItem = m_DragDropListViewColumns.Items.OfType<ListViewItem>().FirstOrDefault(item => item.Tag == selectedColumn);
                    selectedItem.Selected = true;
                }
                else
                {
                    m_DragDropListViewColumns.Items[0].Selected = true;
                }
            }
        }

        public void SetColumnsVisibilityManagement(Collection<IColumnVisibilityManagement> columnsVisibility)
        {
            SetColumnsVisibilityManagement(columnsVisibility, string.Empty);
        }

        private IColumnVisibilityManagement[] ConvertFromListView()
        {
            IColumnVisibilityManagement[] infos = null;
            if (m_DragDropListViewColumns.Items.Count > 1)
            {
                // One slot per row minus the splitter; the array follows list order, so visible
                // entries come first.
                infos = new IColumnVisibilityManagement[m_DragDropListViewColumns.Items.Count - 1];
                int i = 0;
                foreach (ListViewItem item in m_DragDropListViewColumns.Items)
                {
                    if (item.Text != Resources.VisibleHiddenListViewSplit)
                    {
                        var tempItem = item.Tag as IColumnVisibilityManagement;
                        infos[i++] = tempItem;
                    }
                }
            }

            return infos;
        }

        public IList<IColumnVisibilityManagement> SelectedColumnInfos
        {
            get
            {
                var infos = new List<IColumnVisibilityManagement>();

                foreach (ListViewItem item in m_DragDropListViewColumns.SelectedItems)
                {
                    var tempItem = item.Tag as IColumnVisibilityManagement;
                    // The splitter has no Tag, so selecting it adds nothing here.
                    if (tempItem != null)
                    {
                        infos.Add(tempItem);
                    }
                }

                return infos;
            }
        }

        public bool CanMoveDown()
        {
            if (m_DragDropListViewColumns.SelectedItems.Count == 0)
            {
                return false;
            }

            // SelectedItems is in list order, so this is the lowest selected row.
            ListViewItem lastSelectedItem = m_DragDropListViewColumns.SelectedItems[m_DragDropListViewColumns.SelectedItems.Count - 1];
            if (m_DragDropListViewColumns.Items.IndexOf(lastSelectedItem) < (m_DragDropListViewColumns.Items.Count - 1))
            {
                return true;
            }

            return false;
        }

        public bool CanMoveUp()
        {
            if (m_DragDropListViewColumns.SelectedItems.Count == 0)
            {
                return false;
            }

            ListViewItem firstSelectedItem = m_DragDropListViewColumns.SelectedItems[0];
            // A selection that starts with the splitter at row 1 cannot move up, which keeps the
            // splitter from reaching row 0 and leaving no column above it.
            if (m_DragDropListViewColumns.Items.IndexOf(firstSelectedItem) == 1
                && firstSelectedItem == SplitterItem)
            {
                return false;
            }
            if (m_DragDropListViewColumns.Items.IndexOf(firstSelectedItem) > 0)
            {
                return true;
            }

            return false;
        }

        private ListViewItem SplitterItem
        {
            get
            {
                var splitter = m_DragDropListViewColumns.FindItemWithText(Resources.VisibleHiddenListViewSplit);
                return splitter;
            }
        }

        private void OnLoad(object sender, EventArgs e)
        {
            m_ColumnName.Width = m_DragDropListViewColumns.ClientSize.Width;
            // Supplies image 0 used by the splitter row.
            m_ImageList.Images.Add(Resources.blackuppointingtriangle);
        }

        private void OnListViewRowsReordered(object sender, EventArgs e)
        {
            UpdateList();
            if (VisibleCountChanged != null)
            {
                VisibleCountChanged(this, new EventArgs());
            }
        }
        /// <summary>
        /// Shows a hand cursor over any row and the default cursor elsewhere in the list.
        /// </summary>
        private void OnListViewColumnsMouseMove(object sender, MouseEventArgs e)
        {
            var item = m_DragDropListViewColumns.GetItemAt(e.X, e.Y);
            if (item != null)
            {
                Cursor = Cursors.Hand;
            }
            else
            {
                ResetCursor();
            }
        }

        private void OnListViewMouseLeave(object sender, EventArgs e)
        {
            ResetCursor();
        }

        private void OnListViewSelectionChanged(object sender, EventArgs e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Counts the run of selected rows from item down to and including the first unselected
        /// row, e.g. item at 2 selected and row 3 unselected gives 2; returns 0 if every row below
        /// is selected.
        /// </summary>
        private static int GetMoveDownCount(ListView sourceListView, ListViewItem item)
        {
            var moveCount = 0;
            bool bUnselectedItemsExists = false;
            for (var i = item.Index; i < sourceListView.Items.Count; ++i)
            {
                moveCount++;
                if (!sourceListView.Items[i].Selected)
                {
                    bUnselectedItemsExists = true;
                    break;
                }
            }

            // if we don't have unselected items we can't move
            return bUnselectedItemsExists ? moveCount : 0;
        }

        /// <summary>
        /// Returns a negative offset, minus one per selected row from item upward until an
        /// unselected row, e.g. item at 3 selected and row 2 unselected gives -1; returns 0 if all
        /// rows up to row 0 are selected.
        /// </summary>
        private static int GetMoveUpCount(ListView sourceListView, ListViewItem item)
        {
            var moveCount = 0;
            bool bUnselectedItemsExists = false;
            for (var i = item.Index; i > -1; --i)
            {
                if (!sourceListView.Items[i].Selected)
                {
                    bUnselectedItemsExists = true;
                    break;
                }

                moveCount--;
            }

            // if we don't have unselected items we can't move
            return bUnselectedItemsExists ? moveCount : 0;
        }

        private static void MoveListViewSelectedItems(ListView sourceListView, ListView destListView)
        {
            if (sourceListView.SelectedItems.Count > 0)
            {
                destListView.SelectedItems.Clear();
                foreach (ListViewItem item in sourceListView.SelectedItems)
                {
                    var newItem = destListView.Items.Add(item.Clone() as ListViewItem);
                    SelectListViewItem(newItem);
                    item.Remove();
                }

                destListView.Select();
            }
        }

        private static void MoveListViewSelectedItems(ListView sourceListView, Direction direction)
        {
            if (sourceListView.SelectedItems.Count > 0)
            {
                var selectedItems = sourceListView.SelectedItems.Cast<ListViewItem>();
                // Down walks the selected rows bottom-up and Up walks them top-down, so each row
                // moves past the neighbour that the previously moved row has not already taken.
                foreach (ListViewItem item in (direction == Direction.Down ? selectedItems.Reverse() : selectedItems))
                {
                    var canMove = (direction == Direction.Up) ? item.Index > 0 : item.Index < sourceListView.Items.Count - 1;
                    var nInsert = (direction == Direction.Up) ? GetMoveUpCount(sourceListView, item) : GetMoveDownCount(sourceListView, item);
                    if (canMove && nInsert != 0)
                    {
                        // A clone goes in at Index plus the offset and the original is then
                        // removed; for Down with offset 2 from row 2 the clone enters at 4 and
                        // ends at 3 once row 2 is removed, while for Up with -1 from row 3 it ends
                        // at 2.
                        var newItem = sourceListView.Items.Insert(item.Index + nInsert, item.Clone() as ListViewItem);
                        SelectListViewItem(newItem);
                        item.Remove();
                    }
                }

                sourceListView.Select();
            }
        }

        private static void SelectListViewItem(ListViewItem newItem)
        {
            newItem.Focused = true;
            newItem.Selected = true;
            newItem.EnsureVisible();
        }

        private void UpdateList()
        {
            var index = 0;
            // Every row above the splitter becomes visible and black, every row below becomes
            // hidden and gray; this needs the splitter row to exist.
            while (m_DragDropListViewColumns.Items[index].Text != Resources.VisibleHiddenListViewSplit)
            {
                var info = m_DragDropListViewColumns.Items[index].Tag as IColumnVisibilityManagement;
                info.Visible = true;
                m_DragDropListViewColumns.Items[index].ForeColor = Color.Black;
                index++;
            }

            ++index;
            while (index < m_DragDropListViewColumns.Items.Count)
            {
                var info = m_DragDropListViewColumns.Items[index].Tag as IColumnVisibilityManagement;
                info.Visible = false;
                m_DragDropListViewColumns.Items[index].ForeColor = Color.Gray;
                index++;
            }

            // Refills the shared collection in list order; removed entries have no row, so they
            // drop out of it here.
            m_ColumnInfoCollection.Clear();
            var infos = ConvertFromListView();
            foreach (var managementInfo in infos)
            {
                m_ColumnInfoCollection.Add(managementInfo);
            }

            // visibleCount here counts entries with Visible false; if it equals the total, the
            // first entry is forced visible and the list rebuilt so that entry sits above the
            // splitter, keeping at least one column shown.
            if (m_ColumnInfoCollection.Count > 0)
            {
                var visibleCount = 0;
                foreach (var item in m_ColumnInfoCollection)
                {
                    if (!item.Visible)
                    {
                        visibleCount++;
                    }
                }

                if (visibleCount == m_ColumnInfoCollection.Count)
                {
                    m_ColumnInfoCollection[0].Visible = true;
                    SetColumnsVisibilityManagement(m_ColumnInfoCollection);
                }
            }
        }

        public void MoveUp()
        {
            MoveListViewSelectedItems(m_DragDropListViewColumns, Direction.Up);
            // Writes the new order and flags right away but raises no VisibleCountChanged.
            UpdateList();
        }

        public void MoveDown()
        {
            MoveListViewSelectedItems(m_DragDropListViewColumns, Direction.Down);
            UpdateList();
        }

        [Browsable(false)]
        public int VisibleColumnCount
        {
            get
            {
                var splitter = SplitterItem;
                // The splitter's index equals the number of rows above it, e.g. splitter at row 3
                // means 3 visible columns.
                var visibleCount = m_DragDropListViewColumns.Items.IndexOf(splitter);
                return visibleCount;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private enum Direction {
            Up,
            Down
        }

        #region Component Designer generated code
        /// <summary>
        /// Designer setup: enables row reorder and drop, keeps the selection highlighted when the
        /// list loses focus, uses the image list for the splitter icon, and wires the list events
        /// to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColumnsVisibilityControl));
            this.m_ImageList = new System.Windows.Forms.ImageList(this.components);
            this.m_DragDropListViewColumns = new Mivotor.Common.Controls.ExtendedDragDropListView();
            this.m_ColumnName = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // m_ImageList
            // 
            this.m_ImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.m_ImageList, "m_ImageList");
            this.m_ImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // m_DragDropListViewColumns
            // 
            this.m_DragDropListViewColumns.AllowDrop = true;
            this.m_DragDropListViewColumns.AllowRowReorder = true;
            this.m_DragDropListViewColumns.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_ColumnName});
            resources.ApplyResources(this.m_DragDropListViewColumns, "m_DragDropListViewColumns");
            this.m_DragDropListViewColumns.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.m_DragDropListViewColumns.HideSelection = false;
            this.m_DragDropListViewColumns.Name = "m_DragDropListViewColumns";
            this.m_DragDropListViewColumns.SmallImageList = this.m_ImageList;
            this.m_DragDropListViewColumns.UseCompatibleStateImageBehavior = false;
            this.m_DragDropListViewColumns.View = System.Windows.Forms.View.Details;
            this.m_DragDropListViewColumns.RowsReordered += new System.EventHandler(this.OnListViewRowsReordered);
            this.m_DragDropListViewColumns.SelectedIndexChanged += new System.EventHandler(this.OnListViewSelectionChanged);
            this.m_DragDropListViewColumns.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnListViewColumnsMouseMove);
            this.m_DragDropListViewColumns.MouseLeave += new System.EventHandler(this.OnListViewMouseLeave);
            // 
            // m_ColumnName
            // 
            resources.ApplyResources(this.m_ColumnName, "m_ColumnName");
            // 
            // ColumnsVisibilityControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_DragDropListViewColumns);
            this.Name = "ColumnsVisibilityControl";
            this.Load += new System.EventHandler(this.OnLoad);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
