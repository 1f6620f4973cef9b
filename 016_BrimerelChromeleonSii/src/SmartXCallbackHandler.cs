/*
 * Internal delegate that passes a collection state for Smart status-change events.
 */
namespace Brimerel.Chromeleon.Sii
{
    internal delegate void SmartXCallbackHandler(InjectionCollectionState state);
}
