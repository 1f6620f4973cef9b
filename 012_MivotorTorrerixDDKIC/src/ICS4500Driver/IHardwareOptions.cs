/*
 * Defines a contract whose implementers report hardware option changes through one event.
 */
using System;
using Mivotor.Torrerix.DDK.IC.CommonV2;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    public interface IHardwareOptions
    {
        event EventHandler<OptionChangedEventArgs> OptionChangedEventHandler;
    }
}
