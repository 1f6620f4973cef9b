/*
 * Lets the user reorder rows by dragging. An item drag starts a Move drag-drop that carries the
 * control itself, drag-over accepts only data of this control's type, and a drop finds the row
 * under the pointer and passes its index to MoveSelectedItemsTo. All three drag steps do nothing
 * unless AllowRowReorder is set. MoveSelectedItemsTo removes and reinserts the selected rows
 * inside BeginUpdate/EndUpdate, then raises RowsReordered.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>A list view whose rows the user reorders by dragging them; RowsReordered tells when rows moved.</summary>
    public class ExtendedDragDropListView : ListView
    {
        public bool AllowRowReorder { get; set; }

        public event EventHandler RowsReordered;

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);
            if (AllowRowReorder && SelectedItems.Count > 0)
                DoDragDrop(this, DragDropEffects.Move);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            if (AllowRowReorder && e.Data.GetDataPresent(typeof(ExtendedDragDropListView)))
                e.Effect = DragDropEffects.Move;
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            if (!AllowRowReorder || SelectedItems.Count == 0) return;
            Point point = PointToClient(new Point(e.X, e.Y));
            ListViewItem target = GetItemAt(point.X, point.Y);
            // With no item under the pointer, for example below the last row, the rows go to the
            // end.
            MoveSelectedItemsTo(target == null ? Items.Count : target.Index);
        }

        /// <summary>Moves the selected rows, keeping their order, to stand before row <paramref name="index"/> (the end for Count).</summary>
        public void MoveSelectedItemsTo(int index)
        {
            ListViewItem[] moved = SelectedItems.Cast<ListViewItem>().OrderBy(item => item.Index).ToArray();
            if (moved.Length == 0) return;
            // Each selected row above the target shifts the target up by one once it is removed.
            // E.g. with rows 1 and 2 selected and a drop on row 5, before = 2, so they reinsert at
            // 3, just ahead of the row that was 5.
            int before = moved.Count(item => item.Index < index);
            BeginUpdate();
            try
            {
                foreach (ListViewItem item in moved)
                    Items.Remove(item);
                // Clamped so that an index past the end, or a negative one, still lands inside the
                // shortened list.
                int insertAt = Math.Max(0, Math.Min(index - before, Items.Count));
                foreach (ListViewItem item in moved)
                    Items.Insert(insertAt++, item);
            }
            finally
            {
                EndUpdate();
            }
            RowsReordered?.Invoke(this, EventArgs.Empty);
        }
    }
}
