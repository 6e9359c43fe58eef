namespace ScanCanvas.Messages
{
    using ScanCanvas.Figure;

    /// <summary>
    /// Perforation could not be made; <see cref="Param"/> says why.
    /// </summary>
    public class ErrorMessage_Perforating : SCMessageBase
    {
        public FreeFormRhinestoneError Param { get; }

        public ErrorMessage_Perforating(FreeFormRhinestoneError error) : base(SCMessageType.Error_Perforating)
        {
            Param = error;
        }
    }

    /// <summary>
    /// The clipboard contents changed.
    /// </summary>
    public class ClipboardMessage_Changed : SCMessageBase
    {
        public ClipboardMessage_Changed() : base(SCMessageType.Clipboard_Changed)
        {
        }
    }

    /// <summary>
    /// The drawing order of the figures was renumbered.
    /// </summary>
    public class ZIndexSolverMessage_Sorted : SCMessageBase
    {
        public ZIndexSolverMessage_Sorted() : base(SCMessageType.ZIndexSolver_Sorted)
        {
        }
    }

    /// <summary>
    /// The undo history changed.
    /// </summary>
    public class HistoryMessage_Changed : SCMessageBase
    {
        public HistoryMessage_Changed() : base(SCMessageType.History_Changed)
        {
        }
    }

    /// <summary>
    /// An undo starts.
    /// </summary>
    public class HistoryMessage_BeginUndo : SCMessageBase
    {
        public HistoryMessage_BeginUndo() : base(SCMessageType.History_BeginUndo)
        {
        }
    }

    /// <summary>
    /// An undo ended.
    /// </summary>
    public class HistoryMessage_EndUndo : SCMessageBase
    {
        public HistoryMessage_EndUndo() : base(SCMessageType.History_EndUndo)
        {
        }
    }

    /// <summary>
    /// A redo starts.
    /// </summary>
    public class HistoryMessage_BeginRedo : SCMessageBase
    {
        public HistoryMessage_BeginRedo() : base(SCMessageType.History_BeginRedo)
        {
        }
    }

    /// <summary>
    /// A redo ended.
    /// </summary>
    public class HistoryMessage_EndRedo : SCMessageBase
    {
        public HistoryMessage_EndRedo() : base(SCMessageType.History_EndRedo)
        {
        }
    }

    /// <summary>
    /// The SVG text is not well-formed XML.
    /// </summary>
    public class SvgParserMessage_XmlError : SCMessageBase
    {
        public SvgParserMessage_XmlError() : base(SCMessageType.SvgParser_XmlError)
        {
        }
    }

    /// <summary>
    /// The SVG holds a tag that cannot be read.
    /// </summary>
    public class SvgParserMessage_TagError : SCMessageBase
    {
        public SvgParserMessage_TagError() : base(SCMessageType.SvgParser_TagError)
        {
        }
    }

    /// <summary>
    /// The SVG holds a tag that is read only in part.
    /// </summary>
    public class SvgParserMessage_TagWarn : SCMessageBase
    {
        public SvgParserMessage_TagWarn() : base(SCMessageType.SvgParser_TagWarn)
        {
        }
    }

    /// <summary>
    /// The SVG holds nothing that can be drawn.
    /// </summary>
    public class SvgParserMessage_NoElement : SCMessageBase
    {
        public SvgParserMessage_NoElement() : base(SCMessageType.SvgParser_NoElement)
        {
        }
    }

    /// <summary>
    /// A project starts loading.
    /// </summary>
    public class FcmxImplementerMessage_BeginLoad : SCMessageBase
    {
        public FcmxImplementerMessage_BeginLoad() : base(SCMessageType.FcmxImplementer_BeginLoad)
        {
        }
    }

    /// <summary>
    /// A project finished loading.
    /// </summary>
    public class FcmxImplementerMessage_EndLoad : SCMessageBase
    {
        public FcmxImplementerMessage_EndLoad() : base(SCMessageType.FcmxImplementer_EndLoad)
        {
        }
    }

    /// <summary>
    /// A project starts saving.
    /// </summary>
    public class FcmxImplementerMessage_BeginSave : SCMessageBase
    {
        public FcmxImplementerMessage_BeginSave() : base(SCMessageType.FcmxImplementer_BeginSave)
        {
        }
    }

    /// <summary>
    /// A project finished saving.
    /// </summary>
    public class FcmxImplementerMessage_EndSave : SCMessageBase
    {
        public FcmxImplementerMessage_EndSave() : base(SCMessageType.FcmxImplementer_EndSave)
        {
        }
    }
}
