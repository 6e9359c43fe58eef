/*
 * Two grouping kinds with fixed values: Group is 0, Attach is 1.
 */
namespace RenveLor.Core.DisplayObjects
{
    public enum GroupType
    {
        Group = 0,
        Attach = 1
    }

}
