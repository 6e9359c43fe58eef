/*
 * Movement directions: left is 0, up is 1, right is 2 and down is 3.
 */
namespace ScanCanvas
{
    public enum MovingDir
    {
        left = 0,

        up = 1,

        right = 2,

        down = 3
    }
}
