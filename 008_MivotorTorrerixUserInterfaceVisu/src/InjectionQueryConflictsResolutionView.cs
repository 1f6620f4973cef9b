using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView
{
	/// <summary>
	/// Lists the items that were renamed while a sequence was created from injection query results:
	/// the original name and the name of the copy, one row each.
	/// </summary>
	internal class InjectionQueryConflictsResolutionView : Form
	{
		private readonly ListView m_ListConflicts;
		private readonly Label m_LabelHeader;
		private readonly Button m_ButtonClose;

		public InjectionQueryConflictsResolutionView(IList<InjectionQuerySequenceGenerator.ConflictResolutionInfo> conflicts)
		{
			if (conflicts == null)
				throw new ArgumentNullException("conflicts");

			m_LabelHeader = new Label();
			m_ListConflicts = new ListView();
			m_ButtonClose = new Button();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(InjectionQueryConflictsResolutionView));
			SuspendLayout();

			m_LabelHeader.Name = "m_LabelHeader";
			resources.ApplyResources(m_LabelHeader, "m_LabelHeader");

			m_ListConflicts.Name = "m_ListConflicts";
			m_ListConflicts.View = View.Details;
			m_ListConflicts.FullRowSelect = true;
			m_ListConflicts.Columns.Add(resources.GetString("m_ColumnOriginal.Text"), 250);
			m_ListConflicts.Columns.Add(resources.GetString("m_ColumnRenamed.Text"), 250);
			resources.ApplyResources(m_ListConflicts, "m_ListConflicts");

			m_ButtonClose.Name = "m_ButtonClose";
			m_ButtonClose.DialogResult = DialogResult.OK;
			resources.ApplyResources(m_ButtonClose, "m_ButtonClose");

			Controls.Add(m_ListConflicts);
			Controls.Add(m_LabelHeader);
			Controls.Add(m_ButtonClose);
			AcceptButton = m_ButtonClose;
			CancelButton = m_ButtonClose;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "InjectionQueryConflictsResolutionView";
			resources.ApplyResources(this, "$this");
			ResumeLayout(false);

			// Each entry writes itself as "original<TAB>renamed", as in the sequence's conflict file.
			foreach (var conflict in conflicts)
			{
				var columns = conflict.ToString().Split(new[] { '\t' }, 2);
				m_ListConflicts.Items.Add(new ListViewItem(new[] { columns[0], columns.Length > 1 ? columns[1] : string.Empty }));
			}
		}

		/// <summary>The rows shown: original name and new name.</summary>
		internal IEnumerable<string[]> Rows
		{
			get
			{
				foreach (ListViewItem item in m_ListConflicts.Items)
					yield return new[] { item.SubItems[0].Text, item.SubItems[1].Text };
			}
		}
	}
}
