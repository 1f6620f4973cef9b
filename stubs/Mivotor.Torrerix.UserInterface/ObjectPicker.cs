// Stand-in for the client's object picker: a dialog listing the items the host registered (name and
// URL) of the filtered item types; the picked items' URLs are the result.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.Data;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ObjectPicker
{
    public enum ObjectPickerView { List, Details, Tree }
    /// <summary>Uri: pick listed items only; UriAndBrowsing: also name a new item in the folder of InitialUrl.</summary>
    public enum PickMode { Uri, UriAndBrowsing }

    public class ObjectPickerDialog : Form
    {
        private readonly ListBox m_List = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended };
        private readonly Button m_PickButton = new Button { Text = "Pick", DialogResult = DialogResult.OK, AutoSize = true };
        private readonly HashSet<ItemTypeId> m_Filters = new HashSet<ItemTypeId>();

        /// <summary>The items the host offers: type, name and URL.</summary>
        public static IList<Tuple<ItemTypeId, string, Uri>> AvailableItems { get; } = new List<Tuple<ItemTypeId, string, Uri>>();

        public ObjectPickerDialog()
        {
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(m_PickButton);
            Controls.Add(m_List);
            Controls.Add(buttons);
            AcceptButton = m_PickButton;
            CancelButton = cancel;
            Width = 400;
            Height = 300;
            m_List.DisplayMember = "Item2";
            Controls.Add(m_Name);
        }

        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public string PickButtonText
        {
            get { return m_PickButton.Text; }
            set { m_PickButton.Text = value; }
        }

        public ObjectPickerView DefaultView { get; set; }
        public PickMode PickMode { get; set; }
        /// <summary>The name offered for a new item (UriAndBrowsing).</summary>
        public string InitialName { get { return m_Name.Text; } set { m_Name.Text = value; } }
        /// <summary>An item in the folder the dialog starts in.</summary>
        public Uri InitialUrl { get; set; }
        /// <summary>Ask before an existing item is picked for a new one; kept, the host asks.</summary>
        public bool OverwritePrompt { get; set; }
        private readonly TextBox m_Name = new TextBox { Dock = DockStyle.Bottom };

        public void AddFilter(ItemTypeId typeId)
        {
            m_Filters.Add(typeId);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            foreach (var item in AvailableItems.Where(i => m_Filters.Count == 0 || m_Filters.Contains(i.Item1)))
                m_List.Items.Add(item);
        }

        public IList<Uri> SelectedUrls
        {
            get
            {
                var picked = m_List.SelectedItems.Cast<Tuple<ItemTypeId, string, Uri>>().Select(i => i.Item3).ToList();
                // With nothing picked, a named new item goes into the folder of InitialUrl.
                if (picked.Count == 0 && PickMode == PickMode.UriAndBrowsing && InitialUrl != null && !string.IsNullOrWhiteSpace(m_Name.Text))
                {
                    string folder = InitialUrl.GetLeftPart(UriPartial.Path).TrimEnd('/');
                    picked.Add(new Uri(folder.Substring(0, folder.LastIndexOf('/') + 1) + Uri.EscapeDataString(m_Name.Text.Trim())));
                }
                return picked;
            }
        }
    }
}
