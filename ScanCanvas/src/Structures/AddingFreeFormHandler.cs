/*
 * Handler that takes a sender and AddingFreeFormArgs.
 */
namespace ScanCanvas.Structures
{
    public delegate void AddingFreeFormHandler(object sender, AddingFreeFormArgs e);
}
