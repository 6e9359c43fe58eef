/*
 * Four layer kinds with explicit values, from ArtBoard 0 to Object 3.
 */
namespace RenveLor.Core.DisplayObjects
{
    public enum LayerTypes
    {
        ArtBoard = 0,
        Group = 1,
        Attach = 2,
        Object = 3
    }

}
