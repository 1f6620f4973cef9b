using System;
using Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    /// <summary>
    /// Represents the option node change event argument.
    /// </summary>
    public class OptionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets config node of option that is changed.
        /// </summary>
        /// <value>
        /// The config node.
        /// </value>
        public ConfigNode ConfigNode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating whether [new option].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [new option]; otherwise, <c>false</c>.
        /// </value>
        public bool NewOption
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OptionChangedEventArgs"/> class.
        /// </summary>
        /// <param name="configNode">The config node.</param>
        /// <param name="newOption">The new option.</param>
        public OptionChangedEventArgs(ConfigNode configNode, bool newOption)
        {
            ConfigNode = configNode;
            NewOption = newOption;
        }
    }
}
