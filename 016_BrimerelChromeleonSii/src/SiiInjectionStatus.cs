/*
 * Stages reported for a single injection; Idle is the default value, 0.
 */
namespace Brimerel.Chromeleon.Sii
{
    public enum SiiInjectionStatus
    {
        Idle,
        Preparing,
        Started,
        Ready,
        InjectStagePaused,
        Injecting,
        Running,
        Finished,
        Interrupted
    }
}
