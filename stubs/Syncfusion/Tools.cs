// Stand-in for the Syncfusion tool strip (Syncfusion.Windows.Forms.Tools): a plain ToolStrip with
// the Office look settings kept but not drawn.
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public enum LauncherStyle { Office12, Office2007 }
    public enum ToolStripBorderStyle { None, Etched, StaticEdge }

    public partial class ToolStripEx : ToolStrip
    {
        public enum ColorScheme { Office2007Blue, Blue, Silver, Black, Managed }

        public Image Image { get; set; }
        public LauncherStyle LauncherStyle { get; set; }
        public bool Office12Mode { get; set; }
        public ColorScheme OfficeColorScheme { get; set; }
        public bool ShowLauncher { get; set; }
        public bool ShowCaption { get; set; }
        public ToolStripBorderStyle BorderStyle { get; set; }
    }
}
