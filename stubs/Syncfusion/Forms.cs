// Stand-in for the Syncfusion Windows Forms base types (Syncfusion.Windows.Forms, Syncfusion.Drawing):
// a plain Form and Button that keep the Office look settings without drawing them.
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Drawing
{
    public enum GradientStyle { None, Horizontal, Vertical, ForwardDiagonal, BackwardDiagonal }

    /// <summary>A background brush: a gradient of two colours; the stand-in paints the first.</summary>
    public partial class BrushInfo
    {
        public BrushInfo(GradientStyle style, Color color1, Color color2)
        {
            BackColor = color1;
        }

        public Color BackColor { get; }
    }
}

namespace Syncfusion.Windows.Forms
{
    public enum Office2007Theme { Blue, Silver, Black, Managed, Default, Custom }
    public enum VisualStyle { Default, Office2007, Office2007Blue, Office2010, Office2016Colorful, Metro }
    public enum ButtonAppearance { Classic, Office2007, Metro }
    public enum OfficeScrollBars { None, Office2007, Office2010, Metro, Default }
    public enum GridVisualStyles { SystemTheme, Office2007Blue, Office2007Silver, Office2007Black, Metro }
    public enum Office2007ColorScheme { Blue, Silver, Black, Managed }

    /// <summary>The Office 2007 colour tables; the stand-in draws with system colours, so a table only names its theme.</summary>
    public static class Office2007Colors
    {
        public static Office2007Theme GetColorTable(Office2007Theme theme) { return theme; }
    }

    public class Office2007Form : Form { }

    public class ButtonAdv : Button
    {
        public ButtonAppearance Appearance { get; set; }
        public Tools.ButtonTypes ButtonType { get; set; }
        public bool UseVisualStyle { get; set; }
    }
}
