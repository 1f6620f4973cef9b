/*
 * Event arguments that carry one value of any type, set in the constructor and read through Data.
 */
using System;

namespace Mivotor.Common.Utilities
{
    /// <summary>Event arguments carrying one value.</summary>
    public class DataEventArgs<T> : EventArgs
    {
        public DataEventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; }
    }
}
