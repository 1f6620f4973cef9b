namespace Brimerel.Chromeleon.Sii
{
    /// <summary>
    /// Raised with the signal name when recording starts.
    /// </summary>
    internal delegate void InstrumentSignalCallback(CallbackArguments injection, string signal);
}
