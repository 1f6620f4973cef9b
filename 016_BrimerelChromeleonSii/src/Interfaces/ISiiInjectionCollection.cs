/*
 * A list of injections with bulk add, insert and remove operations, plus a Synchronize call that
 * takes another sequence of injections.
 */
namespace Brimerel.Chromeleon.Sii.Interfaces
{
    using System.Collections.Generic;

    public interface ISiiInjectionCollection : IList<ISiiInjection>
    {
        void AddRange(IEnumerable<ISiiInjection> collection);

        void InsertRange(int index, IEnumerable<ISiiInjection> collection);
        void RemoveRange(int index, int count);

        void Synchronize(IEnumerable<ISiiInjection> collection);
    }
}
