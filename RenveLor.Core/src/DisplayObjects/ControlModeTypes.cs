/*
 * Lists the five control modes, from Property to EditArea.
 */
namespace RenveLor.Core.DisplayObjects
{
    public enum ControlModeTypes {
        Property,
        Edit,
        Rhinestone,
        Layer,
        EditArea,
    }
}
