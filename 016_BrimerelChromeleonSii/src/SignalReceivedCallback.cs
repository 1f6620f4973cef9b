/*
 * Signal event handlers: the 2D handler maps each string key to one package, while the 3D handler
 * maps each key to a list of spectra.
 */
namespace Brimerel.Chromeleon.Sii
{
    using System.Collections.Generic;
    using Interfaces;

    public delegate void Signal3DReceivedHandler(Dictionary<string, List<ISiiSignal3DDataPackage>> spectra);
    public delegate void Signal2DReceivedHandler(Dictionary<string, ISiiSignal2DDataPackage> signals);
}
