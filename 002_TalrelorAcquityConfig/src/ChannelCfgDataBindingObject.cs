using Talrelor.VelnoZa;

namespace Talrelor.Acquity.Config
{
    /// <summary>
    /// Represents channel configuration in data binding.
    /// </summary>
    public class ChannelCfgDataBindingObject
    {
        /// <summary>
        /// Channel display name
        /// </summary>
        public string DisplayName
        {
            // Shown as the channel's name in the setup grid.
            get;
            set;
        }

        /// <summary>
        /// Channel dynamic number of Column
        /// </summary>
        public string ChannelActiveMethodElement
        {
            // Kept as text although named as a number; the grid shows and edits it as a string.
            get;
            set;
        }

        /// <summary>
        /// Acquity instrument display name
        /// </summary>
        public string AcquityDisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// Channel type
        /// </summary>
        public AcquityChannelType ChanType { get; set; }

        /// <summary>
        /// Signal factor
        /// </summary>
        public double SignalFactor { get; set; }

        /// <summary>
        /// Signal unit
        /// </summary>
        public string Unit
        {
            // Unit text is free-form and not checked against the signal type.
            get;
            set;
        }

        /// <summary>
        /// Minimum of control value
        /// </summary>
        public double Minimum
        {
            // Minimum and maximum are stored as entered; nothing here enforces that the minimum is
            // below the maximum or that signs match.
            get;
            set;
        }

        /// <summary>
        /// Maximum of control value
        /// </summary>
        public double Maximum
        {
            get;
            set;
        }

        /// <summary>
        /// Signal type
        /// </summary>
        public SignalType SignalType
        {
            get;
            set;
        }
    }
}
