/*
 * Builds the name and signal range reported for a 3D channel from an SDK channel. A null channel
 * leaves the name null and the range open.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Chromeleon.Sii.Interfaces;

namespace Brimerel.Chromeleon.Sii.Implementation
{
    /// <summary>
    /// Name and signal range of a 3D channel; the range is open unless the signal property is numeric.
    /// </summary>
    internal class Channel3DProperties : ISiiChannel3DProperties
    {
        public Channel3DProperties(IChannel channel)
        {
            // Start from the widest double range, so a null channel or a non-numeric signal
            // property still gives a usable, unbounded range.
            MinimumSignalValue = double.MinValue;
            MaximumSignalValue = double.MaxValue;
            if (channel != null)
            {
                Name = channel.Name;
                var numericProperty = channel.SignalProperty as INumericProperty;
                if (numericProperty != null)
                {
                    // Only a numeric signal property carries bounds, and its CmType range replaces
                    // both defaults together.
                    MinimumSignalValue = numericProperty.CmType.Range.Minimum;
                    MaximumSignalValue = numericProperty.CmType.Range.Maximum;
                }
            }
        }

        public string Name { get; protected set; }

        public double MinimumSignalValue { get; protected set; }

        public double MaximumSignalValue { get; protected set; }

        public override string ToString()
        {
            return string.Format("3D Channel {0}, Range = {1}..{2}", Name, MinimumSignalValue, MaximumSignalValue);
        }
    }
}
