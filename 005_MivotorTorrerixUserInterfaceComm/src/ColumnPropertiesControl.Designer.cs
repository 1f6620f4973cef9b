using Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.TypeControls;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
    partial class ColumnPropertiesControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private CardLayout m_CardLayout;

        private System.Windows.Forms.Panel panelContainer;
        private TypeNumericControl m_TypeNumericControl;
        private TabControlAdv m_TabControl;
        private TabPageAdv m_TabPageFormat;
        private TabPageAdv m_TabPageType;
        private TypeStringControl m_TypeStringControl;
        private Mivotor.Common.Controls.SeparatorLine separatorLineFont;
        private Mivotor.Common.Controls.SmartFontControl m_SmartFontControl;
        private ButtonAdv m_ButtonNext;
        private ButtonAdv m_ButtonPrevious;
        private Mivotor.Common.Controls.SeparatorLine separatorLineHorizontalAlignment;
        private ToolStripEx m_ToolStripEx;
        private ToolStripPanelItem m_ToolStripPanelItem;
        private System.Windows.Forms.ToolStripButton m_ToolStripButtonLeft;
        private System.Windows.Forms.ToolStripButton m_ToolStripButtonCenter;
        private System.Windows.Forms.ToolStripButton m_ToolStripButtonRight;

        private CustomVariableManager.CustomVariableControl m_CustomVariableControl;
        private TabPageAdv m_TabPageReportVariable;
        private System.Windows.Forms.Panel m_ReportPanel;
        private ButtonAdv buttonAdv1;
        private ButtonAdv buttonAdv2;
        private System.Windows.Forms.Panel panel1;
        private Summary.StatisticsControl m_StatisticsControl;
        private CardLayout m_ReportCardLayout;
        private TabPageAdv m_TabPageStatistics;
        private System.Windows.Forms.Panel m_StatisticsPanel;
    }
}
