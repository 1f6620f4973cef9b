// Stand-in for the platform's forms library namespace (Mivotor.Torrerix.Forms): part 002 imports it
// (DeviceView.cs) but calls nothing in it; a namespace exists only with a type in it.
namespace Mivotor.Torrerix.Forms
{
    public static class NamespaceMarker
    {
    }
}
