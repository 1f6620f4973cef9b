/*
 * Public handler type for InjectionStatusChanged, passing the injection and its new status.
 */
namespace Brimerel.Chromeleon.Sii
{
    using Interfaces;

    public delegate void InjectionStatusChangedHandler(ISiiInjection injection, SiiInjectionStatus status);
}
