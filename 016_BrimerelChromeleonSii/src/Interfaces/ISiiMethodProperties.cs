/*
 * Summarizes a method's acquisition: its 2D and 3D channel lists and the method's overall start
 * and stop times.
 */
namespace Brimerel.Chromeleon.Sii.Interfaces
{
    using System;
    using System.Collections.Generic;

    public interface ISiiMethodProperties
    {
        List<ISiiMethodChannel2DProperties> Channels2D { get; }

        List<ISiiMethodChannel3DProperties> Channels3D { get; }
        
        TimeSpan StartTime { get; }

        TimeSpan StopTime { get; }
    }
}
