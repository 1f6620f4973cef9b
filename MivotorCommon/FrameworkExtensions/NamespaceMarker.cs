namespace Mivotor.Common.FrameworkExtensions
{
    /// <summary>Marks the namespace, which the callers import and take no type from.</summary>
    internal static class NamespaceMarker
    {
    }
}
