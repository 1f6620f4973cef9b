namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    // Ready state for all modules
    public enum ReadyState
    {
        /// <summary>
        /// NotReady is 0, so an uninitialized state reads as not ready.
        /// </summary>
        NotReady,
        Ready
    }
}
