/*
 * One batch of 2D signal data: data points with their signal and time units, the acquisition
 * state, and an error message.
 */
namespace Brimerel.Chromeleon.Sii.Interfaces
{
    using System.Collections.Generic;
    using Brimerel.Chromeleon.Sdk.Interfaces.RawData;

    public interface ISiiSignal2DDataPackage
    {
        IEnumerable<IDataPoint> DataPoints { get; }

        string SignalUnit { get; }

        string TimeUnit { get; }

        SiiSignalState State { get; }

        string ErrorMessage { get; }
    }
}
