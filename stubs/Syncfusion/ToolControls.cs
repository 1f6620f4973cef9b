// Stand-in for the Syncfusion tool controls (Syncfusion.Windows.Forms.Tools) the dialogs use: a card
// layout that shows only the selected card, tabs whose pages really hide, a grouped tool strip item,
// numeric and combo boxes, and a gradient panel, on plain Windows Forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Drawing;

namespace Syncfusion.Windows.Forms.Tools
{
    /// <summary>
    /// Plain Windows Forms controls and a component carry Syncfusion's look settings (themes,
    /// visual styles, colours, renderer type) as properties that nothing here reads, so, unlike
    /// Syncfusion's controls, which draw Office and Metro themes, these draw as standard Windows
    /// Forms controls; only GradientPanel applies a look setting, as a plain background colour.
    /// </summary>
    public enum ButtonTypes { Normal, LeftNavigationButton, RightNavigationButton, Browse }
    public enum Theme { Default, Office2007, Metro }

    /// <summary>Renderer type named by TabControlAdv.TabStyle; the stand-in draws standard tabs.</summary>
    public class TabRendererOffice2007 { }

    /// <summary>Shows one of its controls at a time: the control whose card name is the selected card.</summary>
    public class CardLayout : Component, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }

        private readonly Dictionary<Control, string> m_Cards = new Dictionary<Control, string>();
        private string m_SelectedCard;

        public CardLayout(IContainer container) { container?.Add(this); }

        public Control ContainerControl { get; set; }
        public bool AutoLayout { get; set; }

        public string SelectedCard
        {
            get { return m_SelectedCard; }
            set
            {
                m_SelectedCard = value;
                foreach (KeyValuePair<Control, string> card in m_Cards)
                {
                    card.Key.Visible = card.Value == value;
                    if (card.Value == value) card.Key.Dock = DockStyle.Fill;
                }
            }
        }

        public void SetCardName(Control control, string name)
        {
            m_Cards[control] = name;
            if (m_SelectedCard != null) control.Visible = name == m_SelectedCard;
        }

        public void SetMinimumSize(Control control, Size size) { control.MinimumSize = size; }
        public void SetPreferredSize(Control control, Size size) { control.Size = size; }
    }

    public class TabControlAdv : TabControl, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }

        public bool ThemesEnabled { get; set; }
        public Type TabStyle { get; set; }
        public Color TabPanelBackColor { get; set; }
        public Color InactiveTabColor { get; set; }
    }

    /// <summary>A tab page that leaves its tab control while TabVisible is false and comes back at its place.</summary>
    public class TabPageAdv : TabPage
    {
        private TabControl m_Owner;
        private int m_Index;
        private bool m_TabVisible = true;

        public bool ThemesEnabled { get; set; }
        public Image Image { get; set; }
        public Size ImageSize { get; set; }
        public bool ShowCloseButton { get; set; }

        public bool TabEnabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        public bool TabVisible
        {
            get { return m_TabVisible; }
            set
            {
                if (m_TabVisible == value) return;
                m_TabVisible = value;
                if (!value)
                {
                    m_Owner = Parent as TabControl;
                    if (m_Owner == null) return;
                    m_Index = m_Owner.TabPages.IndexOf(this);
                    m_Owner.TabPages.Remove(this);
                }
                else if (m_Owner != null && Parent == null)
                {
                    m_Owner.TabPages.Insert(Math.Min(m_Index, m_Owner.TabPages.Count), this);
                }
            }
        }
    }

    /// <summary>A tool strip item holding a group of buttons.</summary>
    public class ToolStripPanelItem : ToolStripControlHost
    {
        public ToolStripPanelItem() : base(new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.None, AutoSize = true }) { }

        public ToolStripItemCollection Items { get { return ((ToolStrip)Control).Items; } }
        public bool GroupedButtons { get; set; }
        public int RowCount { get; set; }
        public bool Transparent { get; set; }
    }

    public class NumericUpDownExt : NumericUpDown
    {
        public VisualStyle VisualStyle { get; set; }
        public Color BorderColor { get; set; }
    }

    public class ComboBoxAdv : ComboBox, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }

        public VisualStyle Style { get; set; }
        public Office2007Theme Office2007ColorTheme { get; set; }
        public Color MetroColor { get; set; }
    }

    public class GradientPanel : Panel, ISupportInitialize
    {
        public Border3DStyle Border3DStyle { get; set; }
        public Office2007Theme Office2007ColorSchema { get; set; }

        private BrushInfo m_BackgroundColor;

        public BrushInfo BackgroundColor
        {
            get { return m_BackgroundColor; }
            set
            {
                m_BackgroundColor = value;
                if (value != null) BackColor = value.BackColor;
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
