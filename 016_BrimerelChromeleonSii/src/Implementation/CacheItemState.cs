namespace Brimerel.Chromeleon.Sii.Implementation
{
    /// <summary>
    /// A cached method is New until sent to the instrument, then SyncedWithCm; Replaced when its content changed since.
    /// </summary>
    internal enum CacheItemState
    {
        New,
        SyncedWithCm,
        Replaced
    }
}
