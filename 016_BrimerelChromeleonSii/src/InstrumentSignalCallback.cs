/*
 * Internal callback that carries an injection's callback arguments and a signal string, used by
 * ISiiInstrumentCallback for recording-start events.
 */
namespace Brimerel.Chromeleon.Sii
{
    using Interfaces;

    internal delegate void InstrumentSignalCallback(CallbackArguments injection, string signal);
}
