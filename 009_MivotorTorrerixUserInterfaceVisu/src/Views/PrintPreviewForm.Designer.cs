#pragma warning disable format

using System.ComponentModel;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Views
{
    partial class PrintPreviewForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintPreviewForm));
            this.toolStripEx1 = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripButtonPreviousPage = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonNextPage = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripDropDownButtonZoom = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripMenuItemZoom25 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemZoom50 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemZoom75 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemZoom100 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemZoom125 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemZoom150 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemZoom175 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemZoom200 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonPrint = new System.Windows.Forms.ToolStripButton();
            this.electronicReportPreviewControl1 = new Mivotor.Torrerix.UserInterface.VisualComponents.BatchReporting.Previewing.InjectionPrintPreviewControl();
            this.toolStripEx1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripEx1
            // 
            this.toolStripEx1.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripEx1.Image = null;
            this.toolStripEx1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonPreviousPage,
            this.toolStripButtonNextPage,
            this.toolStripSeparator1,
            this.toolStripDropDownButtonZoom,
            this.toolStripSeparator2,
            this.toolStripButtonPrint});
            this.toolStripEx1.LauncherStyle = Syncfusion.Windows.Forms.Tools.LauncherStyle.Office12;
            resources.ApplyResources(this.toolStripEx1, "toolStripEx1");
            this.toolStripEx1.Name = "toolStripEx1";
            this.toolStripEx1.Office12Mode = false;
            this.toolStripEx1.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Office2007Blue;
            this.toolStripEx1.ShowLauncher = true;
            // 
            // toolStripButtonPreviousPage
            // 
            this.toolStripButtonPreviousPage.Image = global::Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Properties.Resources.PreviousPage_16x16;
            resources.ApplyResources(this.toolStripButtonPreviousPage, "toolStripButtonPreviousPage");
            this.toolStripButtonPreviousPage.Name = "toolStripButtonPreviousPage";
            this.toolStripButtonPreviousPage.Click += new System.EventHandler(this.OnPageButtonClick);
            // 
            // toolStripButtonNextPage
            // 
            this.toolStripButtonNextPage.Image = global::Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Properties.Resources.NextPage_16x16;
            resources.ApplyResources(this.toolStripButtonNextPage, "toolStripButtonNextPage");
            this.toolStripButtonNextPage.Name = "toolStripButtonNextPage";
            this.toolStripButtonNextPage.Click += new System.EventHandler(this.OnPageButtonClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripDropDownButtonZoom
            // 
            this.toolStripDropDownButtonZoom.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemZoom25,
            this.toolStripMenuItemZoom50,
            this.toolStripMenuItemZoom75,
            this.toolStripMenuItemZoom100,
            this.toolStripMenuItemZoom125,
            this.toolStripMenuItemZoom150,
            this.toolStripMenuItemZoom175,
            this.toolStripMenuItemZoom200});
            this.toolStripDropDownButtonZoom.Image = global::Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Properties.Resources.ZoomTool_16x16;
            resources.ApplyResources(this.toolStripDropDownButtonZoom, "toolStripDropDownButtonZoom");
            this.toolStripDropDownButtonZoom.Name = "toolStripDropDownButtonZoom";
            // 
            // toolStripMenuItemZoom25
            // 
            this.toolStripMenuItemZoom25.CheckOnClick = true;
            this.toolStripMenuItemZoom25.Name = "toolStripMenuItemZoom25";
            resources.ApplyResources(this.toolStripMenuItemZoom25, "toolStripMenuItemZoom25");
            this.toolStripMenuItemZoom25.Tag = global::Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Properties.Resources.CenterPrintFooter;
            this.toolStripMenuItemZoom25.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
            // 
            // toolStripMenuItemZoom50
            // 
            this.toolStripMenuItemZoom50.CheckOnClick = true;
            this.toolStripMenuItemZoom50.Name = "toolStripMenuItemZoom50";
            resources.ApplyResources(this.toolStripMenuItemZoom50, "toolStripMenuItemZoom50");
            this.toolStripMenuItemZoom50.Tag = global::Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Properties.Resources.CenterPrintFooter;
            this.toolStripMenuItemZoom50.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
            // 
            // toolStripMenuItemZoom75
            // 
            this.toolStripMenuItemZoom75.CheckOnClick = true;
            this.toolStripMenuItemZoom75.Name = "toolStripMenuItemZoom75";
            resources.ApplyResources(this.toolStripMenuItemZoom75, "toolStripMenuItemZoom75");
            this.toolStripMenuItemZoom75.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
            // 
            // toolStripMenuItemZoom100
            // 
            this.toolStripMenuItemZoom100.CheckOnClick = true;
            this.toolStripMenuItemZoom100.Name = "toolStripMenuItemZoom100";
            resources.ApplyResources(this.toolStripMenuItemZoom100, "toolStripMenuItemZoom100");
            this.toolStripMenuItemZoom100.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
            // 
            // toolStripMenuItemZoom125
            // 
            this.toolStripMenuItemZoom125.CheckOnClick = true;
            this.toolStripMenuItemZoom125.Name = "toolStripMenuItemZoom125";
            resources.ApplyResources(this.toolStripMenuItemZoom125, "toolStripMenuItemZoom125");
            this.toolStripMenuItemZoom125.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
            // 
            // toolStripMenuItemZoom150
            // 
            this.toolStripMenuItemZoom150.CheckOnClick = true;
            this.toolStripMenuItemZoom150.Name = "toolStripMenuItemZoom150";
            resources.ApplyResources(this.toolStripMenuItemZoom150, "toolStripMenuItemZoom150");
            this.toolStripMenuItemZoom150.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
            // 
            // toolStripMenuItemZoom175
            // 
            this.toolStripMenuItemZoom175.CheckOnClick = true;
            this.toolStripMenuItemZoom175.Name = "toolStripMenuItemZoom175";
            resources.ApplyResources(this.toolStripMenuItemZoom175, "toolStripMenuItemZoom175");
            this.toolStripMenuItemZoom175.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
            // 
            // toolStripMenuItemZoom200
            // 
            this.toolStripMenuItemZoom200.CheckOnClick = true;
            this.toolStripMenuItemZoom200.Name = "toolStripMenuItemZoom200";
            resources.ApplyResources(this.toolStripMenuItemZoom200, "toolStripMenuItemZoom200");
            this.toolStripMenuItemZoom200.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripButtonPrint
            // 
            this.toolStripButtonPrint.Image = global::Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Properties.Resources.Print_16x16;
            resources.ApplyResources(this.toolStripButtonPrint, "toolStripButtonPrint");
            this.toolStripButtonPrint.Name = "toolStripButtonPrint";
            this.toolStripButtonPrint.Click += new System.EventHandler(this.OnPrintButtonClick);
            // 
            // electronicReportPreviewControl1
            // 
            this.electronicReportPreviewControl1.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.electronicReportPreviewControl1, "electronicReportPreviewControl1");
            this.electronicReportPreviewControl1.Name = "electronicReportPreviewControl1";
            // 
            // PrintPreviewForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.electronicReportPreviewControl1);
            this.Controls.Add(this.toolStripEx1);
            this.Name = "PrintPreviewForm";
            this.ShowIcon = false;
            this.toolStripEx1.ResumeLayout(false);
            this.toolStripEx1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Mivotor.Torrerix.UserInterface.VisualComponents.BatchReporting.Previewing.InjectionPrintPreviewControl electronicReportPreviewControl1;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripEx1;
        private System.Windows.Forms.ToolStripButton toolStripButtonPreviousPage;
        private System.Windows.Forms.ToolStripButton toolStripButtonNextPage;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripButtonPrint;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButtonZoom;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemZoom25;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemZoom50;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemZoom75;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemZoom100;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemZoom125;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemZoom150;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemZoom175;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemZoom200;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    }
}
