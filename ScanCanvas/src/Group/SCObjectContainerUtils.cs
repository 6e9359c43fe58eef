using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Messages;

namespace ScanCanvas.Group
{
    /// <summary>
    /// Sends the messages that tell the views an object went into or left a layer or group, with
    /// the neighbour it was placed next to.
    /// </summary>
    public static class SCObjectContainerUtils
    {
        /// <summary>
        /// Announces the object in the container, next to the item before it, or before the item
        /// after it when it is first.
        /// </summary>
        public static void SendAddMessage(IManager manager, IBaseSCObjectContainer container, IScanCanvasObject obj)
        {
            IScanCanvasObject bro = null;
            bool isInsertAfter = false;
            if (container != null)
            {
                int index = container.Items.IndexOf(obj);
                if (index == 0 && container.Items.Count > 1)
                {
                    bro = container.Items[1];
                    isInsertAfter = manager.TopIsLast;
                }
                else if (index > 0)
                {
                    bro = container.Items[index - 1];
                    isInsertAfter = !manager.TopIsLast;
                }
            }
            SendAddMessage(manager, container, bro, obj, isInsertAfter);
        }

        public static void SendAddMessage(IManager manager, IBaseSCObjectContainer container, IScanCanvasObject bro, IScanCanvasObject obj, bool isInsertAfter)
        {
            manager.MessageCenter.Send(new SCObjectMessage_Add(obj, container, bro, isInsertAfter));
        }

        public static void SendRemoveMessage(IManager manager, IBaseSCObjectContainer container, IScanCanvasObject obj)
        {
            manager.MessageCenter.Send(new SCObjectMessage_Remove(obj, container, null, false));
        }

        /// <summary>
        /// Announces several objects put into one container next to the same neighbour, in one
        /// message. Nothing is sent for an empty list.
        /// </summary>
        public static void FastSendAddMessage(IManager manager, IBaseSCObjectContainer container, IEnumerable<IScanCanvasObject> objs, IScanCanvasObject bro, bool isInsertAfter)
        {
            var messages = objs.Select(o => new SCObjectMessage_Add(o, container, bro, isInsertAfter)).ToList();
            if (messages.Count > 0)
            {
                manager.MessageCenter.Send(new SCObjectsInSameGroupMessage_Add(messages));
            }
        }

        /// <summary>
        /// Announces several objects that left one container, in one message. Nothing is sent
        /// for an empty list.
        /// </summary>
        public static void FastSendRemoveMessage(IManager manager, IBaseSCObjectContainer container, IEnumerable<IScanCanvasObject> objs)
        {
            var messages = objs.Select(o => new SCObjectMessage_Remove(o, container, null, false)).ToList();
            if (messages.Count > 0)
            {
                manager.MessageCenter.Send(new SCObjectsInSameGroupMessage_Remove(messages));
            }
        }

        public static void FastSendRemoveMessage(IManager manager, IBaseSCObjectContainer container, IScanCanvasObject obj)
        {
            FastSendRemoveMessage(manager, container, new[] { obj });
        }
    }
}
