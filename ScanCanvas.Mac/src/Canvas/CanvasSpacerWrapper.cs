/*
 * Adapts an SCLSpacerView to the PanelWrapper interface. Width and Height map onto the spacer's
 * viewport size. Update runs the base update and then recomputes the spacer's frame size before
 * its view size.
 */
using CoreAnimation;
using AppKit;
using Foundation;
using ScanCanvas;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    public class CanvasSpacerWrapper : PanelWrapper
    {
        /// <summary>
        /// Same view object that is handed to the base class, kept here with its concrete type so
        /// ViewSize can be reached.
        /// </summary>
        SCLSpacerView canvasSpacer;

        // サイズ
        public override double Width
        {
            get
            {
                return canvasSpacer.ViewSize.ViewPortWidth;
            }
            set
            {
                canvasSpacer.ViewSize.ViewPortWidth = value;
            }
        }
        public override double Height
        {
            get
            {
                return canvasSpacer.ViewSize.ViewPortHeight;
            }
            set
            {
                canvasSpacer.ViewSize.ViewPortHeight = value;
            }
        }

        // コンストラクタ
        public CanvasSpacerWrapper(SCLSpacerView canvas) : base(canvas)
        {
            canvasSpacer = canvas;
        }

        public override void Update()
        {
            base.Update();

            canvasSpacer.ViewSize.UpdateFrameSize();
            canvasSpacer.ViewSize.UpdateViewSize();
        }
    }
}
