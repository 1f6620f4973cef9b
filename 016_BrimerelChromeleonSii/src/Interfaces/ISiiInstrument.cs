/*
 * Represents one instrument as a disposable object. It exposes the injection control, 2D and 3D
 * channel descriptions, the underlying SDK instrument, a flag for Smart operation support, and an
 * event for audit-trail messages.
 */
namespace Brimerel.Chromeleon.Sii.Interfaces
{
    using System;
    using System.Collections.Generic;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;

    public interface ISiiInstrument : IDisposable
    {
        ISiiInjectionControl InjectionControl { get; }

        List<ISiiChannel2DProperties> GetChannel2DProperties();
        List<ISiiChannel3DProperties> GetChannel3DProperties();

        IInstrument SdkInstrument { get; }

        bool SupportsSmartX { get; }
        event AuditTrailMessagesReceivedHandler AuditTrailMessagesReceived;
    }
}
