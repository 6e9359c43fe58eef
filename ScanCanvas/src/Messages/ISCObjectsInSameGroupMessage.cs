/*
 * Message that carries a sequence of SCObjectMessage_Base items.
 */
namespace ScanCanvas.Messages
{
    using System.Collections.Generic;

    public interface ISCObjectsInSameGroupMessage
    {
        IEnumerable<SCObjectMessage_Base> Messages { get; }
    }
}
