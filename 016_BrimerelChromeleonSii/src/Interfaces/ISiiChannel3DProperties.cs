namespace Brimerel.Chromeleon.Sii.Interfaces
{
    /// <summary>
    /// Channel properties for a 3D (spectral) signal.
    /// </summary>
    public interface ISiiChannel3DProperties : ISiiChannelProperties
    {
    }
}
