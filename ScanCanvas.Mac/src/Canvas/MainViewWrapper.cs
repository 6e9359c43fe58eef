/*
 * Adapts an SCLMainView to the CanvasContainer interface. Width, Height and Pos are not stored in
 * the wrapper; they are read from and written to the view's ViewSize, and Pos is the ViewSize
 * origin. The constructor links ViewSize back to this wrapper. Update runs the base update and
 * then asks ViewSize to refresh its figure.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using ScanCanvas;

namespace ScanCanvas.Canvas
{
    public class MainViewWrapper : CanvasContainer
    {
        SCLMainView mainView;

        // サイズ
        public override double Width
        {
            get
            {
                return mainView.ViewSize.CanvasWidth;
            }
            set
            {
                mainView.ViewSize.CanvasWidth = value;
            }
        }
        public override double Height
        {
            get
            {
                return mainView.ViewSize.CanvasHeight;
            }
            set
            {
                mainView.ViewSize.CanvasHeight = value;
            }
        }

        public override ScanCanvas.Structures.DoublePoint Pos
        {
            get
            {
                return Origin;
            }
        }

        public ScanCanvas.Structures.DoublePoint Origin
        {
            get
            {
                return mainView.ViewSize.Origin;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="canvas">Canvasとなるべきviewのポインタ</param>
        public MainViewWrapper(SCLMainView canvas) : base(canvas)
        {
            mainView = canvas;
            // Gives ViewSize a reference back to this wrapper, set once here.
            mainView.ViewSize.CanvasContainer = this;
        }

        public override void Update()
        {
            base.Update();

            mainView.ViewSize.UpdateFigure();
        }
    }
}
