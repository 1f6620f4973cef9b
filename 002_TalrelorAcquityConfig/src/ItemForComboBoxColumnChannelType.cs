using Talrelor.VelnoZa;

using CommonResource = Talrelor.Acquity.Config.Properties.Resources;

namespace Talrelor.Acquity.Config
{
    /// <summary>
    /// Channel type bound to ComboBoxColumn
    /// </summary>
    public class ItemForComboBoxColumnChannelType
    {
        /// <summary>
        /// Member channel type
        /// </summary>
        public AcquityChannelType MyType { get; set; }

        /// <summary>
        /// Member description
        /// </summary>
        public string ToShow { get; set; }
    }
}
