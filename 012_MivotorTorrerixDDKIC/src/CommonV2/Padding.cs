/*
 * Padding choices: none, or fill at the front or back.
 */
namespace Mivotor.Torrerix.DDK.IC.CommonV2
{ 
    public enum Padding
    {
        None,
        Front,
        Back,
    }
}
