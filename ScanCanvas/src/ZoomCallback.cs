/*
 * Delegate that takes an int status and a scale and returns a double.
 */
namespace ScanCanvas
{
    public delegate double ZoomCallback(int status, double scale);
}
