using Talrelor.VelnoZa;

namespace Talrelor.Acquity.Config
{
    /// <summary>
    /// Signal type bound to ComboBoxColumn
    /// </summary>
    public class ItemForComboBoxColumnSignalType
    {
        /// <summary>
        /// Member signal type
        /// </summary>
        public SignalType MyType { get; set; }

        /// <summary>
        /// Member description
        /// </summary>
        public string ToShow { get; set; }
    }
}
