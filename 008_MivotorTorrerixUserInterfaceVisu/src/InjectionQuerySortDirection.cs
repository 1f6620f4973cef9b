namespace Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView
{
    /// <summary>
    /// The options on how individual injections should sortet within the result.
    /// The sort happens before page breaks are inserted, so injections are sorted
    /// in the context of the overall result collection.
    /// </summary>
    public enum InjectionQuerySortDirection
    {
        /// <summary>
        /// Sort from oldest to newest, e.g. Sunday, Monday, Tuesday, Wednesday
        /// </summary>
        Ascending = 0,
        /// <summary>
        /// Sort from newest to oldest, e.g. Wednesday, Tuesday, Monday, Sunday
        /// </summary>
        Descending = 1,
        /// <summary>
        /// Not a sort order; anything else reading this value has to handle it apart from Ascending
        /// and Descending, since it names no direction. The value 2 follows the two real
        /// directions.
        /// </summary>
        UnknownEnumValue = 2
    }
}
