/*
 * One 3D spectrum package: a retention time with its data points, the X-axis, signal and time
 * units, the acquisition state and an error message.
 */
namespace Brimerel.Chromeleon.Sii.Interfaces
{
    using System.Collections.Generic;
    using Brimerel.Chromeleon.Sdk.Interfaces.RawData;

    public interface ISiiSignal3DDataPackage
    {
        double RetentionTime { get; }

        IEnumerable<IDataPoint> DataPoints { get; }

        string XAxisUnit { get; }

        string SignalUnit { get; }

        string TimeUnit { get; }

        SiiSignalState State { get; }

        string ErrorMessage { get; }
    }
}
