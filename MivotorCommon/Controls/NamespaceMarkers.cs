namespace Mivotor.Common.Containers
{
    /// <summary>Marks the namespace, which the callers import and take no type from.</summary>
    internal static class NamespaceMarker { }
}

namespace Mivotor.Common.ComponentData
{
    /// <summary>Marks the namespace, which the callers import and take no type from.</summary>
    internal static class NamespaceMarker { }
}

namespace Mivotor.Common.Controls.MessageBox
{
    /// <summary>Marks the namespace, which the callers import and take no type from.</summary>
    internal static class NamespaceMarker { }
}
