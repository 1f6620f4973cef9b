/*
 * Two-valued position selector: A is 0 and B is 1.
 */
namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    public enum PositionAB
    {
        A,
        B,
    }
}
