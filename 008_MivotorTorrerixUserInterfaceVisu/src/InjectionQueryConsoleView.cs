using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.Common.InjectionQuery;
using Mivotor.Torrerix.ConsoleFramework;
using Mivotor.Torrerix.Data;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView
{
	/// <summary>
	/// The console's injection query view: the query criteria of the selected query item above the
	/// results of the search. Console commands reach it through InjectionQueryViewConsoleObject.
	/// </summary>
	public class InjectionQueryConsoleView : UserControl
	{
		private readonly IConsoleEnvironment m_ConsoleEnvironment;
		private readonly Panel m_PanelCriteria;
		private readonly Label m_LabelCriteria;
		private readonly TextBox m_TextCriteria;
		private readonly Button m_ButtonSearch;
		private readonly Button m_ButtonStop;
		private readonly InjectionQueryResultsControl m_ResultsControl;
		private IInjectionQueryDataItem m_QueryDataItem;

		public InjectionQueryConsoleView(IConsoleEnvironment consoleEnvironment)
		{
			m_ConsoleEnvironment = consoleEnvironment;

			m_PanelCriteria = new Panel();
			m_LabelCriteria = new Label();
			m_TextCriteria = new TextBox();
			m_ButtonSearch = new Button();
			m_ButtonStop = new Button();
			m_ResultsControl = new InjectionQueryResultsControl();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(InjectionQueryConsoleView));
			SuspendLayout();

			m_LabelCriteria.Name = "m_LabelCriteria";
			resources.ApplyResources(m_LabelCriteria, "m_LabelCriteria");
			m_TextCriteria.Name = "m_TextCriteria";
			resources.ApplyResources(m_TextCriteria, "m_TextCriteria");
			m_TextCriteria.KeyDown += OnCriteriaKeyDown;
			m_ButtonSearch.Name = "m_ButtonSearch";
			resources.ApplyResources(m_ButtonSearch, "m_ButtonSearch");
			m_ButtonSearch.Click += (sender, e) => StartSearch();
			m_ButtonStop.Name = "m_ButtonStop";
			resources.ApplyResources(m_ButtonStop, "m_ButtonStop");
			m_ButtonStop.Enabled = false;
			m_ButtonStop.Click += (sender, e) => m_ResultsControl.StopSearch();
			m_PanelCriteria.Name = "m_PanelCriteria";
			m_PanelCriteria.Controls.Add(m_LabelCriteria);
			m_PanelCriteria.Controls.Add(m_TextCriteria);
			m_PanelCriteria.Controls.Add(m_ButtonSearch);
			m_PanelCriteria.Controls.Add(m_ButtonStop);
			resources.ApplyResources(m_PanelCriteria, "m_PanelCriteria");

			m_ResultsControl.Name = "m_ResultsControl";
			m_ResultsControl.Dock = DockStyle.Fill;
			m_ResultsControl.ConsoleEnvironment = consoleEnvironment;
			m_ResultsControl.SearchStarted += (sender, e) => { m_ButtonSearch.Enabled = false; m_ButtonStop.Enabled = true; };
			m_ResultsControl.SearchFinished += (sender, e) => { m_ButtonSearch.Enabled = true; m_ButtonStop.Enabled = false; };

			Controls.Add(m_ResultsControl);
			Controls.Add(m_PanelCriteria);
			Name = "InjectionQueryConsoleView";
			resources.ApplyResources(this, "$this");
			ResumeLayout(false);

			QueryDataItem = consoleEnvironment == null ? null : consoleEnvironment.SelectedDataItem as IInjectionQueryDataItem;
		}

		/// <summary>The query shown; its criteria fill the criteria panel and its layout the results.</summary>
		public IInjectionQueryDataItem QueryDataItem
		{
			get { return m_QueryDataItem; }
			set
			{
				if (m_QueryDataItem != null)
					m_ResultsControl.SaveViewLayout();
				m_QueryDataItem = value;
				m_ResultsControl.SearchedDataVault = value == null ? null : value.DataSource;
				m_ResultsControl.QueryDataItem = value;
				m_TextCriteria.Text = value == null || value.QuickSearch == null ? string.Empty : value.QuickSearch.ToString();
				m_PanelCriteria.Visible = m_ResultsControl.ViewLayout == null || !m_ResultsControl.ViewLayout.QuickSearchCriteriaCollapsed;
			}
		}

		public InjectionQueryResultsControl ResultsControl { get { return m_ResultsControl; } }

		/// <summary>Searches the query's data vault with the criteria typed (or the query's own).</summary>
		public void StartSearch()
		{
			if (m_QueryDataItem == null || m_QueryDataItem.DataSource == null)
				return;
			m_QueryDataItem.QuickSearch = InjectionQueryDataModel.Parse(m_TextCriteria.Text);
			m_ResultsControl.StartSearch(m_QueryDataItem.DataSource.Url, m_QueryDataItem.QuickSearch, m_QueryDataItem.ComputedCriteria);
		}

		private void OnCriteriaKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				e.Handled = true;
				StartSearch();
			}
		}

		#region Console commands

		// Query results are read-only copies: they can be copied, never cut, pasted, deleted or renamed.
		public bool CanCopy { get { return SelectedInjectionUris.Any(); } }
		public bool CanCut { get { return false; } }
		public bool CanPaste { get { return false; } }
		public bool CanDelete { get { return false; } }
		public bool CanRename { get { return false; } }

		/// <summary>Copies the selected injections' URLs to the clipboard, one per line.</summary>
		public void CopyAssociatedItems()
		{
			var uris = SelectedInjectionUris.ToList();
			if (uris.Count > 0)
				Clipboard.SetText(string.Join(Environment.NewLine, uris.Select(uri => uri.ToString())));
		}

		public void CutAssociatedItems() { }
		public void DeleteAssociatedItems() { }
		public void RenameAssociatedItem() { }

		/// <summary>Keeps the grid's layout in the query item.</summary>
		public void SaveAs()
		{
			m_ResultsControl.SaveViewLayout();
		}

		/// <summary>Moves the focus back from the results to the criteria; false when it already is there.</summary>
		public bool SelectPreviousPane()
		{
			if (!m_ResultsControl.ContainsFocus || !m_PanelCriteria.Visible)
				return false;
			m_TextCriteria.Focus();
			return true;
		}

		/// <summary>Moves the focus on from the criteria to the results; false when it already is there.</summary>
		public bool SelectNextPane()
		{
			if (m_ResultsControl.ContainsFocus)
				return false;
			m_ResultsControl.Focus();
			return true;
		}

		public void SelectFirstPane()
		{
			if (m_PanelCriteria.Visible)
				m_TextCriteria.Focus();
			else
				m_ResultsControl.Focus();
		}

		public void SelectLastPane() { m_ResultsControl.Focus(); }

		public void ShowQueryProperties()
		{
			if (m_QueryDataItem != null)
				InjectionQueryViewHelper.ShowQueryProperties(this, m_QueryDataItem,
					m_ResultsControl.GetEvaluatedChannelNames(), m_ResultsControl.GetNotEvaluatedChannelNames());
		}

		public IEnumerable<Uri> SelectedInjectionUris { get { return m_ResultsControl.SelectedInjectionUris; } }

		/// <summary>All injections shown by the query, selected or not.</summary>
		internal IEnumerable<Uri> InjectionUris { get { return m_ResultsControl.GetInjectionUris(); } }

		/// <summary>The query item itself, then the selected injections.</summary>
		public IEnumerable<Uri> SelectedItemUris
		{
			get
			{
				var uris = new List<Uri>();
				if (m_QueryDataItem != null)
					uris.Add(m_QueryDataItem.Url);
				uris.AddRange(SelectedInjectionUris);
				return uris;
			}
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_ResultsControl.StopSearch();
				if (m_QueryDataItem != null)
					m_ResultsControl.SaveViewLayout();
			}
			base.Dispose(disposing);
		}
	}
}
