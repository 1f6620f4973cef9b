/*
 * Internal callback contract that extends IWcfInstrumentDxControlCallback with events for
 * injection state, 2D and 3D signal recording starts, and Smart status changes.
 */
namespace Brimerel.Chromeleon.Sii.Interfaces
{
    using Mivotor.Torrerix.Instruments.Server;

    internal interface ISiiInstrumentCallback : IWcfInstrumentDxControlCallback
    {
        event InjectionStateCallbackHandler InjectionStateChanged;
        event InstrumentSignalCallback SignalRecordingStarted;
        event InstrumentSignalCallback Signal3DRecordingStarted;
        event SmartXCallbackHandler SmartXStatusChanged;
    }
}
