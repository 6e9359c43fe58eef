/*
 * Free-form kinds: FreeForm is 0 and RhinestoneFreeForm is 1, by order.
 */
namespace ScanCanvas.Rhinestone
{
    public enum FreeFormType
    {
        FreeForm,

        RhinestoneFreeForm
    }
}
