/*
 * Adds a start time and a stop time to 2D channel properties, for channels defined by a method.
 */
namespace Brimerel.Chromeleon.Sii.Interfaces
{
    using System;

    public interface ISiiMethodChannel2DProperties : ISiiChannel2DProperties
    {
        TimeSpan StartTime { get; }

        TimeSpan StopTime { get; }
    }
}
