// Stand-in for the Syncfusion wizard (Syncfusion.Windows.Forms.Tools.WizardControl): pages in a
// container, one shown at a time, a banner, and Back / Next / Finish / Cancel / Help buttons that move
// along each page's NextPage and PreviousPage. The wizard starts on its first page.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools.Wizard
{
    public delegate void WizardPageSelectEventHandler(object sender, WizardPageSelectEventArgs e);
}

namespace Syncfusion.Windows.Forms.Tools
{
    public class WizardPageSelectEventArgs : EventArgs { }

    public class WizardContainer : Panel { }

    /// <summary>Where a button sits in the wizard's button row (GridPosX from left to right).</summary>
    public class GridBagConstraints
    {
        public int GridPosX { get; set; }
    }

    public class GridBagLayout : Component, ISupportInitialize
    {
        private readonly Dictionary<Control, GridBagConstraints> m_Constraints = new Dictionary<Control, GridBagConstraints>();

        public Control ContainerControl { get; set; }

        public GridBagConstraints GetConstraintsRef(Control control)
        {
            GridBagConstraints constraints;
            if (!m_Constraints.TryGetValue(control, out constraints))
            {
                constraints = new GridBagConstraints { GridPosX = m_Constraints.Count };
                m_Constraints[control] = constraints;
            }
            return constraints;
        }

        /// <summary>
        /// Initialization does nothing here, and this layout never arranges the controls of
        /// ContainerControl. Syncfusion's GridBagLayout positions the children of its container.
        /// Here the only effect is that WizardControl reads GridPosX to order its button row.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class WizardControlPage : Panel, ISupportInitialize
    {
        public WizardControlPage(IContainer container) { container?.Add(this); }

        public bool BackVisible { get; set; } = true;
        public bool NextVisible { get; set; } = true;
        public bool FinishVisible { get; set; } = true;
        public bool FinishEnabled { get; set; } = true;
        public bool HelpVisible { get; set; } = true;
        public bool FullPage { get; set; }
        public bool CancelOverFinish { get; set; }
        public string LayoutName { get; set; }
        public string Description { get; set; }
        public WizardControlPage NextPage { get; set; }
        public WizardControlPage PreviousPage { get; set; }

        public event EventHandler FinishClick;
        public event EventHandler PageLoad;

        internal void RaiseFinishClick() { FinishClick?.Invoke(this, EventArgs.Empty); }
        internal void RaisePageLoad() { PageLoad?.Invoke(this, EventArgs.Empty); }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class WizardControl : UserControl, ISupportInitialize
    {
        private readonly FlowLayoutPanel m_ButtonRow = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
        private WizardControlPage[] m_Pages = new WizardControlPage[0];
        private WizardControlPage m_SelectedPage;
        private Control m_BannerPanel;
        private WizardContainer m_PageContainer;
        private int m_InitDepth;

        public WizardControl()
        {
            BackButton = new ButtonAdv { Text = "< Back" };
            NextButton = new ButtonAdv { Text = "Next >" };
            FinishButton = new ButtonAdv { Text = "Finish" };
            CancelButton = new ButtonAdv { Text = "Cancel" };
            HelpButton = new ButtonAdv { Text = "Help" };
            Controls.Add(m_ButtonRow);
            foreach (Button button in Buttons)
                GridBagLayout.GetConstraintsRef(button);
            ArrangeButtons();
            BackButton.Click += (sender, e) => { if (m_SelectedPage?.PreviousPage != null) SelectedWizardPage = m_SelectedPage.PreviousPage; };
            NextButton.Click += (sender, e) => MoveNext();
            FinishButton.Click += (sender, e) =>
            {
                m_SelectedPage?.RaiseFinishClick();
                Finish?.Invoke(this, EventArgs.Empty);
            };
            CancelButton.Click += (sender, e) => Cancel?.Invoke(this, EventArgs.Empty);
        }

        public ButtonAdv BackButton { get; }
        public ButtonAdv NextButton { get; }
        public ButtonAdv FinishButton { get; }
        public ButtonAdv CancelButton { get; }
        public ButtonAdv HelpButton { get; }
        public GridBagLayout GridBagLayout { get; } = new GridBagLayout();
        public Image Banner { get; set; }
        public Label Title { get; set; }
        public Label Description { get; set; }
        public Theme Style { get; set; }

        private IEnumerable<Button> Buttons
        {
            get { return new Button[] { BackButton, NextButton, FinishButton, CancelButton, HelpButton }; }
        }

        public Control BannerPanel
        {
            get { return m_BannerPanel; }
            set
            {
                m_BannerPanel = value;
                if (value != null) value.Dock = DockStyle.Top;
            }
        }

        public WizardContainer WizardPageContainer
        {
            get { return m_PageContainer; }
            set
            {
                m_PageContainer = value;
                if (value == null) return;
                value.Dock = DockStyle.Fill;
                value.BringToFront();
            }
        }

        public WizardControlPage[] WizardPages
        {
            get { return m_Pages; }
            set { m_Pages = value ?? new WizardControlPage[0]; }
        }

        public WizardControlPage SelectedPage { get { return m_SelectedPage; } }

        public WizardControlPage SelectedWizardPage
        {
            get { return m_SelectedPage; }
            set
            {
                m_SelectedPage = value;
                if (m_InitDepth > 0 || value == null) return;
                foreach (WizardControlPage page in m_Pages)
                {
                    page.Visible = page == value;
                    if (page == value) page.Dock = DockStyle.Fill;
                }
                BackButton.Visible = value.BackVisible && value.PreviousPage != null;
                NextButton.Visible = value.NextVisible;
                NextButton.Enabled = value.NextPage != null;
                FinishButton.Visible = value.FinishVisible;
                FinishButton.Enabled = value.FinishEnabled;
                HelpButton.Visible = value.HelpVisible;
                if (Description != null && value.Description != null) Description.Text = value.Description;
                value.RaisePageLoad();
                AfterPageSelect?.Invoke(this, new WizardPageSelectEventArgs());
                ArrangeButtons();
            }
        }

        public event EventHandler Finish;
        public event EventHandler Cancel;
        public event EventHandler Next;
        public event Wizard.WizardPageSelectEventHandler AfterPageSelect;

        private void MoveNext()
        {
            if (m_SelectedPage?.NextPage == null) return;
            SelectedWizardPage = m_SelectedPage.NextPage;
            Next?.Invoke(this, EventArgs.Empty);
            ArrangeButtons();
        }

        /// <summary>Puts the buttons in the row in the order of their GridPosX.</summary>
        private void ArrangeButtons()
        {
            m_ButtonRow.Controls.Clear();
            foreach (Button button in Buttons.OrderByDescending(b => GridBagLayout.GetConstraintsRef(b).GridPosX))
                m_ButtonRow.Controls.Add(button);
        }

        public void BeginInit() { m_InitDepth++; }

        /// <summary>After initialization the wizard stands on its first page, whatever page the designer last selected.</summary>
        public void EndInit()
        {
            if (m_InitDepth > 0) m_InitDepth--;
            if (m_InitDepth == 0 && m_Pages.Length > 0) SelectedWizardPage = m_Pages[0];
        }
    }
}
