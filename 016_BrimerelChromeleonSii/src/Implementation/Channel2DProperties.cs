using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Chromeleon.Sii.Interfaces;

namespace Brimerel.Chromeleon.Sii.Implementation
{
  internal class Channel2DProperties : ISiiChannel2DProperties
  {
    /// <summary>
    /// Empty strings and an unbounded range, so callers can format or compare without null checks.
    /// </summary>
    public Channel2DProperties()
    {
      Name = string.Empty;
      ChannelType = SiiChannelType.Unknown;
      Unit = string.Empty;
      Digits = null;
      MinimumSignalValue = double.MinValue;
      MaximumSignalValue = double.MaxValue;
    }

    /// <summary>
    /// A null channel leaves every property at its type default: null name and unit, Unknown type,
    /// and both range bounds at 0.
    /// </summary>
    public Channel2DProperties(IChannel channel)
    {
      if (channel != null)
      {
        Name = channel.Name;
        // Only Diagnostic and Evaluation map across; any other evaluation type becomes Unknown.
        switch (channel.EvaluationType)
        {
          case ChannelEvaluationType.Diagnostic:
            ChannelType = SiiChannelType.Diagnostic;
            break;
          case ChannelEvaluationType.Evaluation:
            ChannelType = SiiChannelType.Evaluation;
            break;
          default:
            ChannelType = SiiChannelType.Unknown;
            break;
        }

        // Unit, digits and range come only from a numeric signal property; any other kind falls
        // through to the open defaults below.
        var numericProperty = channel.SignalProperty as INumericProperty;
        if (numericProperty != null)
        {
          var type = numericProperty.CmType;
          Unit = type.Unit;
          Digits = type.Digits;
          MinimumSignalValue = type.Range.Minimum;
          MaximumSignalValue = type.Range.Maximum;
          // Return here so the numeric values are not overwritten by the open defaults that
          // follow.
          return;
        }

        // The range spans every double, so no signal value is ever outside it and no unit or
        // precision is claimed.
        Digits = null;
        Unit = string.Empty;
        MinimumSignalValue = double.MinValue;
        MaximumSignalValue = double.MaxValue;
      }
    }
    #region Implementation of ISiiChannel2DProperties

    /// <summary>
    /// Gets or sets the channel name.
    /// </summary>
    /// <value>
    /// The channel name.
    /// </value>
    public string Name { get; protected set; }

    /// <summary>
    /// Gets or sets the type of the channel.
    /// </summary>
    /// <value>
    /// The type of the channel.
    /// </value>
    public SiiChannelType ChannelType { get; protected set; }

    /// <summary>
    /// Gets or sets the unit of the channel value.
    /// </summary>
    /// <value>
    /// The unit of the channel value.
    /// </value>
    public string Unit { get; protected set; }

    /// <summary>
    /// Gets or sets the number of decimal digits.
    /// </summary>
    /// <value>
    /// The number of decimal digits.
    /// </value>
    public int? Digits { get; protected set; }

    /// <summary>
    /// Gets or sets the minimum signal value.
    /// </summary>
    /// <value>
    /// The minimum signal value.
    /// </value>
    public double MinimumSignalValue { get; protected set; }

    /// <summary>
    /// Gets or sets the maximum signal value.
    /// </summary>
    /// <value>
    /// The maximum signal value.
    /// </value>
    public double MaximumSignalValue { get; protected set; }

    #endregion

    public override string ToString()
    {
      return string.Format(
        "2D Channel {0}, ChannelType = {1}, Range = {2}..{3}, Digits={4}, Unit={5}",
        Name,
        ChannelType,
        MinimumSignalValue,
        MaximumSignalValue,
        Digits,
        Unit);
    }
  }
}
