/*
 * Handler that takes a sender and plain EventArgs, with no extra data.
 */
namespace ScanCanvas.Structures
{
    using System;

    public delegate void GroupEndEditEventHandler(object sender, EventArgs e);
}
