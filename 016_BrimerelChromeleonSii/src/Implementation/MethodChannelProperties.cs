/*
 * Adds a method's recording window to the 2D and 3D channel descriptions. Each class passes the
 * SDK channel to its base, which sets the name and signal range, and then keeps the start and stop
 * times that Parser.GetMethodProperties works out from the AcqOn and AcqOff steps.
 */
using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Chromeleon.Sii.Interfaces;

namespace Brimerel.Chromeleon.Sii.Implementation
{
    /// <summary>
    /// A 2D channel recorded by a method between StartTime and StopTime.
    /// </summary>
    internal class MethodChannel2DProperties : Channel2DProperties, ISiiMethodChannel2DProperties
    {
        public MethodChannel2DProperties(IChannel channel, TimeSpan startTime, TimeSpan stopTime)
            : base(channel)
        {
            StartTime = startTime;
            StopTime = stopTime;
        }

        public TimeSpan StartTime { get; private set; }

        public TimeSpan StopTime { get; private set; }

        public override string ToString()
        {
            // The mm\\:ss format prints only the minutes and seconds parts of the span and drops
            // hours, so a StopTime of 1 h 5 min 30 s prints as 05:30.
            return string.Format("{0}, Time = {1:mm\\:ss} .. {2:mm\\:ss}", base.ToString(), StartTime, StopTime);
        }
    }

    /// <summary>
    /// A 3D channel recorded by a method between StartTime and StopTime.
    /// </summary>
    internal class MethodChannel3DProperties : Channel3DProperties, ISiiMethodChannel3DProperties
    {
        public MethodChannel3DProperties(IChannel channel, TimeSpan startTime, TimeSpan stopTime)
            : base(channel)
        {
            StartTime = startTime;
            StopTime = stopTime;
        }

        public TimeSpan StartTime { get; private set; }

        public TimeSpan StopTime { get; private set; }

        public override string ToString()
        {
            // Uses the same format as the 2D class; the base part supplies the name and the signal
            // range.
            return string.Format("{0}, Time = {1:mm\\:ss} .. {2:mm\\:ss}", base.ToString(), StartTime, StopTime);
        }
    }
}
