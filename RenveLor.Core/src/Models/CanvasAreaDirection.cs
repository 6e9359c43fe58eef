/*
 * Canvas area orientation; Portrait is value 0 and so the default.
 */
namespace RenveLor.Core.Models
{
    public enum CanvasAreaDirection
    {
        Portrait,
        Landscape
    }
}
