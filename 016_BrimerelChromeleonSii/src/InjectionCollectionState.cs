/*
 * Defines the states an injection collection moves through, and the handler delegate that
 * ISiiInjectionControl.InjectionsStatusChanged uses to pass the new state.
 */
namespace Brimerel.Chromeleon.Sii
{
    public delegate void InjectionCollectionStateHandler(InjectionCollectionState state);
    public enum InjectionCollectionState
    {
        Idle,
        Created,
        Running,
        Interrupted,
        SmartStartupRunning,
        SmartStartupFinished,
        SmartStandbyRunning,
        SmartStandbyFinished,
        SmartShutdownRunning,
        SmartShutdownFinished
    }
}
