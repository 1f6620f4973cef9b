using System.ComponentModel;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Common.Controls
{
    /// <summary>The background panel of a dialog, painted with the dialog's gradient.</summary>
    public class FormBackgroundPanel : GradientPanel
    {
        public FormBackgroundPanel() { }

        public FormBackgroundPanel(IContainer container)
        {
            container?.Add(this);
        }
    }
}
