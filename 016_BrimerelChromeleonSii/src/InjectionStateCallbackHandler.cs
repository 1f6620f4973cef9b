/*
 * Internal delegate that pairs an injection's callback arguments with its new SiiInjectionStatus.
 */
namespace Brimerel.Chromeleon.Sii
{
    using Interfaces;

    internal delegate void InjectionStateCallbackHandler(CallbackArguments injection, SiiInjectionStatus status);
}
