/*
 * Kinds of change kept in IUpdatable's set, with values 0 to 5 by order.
 */
namespace ScanCanvas
{
    public enum UpdateElement
    {
        point,

        angle,

        look,

        visible,

        selected,

        locked
    }
}
