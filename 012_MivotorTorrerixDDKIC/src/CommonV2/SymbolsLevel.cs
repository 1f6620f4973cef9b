/*
 * Symbol exposure levels: Default is 0 and AllServices is 1.
 */
namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    public enum SymbolsLevel
    {
        Default,
        AllServices
    }
}
