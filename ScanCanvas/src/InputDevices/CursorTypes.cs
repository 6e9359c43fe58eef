/*
 * Cursor kinds numbered by order, with None first at 0 and User last at 14.
 */
namespace ScanCanvas.InputDevices
{
    public enum CursorTypes
    {
        None,

        Arrow,

        Cross,

        IBeam,

        No,

        Size,

        MovePoint,

        AddPoint,

        SizeNESW,

        SizeNS,

        SizeNWSE,

        SizeWE,

        Wait,

        Hand,

        User
    }
}
