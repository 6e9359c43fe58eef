namespace ScanCanvas.Messages
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// What an object message is about: the object, the container it went into or left, and the
    /// neighbour it was placed next to.
    /// </summary>
    public class SCObjectMessageParam
    {
        public IScanCanvasObject SCObject { get; }

        /// <summary>
        /// The neighbour the object was inserted next to, or null.
        /// </summary>
        public IScanCanvasObject Target { get; }

        public IBaseSCObjectContainer TargetContainer { get; }

        /// <summary>
        /// True when the object goes after <see cref="Target"/>, false when before it.
        /// </summary>
        public bool IsInsertAfter { get; }

        public SCObjectMessageParam(IScanCanvasObject obj, IBaseSCObjectContainer container, IScanCanvasObject target, bool isInsertAfter)
        {
            SCObject = obj;
            TargetContainer = container;
            Target = target;
            IsInsertAfter = isInsertAfter;
        }
    }

    /// <summary>
    /// Base of the messages about one canvas object.
    /// </summary>
    public abstract class SCObjectMessage_Base : SCMessageBase
    {
        public SCObjectMessageParam Param { get; }

        protected SCObjectMessage_Base(SCMessageType type, IScanCanvasObject obj, IBaseSCObjectContainer container = null, IScanCanvasObject target = null, bool isInsertAfter = false)
            : base(type)
        {
            Param = new SCObjectMessageParam(obj, container, target, isInsertAfter);
        }
    }

    /// <summary>
    /// Base of the messages that report a finished or started change of the selected objects
    /// and ask nothing back.
    /// </summary>
    public abstract class SCMessageSCObjNoResult : SCMessageBase
    {
        protected SCMessageSCObjNoResult(SCMessageType type) : base(type)
        {
        }
    }

    /// <summary>
    /// An object was created.
    /// </summary>
    public class SCObjectMessage_Create : SCObjectMessage_Base
    {
        public SCObjectMessage_Create(IScanCanvasObject obj) : base(SCMessageType.SCObject_Create, obj)
        {
        }
    }

    /// <summary>
    /// An object was put into a container, next to <see cref="SCObjectMessageParam.Target"/>.
    /// </summary>
    public class SCObjectMessage_Add : SCObjectMessage_Base
    {
        public SCObjectMessage_Add(IScanCanvasObject obj, IBaseSCObjectContainer container, IScanCanvasObject target, bool isInsertAfter)
            : base(SCMessageType.SCObject_Add, obj, container, target, isInsertAfter)
        {
        }
    }

    /// <summary>
    /// An object left a container.
    /// </summary>
    public class SCObjectMessage_Remove : SCObjectMessage_Base
    {
        public SCObjectMessage_Remove(IScanCanvasObject obj, IBaseSCObjectContainer container, IScanCanvasObject target, bool isInsertAfter)
            : base(SCMessageType.SCObject_Remove, obj, container, target, isInsertAfter)
        {
        }
    }

    /// <summary>
    /// A property of an object changed.
    /// </summary>
    public class SCObjectMessage_ChangeProperty : SCObjectMessage_Base
    {
        public ChangePropOperation Op { get; }

        public SCObjectMessage_ChangeProperty(IScanCanvasObject obj, ChangePropOperation op)
            : base(SCMessageType.SCObject_ChangeProperty, obj)
        {
            Op = op;
        }
    }

    /// <summary>
    /// Sent before a change; any receiver may veto it by setting <see cref="Result"/> to false.
    /// </summary>
    public class SCObjectMessage_PreviewChangeProperty : SCObjectMessage_Base
    {
        /// <summary>
        /// The kind of change about to happen.
        /// </summary>
        public enum Operation
        {
            PropertyChange,
            Rotate,
            Stretch,
            SCOPCP_Lock,
            SCOPCP_Ungroup,
            SCOPCP_RhinestoneAnyPartDelete,
            SCOPCP_RhinestoneAllDelete
        }

        public Operation Op { get; }

        /// <summary>
        /// Whether the change may go ahead; the sender sets it true before sending.
        /// </summary>
        public bool Result { get; set; }

        public SCObjectMessage_PreviewChangeProperty(IScanCanvasObject obj, Operation op)
            : base(SCMessageType.SCObject_PreviewChangeProperty, obj)
        {
            Op = op;
        }
    }

    /// <summary>
    /// Asks the receivers whether an object may be locked.
    /// </summary>
    public class SCObjectMessage_CanLock : SCObjectMessage_Base
    {
        public bool Result { get; set; }

        public SCObjectMessage_CanLock(IScanCanvasObject obj) : base(SCMessageType.SCObject_CanLock, obj)
        {
        }
    }

    /// <summary>
    /// The left mouse button went down on an object.
    /// </summary>
    public class SCObjectMessage_MouseLeftButtonDown : SCMessageBase
    {
        public SCObjectMessage_MouseLeftButtonDown() : base(SCMessageType.SCObject_MouseLeftButtonDown)
        {
        }
    }

    /// <summary>
    /// The left mouse button went up on an object.
    /// </summary>
    public class SCObjectMessage_MouseLeftButtonUp : SCMessageBase
    {
        public SCObjectMessage_MouseLeftButtonUp() : base(SCMessageType.SCObject_MouseLeftButtonUp)
        {
        }
    }

    /// <summary>
    /// The right mouse button went down on an object.
    /// </summary>
    public class SCObjectMessage_MouseRightButtonDown : SCMessageBase
    {
        public SCObjectMessage_MouseRightButtonDown() : base(SCMessageType.SCObject_MouseRightButtonDown)
        {
        }
    }

    /// <summary>
    /// The right mouse button went up on an object.
    /// </summary>
    public class SCObjectMessage_MouseRightButtonUp : SCMessageBase
    {
        public SCObjectMessage_MouseRightButtonUp() : base(SCMessageType.SCObject_MouseRightButtonUp)
        {
        }
    }

    /// <summary>
    /// A drag of the selected objects ended.
    /// </summary>
    public class SCObjectMessage_MoveEnd : SCMessageSCObjNoResult
    {
        public SCObjectMessage_MoveEnd() : base(SCMessageType.SCObject_MoveEnd)
        {
        }
    }

    /// <summary>
    /// A rotation by the frame's handle started.
    /// </summary>
    public class SCObjectMessage_RotateStart : SCMessageSCObjNoResult
    {
        public SCObjectMessage_RotateStart() : base(SCMessageType.SCObject_RotateStart)
        {
        }
    }

    /// <summary>
    /// A rotation by the frame's handle ended.
    /// </summary>
    public class SCObjectMessage_RotateEnd : SCMessageSCObjNoResult
    {
        public SCObjectMessage_RotateEnd() : base(SCMessageType.SCObject_RotateEnd)
        {
        }
    }

    /// <summary>
    /// A resize by a frame handle ended.
    /// </summary>
    public class SCObjectMessage_StretchEnd : SCMessageSCObjNoResult
    {
        public SCObjectMessage_StretchEnd() : base(SCMessageType.SCObject_StretchEnd)
        {
        }
    }

    /// <summary>
    /// Base of the messages that bundle one message per object of the same group.
    /// </summary>
    public abstract class SCObjectsInSameGroupMessage_Base<T> : SCMessageBase, ISCObjectsInSameGroupMessage where T : SCObjectMessage_Base
    {
        public IList<T> Param { get; }

        public IEnumerable<SCObjectMessage_Base> Messages => Param;

        protected SCObjectsInSameGroupMessage_Base(SCMessageType type, IEnumerable<T> messages) : base(type)
        {
            Param = messages.ToList();
        }
    }

    /// <summary>
    /// Several objects were put into the same container.
    /// </summary>
    public class SCObjectsInSameGroupMessage_Add : SCObjectsInSameGroupMessage_Base<SCObjectMessage_Add>
    {
        public SCObjectsInSameGroupMessage_Add(IEnumerable<SCObjectMessage_Add> messages)
            : base(SCMessageType.SCObjectsInSameGroup_Add, messages)
        {
        }
    }

    /// <summary>
    /// Several objects left the same container.
    /// </summary>
    public class SCObjectsInSameGroupMessage_Remove : SCObjectsInSameGroupMessage_Base<SCObjectMessage_Remove>
    {
        public SCObjectsInSameGroupMessage_Remove(IEnumerable<SCObjectMessage_Remove> messages)
            : base(SCMessageType.SCObjectsInSameGroup_Remove, messages)
        {
        }
    }

    /// <summary>
    /// The same property changed on several objects of one group.
    /// </summary>
    public class SCObjectsInSameGroupMessage_ChangeProperty : SCObjectsInSameGroupMessage_Base<SCObjectMessage_ChangeProperty>
    {
        public ChangePropOperation Op { get; }

        public SCObjectsInSameGroupMessage_ChangeProperty(IEnumerable<IScanCanvasObject> objects, ChangePropOperation op)
            : base(SCMessageType.SCObjectsInSameGroup_ChangeProperty, objects.Select(o => new SCObjectMessage_ChangeProperty(o, op)))
        {
            Op = op;
        }
    }
}
