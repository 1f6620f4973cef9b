/*
 * Holds one power-supply channel's settings, copied from the constructor into properties that only
 * the class itself can set. The two maximum limits are derived from the first entry of the
 * configuration list.
 */
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.ICS4500Config;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    internal class PowerSupplyChannelInfo
    {
        public PowerSupplyChannelInfo(string deviceName, float currentLimit, float voltageLimit, ChannelConfiguration channelConfiguration, IList<ChannelConfiguration> channelConfigurationList, ConstantType powerSupplyType, IDictionary<PowerSupplyChannel.CommandKey, CommandData> commandKeys)
        {
            DeviceName = deviceName;
            CurrentLimit = currentLimit;
            VoltageLimit = voltageLimit;
            ChannelConfiguration = channelConfiguration;
            ChannelConfigurationList = channelConfigurationList;
            PowerSupplyType = powerSupplyType;
            CommandsData = commandKeys;
            // The first configuration entry, cast to int, selects the limit set: a positive value
            // gives the PS22 maxima, and zero or a negative value gives the PS21 maxima. An empty
            // list makes the indexer throw. The same test is repeated on the next line for the
            // voltage maximum.
            CurrentLimitMaximum = (int)channelConfigurationList[0] > 0 ? Definitions.PS22PowerSupplyChannelCurrentLimitMax : Definitions.PS21PowerSupplyChannelCurrentLimitMax;
            VoltageLimitMaximum = (int)channelConfigurationList[0] > 0 ? Definitions.PS22PowerSupplyChannelVoltageLimitMax : Definitions.PS21PowerSupplyChannelVoltageLimitMax;
        }

        public float CurrentLimitMaximum { get; private set; }

        public float VoltageLimitMaximum { get; private set; }

        public string DeviceName { get; private set; }

        public float CurrentLimit { get; private set; }

        public float VoltageLimit { get; private set; }

        public ChannelConfiguration ChannelConfiguration { get; private set; }

        public IList<ChannelConfiguration> ChannelConfigurationList { get; private set; }

        public ConstantType PowerSupplyType { get; private set; }

        public IDictionary<PowerSupplyChannel.CommandKey, CommandData> CommandsData { get; private set; }
    }
}
