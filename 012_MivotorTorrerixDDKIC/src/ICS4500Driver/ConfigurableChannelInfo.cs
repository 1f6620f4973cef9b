/*
 * Bundles what is known about one configurable channel: its name, an enum type, a command id, its
 * config nodes and whether it may be configured. The constructor fills only those five, leaving
 * the rest to be set later.
 */
using System;
using System.Collections.Generic;
using Chrom = Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    /// <summary>
    /// This is a helper class for configuration.
    /// </summary>
    class ConfigurableChannelInfo
    {
        #region Public Methods

        /// <summary>
        /// The given list is stored by reference, so later changes to it also show through
        /// ConfigNodes.
        /// </summary>
        public ConfigurableChannelInfo(string name, Type type, CommandId commandId, List<ConfigNode> configNode, bool configurable)
        {
            Name = name;
            EnumType = type;
            CommandId = commandId;
            ConfigNodes = configNode;
            Configurable = configurable;
        }

        #endregion

        #region Properties

        internal string Name { get; set; }
        internal Type EnumType { get; set; }
        /// <summary>
        /// Data, ConfigurableState and Property are not set by the constructor, so they start as
        /// zero, the enum's default value and null.
        /// </summary>
        internal short Data { get; set; }
        internal CommandId CommandId { get; set; }
        internal List<ConfigNode> ConfigNodes { get; set; }
        internal ConfigurableState ConfigurableState { get; set; }
        internal Chrom.IProperty Property { get; set; }
        internal bool Configurable { get; set; }

        #endregion
    }
}
