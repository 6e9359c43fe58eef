/*
 * Delegate type that receives one SCMessageBase and returns nothing.
 */
namespace ScanCanvas.Messages
{
    public delegate void ReceiverCallback(SCMessageBase msg);
}
