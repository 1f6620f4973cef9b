/*
 * Adds a start time and a stop time to 3D channel properties, for channels defined by a method.
 */
namespace Brimerel.Chromeleon.Sii.Interfaces
{
    using System;

    public interface ISiiMethodChannel3DProperties : ISiiChannel3DProperties
    {
        TimeSpan StartTime { get; }

        TimeSpan StopTime { get; }
    }
}
