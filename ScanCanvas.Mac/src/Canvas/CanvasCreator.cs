/*
 * Builds the macOS view tree for the canvas and hands out wrappers over its views. The constructor
 * creates a scroll view whose document view stacks the spacer, back, main, align-mark, selection,
 * top-event and text-object views in that order. That order sets the drawing order, since later
 * subviews draw above earlier ones. Most layers share one ViewSize, and the spacer, main and
 * align-mark views are registered with it as scaled views. The Create methods then wrap the views
 * built in the constructor, so each call returns a new wrapper over the same view.
 */
using System.Runtime.InteropServices.ComTypes;
using AppKit;
using CoreGraphics;
using ScanCanvas.Canvas;
using ScanCanvas.SCUIElements;
namespace ScanCanvas.Canvas
{
    public class CanvasCreator : ICanvasCreator
    {
        /// <summary>
        /// Builds a wrapper of type T around a freshly made view; CreateSpecialCanvas is the only
        /// such builder used here.
        /// </summary>
        private delegate T CreateSpecialCanvasDelegate<T>( NSView canvas) where T : PanelWrapper, new();

        private ScrollViewerForCanvas      CanvasGroup;
        private SCLSpacerView              CanvasSpacer;
        private SCLBackView                CanvasBack;
        private SCLMainView                CanvasMain;
        private SCLAlignMarkView           CanvasAlignMark;
        private NSView                     CanvasSelection;
        private NSView                     CanvasTopEvent;
        private SCLTextObjectView          CanvasTextObject;
        private NSView                     CanvasRuler;

        public object Root { get; }
        public object Main { get; private set; }

        public CanvasCreator(NSView canvasRoot)
        {
            Root = canvasRoot;

            var viewSize = new ViewSize();
            // The scroll view fills the root's current frame and resizes with it in both
            // directions.
            CanvasGroup = new ScrollViewerForCanvas( viewSize)
            {
                Frame = new CGRect(0, 0, canvasRoot.Frame.Width, canvasRoot.Frame.Height),
                HasVerticalScroller = true,
                HasHorizontalScroller = true,
                AutohidesScrollers = true
            };
            CanvasGroup.AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable;

            var view = new SCLCanvasGroupDocumentView();
            view.SetFrameOrigin(new CGPoint( 0, 0));
            view.IsTracking = true;

            CanvasSpacer = new SCLSpacerView(viewSize);
            CanvasBack = new SCLBackView(viewSize);
            CanvasMain = new SCLMainView(viewSize);
            // The align-mark view is built over the back view rather than taking ViewSize
            // directly.
            CanvasAlignMark = new SCLAlignMarkView(CanvasBack);
            CanvasSelection = new SCLSelectionView(viewSize);
            CanvasTopEvent = new SCLFlippedView();
            CanvasTextObject = new SCLTextObjectView(viewSize);

            view.AddSubview(CanvasSpacer);
            // Subviews are added bottom to top: the back layer draws under the figures, and the
            // text-object layer is topmost.
            view.AddSubview((NSView)CanvasBack);
            view.AddSubview(CanvasMain);
            view.AddSubview(CanvasAlignMark);
            view.AddSubview(CanvasSelection);
            view.AddSubview(CanvasTopEvent);
            view.AddSubview(CanvasTextObject);

            // A plain view added to the root after the scroll view, so it sits above it.
            CanvasRuler = new NSView();

            // A flipped clip view replaces the default content view before the document view is
            // set.
            CanvasGroup.ContentView = new SCLFlippedClipView();
            CanvasGroup.DocumentView = view;
            canvasRoot.AddSubview((NSView)CanvasGroup);
            canvasRoot.AddSubview(CanvasRuler);


            Main = CanvasMain;

            CanvasBack.Identifier       = "CanvasBack";
            CanvasMain.Identifier       = "CanvasMain";
            canvasRoot.Identifier      = "CanvasRoot";
            CanvasSelection.Identifier  = "CanvasSelection";
            CanvasTextObject.Identifier = "CanvasTextObject";
            CanvasTopEvent.Identifier   = "CanvasTopEvent";
            view.Identifier             = "SCLCanvasGroupDocumentView";
            CanvasGroup.Identifier      = "CanvasGroup";
            CanvasGroup.ContentView.Identifier = "CanvasGroup_ContentView";

            {
                AddConstraints( canvasRoot, CanvasGroup);
            }
            {
                // Each layer is constrained against the document view through Util.AddConstraints.
                AddConstraints(view, CanvasSpacer);
                AddConstraints(view, CanvasBack);
                AddConstraints(view, CanvasMain);
                AddConstraints(view, CanvasAlignMark);
                AddConstraints(view, CanvasSelection);
                AddConstraints(view, CanvasTopEvent);
                AddConstraints(view, CanvasTextObject);
            }

            // Only these three layers are registered as scaled views; the back, selection and
            // text-object views receive the ViewSize only through their constructors.
            viewSize.AddScaledView(CanvasSpacer);
            viewSize.AddScaledView(CanvasMain);
            viewSize.AddScaledView(CanvasAlignMark);
        }

        private void AddConstraints( NSView parentView, NSView child)
        {
            Util.AddConstraints( parentView, child);
        }

        public ICanvasBack CreateCanvasBack(IGridPanel parent)
        {
            return new CanvasBack(CanvasBack);
        }

        public ICanvasContainer CreateCanvasContainer(IGridPanel parent)
        {
            return new MainViewWrapper( CanvasMain);
        }

        public IPanelWrapper CreateCanvasWrapper(IGridPanel parent)
        {
            return new CanvasSpacerWrapper(CanvasSpacer);
        }

        public IGridPanel CreateGrid(IScrollViewerWrapper scrollviewer)
        {
            // Wraps the content view of the scroll viewer inside the given wrapper, which must be
            // a ScrollViewerWrapper.
            return new GridPanel((scrollviewer as ScrollViewerWrapper).ScrollViewer.ContentView);
        }

        /// <summary>
        /// Returns null unless the parent is an NSView; otherwise it wraps the scroll view built in
        /// the constructor and does not use the parent.
        /// </summary>
        public IScrollViewerWrapper CreateScrollViewerForCanvas(object parent)
        {
            if (!(parent is NSView))
            {
                return null;
            }

            return new ScrollViewerWrapper( CanvasGroup);
        }

        public ISelectionCanvasContainer CreateSelectionCanvasContainer(IGridPanel parent)
        {
            return new SelectionCanvasContainer(CanvasSelection);
        }

        public IShapeOperatorCanvas CreateShapeOperatorCanvas(object parent)
        {
            return CreateCanvas<PanelWrapper>(parent);
        }

        public ITextObjectCanvasContainer CreateTextObjectCanvasContainer(IGridPanel parent)
        {
            return new TextObjectCanvasContainer(CanvasTextObject, new Text.TextGeometryCreator());
        }

        public ITopCanvasContainer CreateTopCanvasContainer(IGridPanel parent)
        {
            return new TopCanvasContainer(CanvasTopEvent);
        }

        #region - Create Sub Container -

        private T CreateCanvas<T>( object parent, CreateSpecialCanvasDelegate<T> creator) where T : PanelWrapper, new()
        {
            return CreateCanvasOn<T, GridPanel>(parent, creator);
        }

        /// <summary>
        /// Tries the parent as a GridPanel first and falls back to a plain NSView; the result is
        /// null when the parent is neither.
        /// </summary>
        private T CreateCanvas<T>(object parent) where T : PanelWrapper, new()
        {
            var canvas = CreateCanvas<T>(parent, CreateSpecialCanvas<T>);
            if (canvas == null)
            {
                canvas =  CreateCanvasOn<T, NSView>(parent, CreateSpecialCanvas<T>);
            }
            return canvas;
        }

        /// <summary>
        /// Uses the parameterless constructor, so the view is attached by Init rather than by a
        /// constructor.
        /// </summary>
        private T CreateSpecialCanvas<T>(NSView canvas) where T : PanelWrapper, new()
        {
            var t = new T();
            t.Init(canvas);
            return t;
        }

        private T CreateCanvasOn<T, U>( object parent, CreateSpecialCanvasDelegate<T> creator)
            where T : PanelWrapper, new()
            where U : class
        {
            return CreateCanvasOn<T, U, SCLTrackingView>( parent, creator);
        }

        /// <summary>
        /// Returns default when the parent is not a U. Otherwise it creates a new ViewType, builds
        /// the wrapper on it and adds the view either to the parent itself or to the GridPanel's
        /// container.
        /// </summary>
        private T CreateCanvasOn<T, U, ViewType>(object parent, CreateSpecialCanvasDelegate<T> creator)
            where T : PanelWrapper, new()
            where U : class
            where ViewType : NSView, new()
        {
            var s = parent as U;
            if (s == null)
            {
                return default(T);
            }

            var v = new ViewType();
            var t = creator(v);

            (s as NSView)?.AddSubview(v);

            if(s is GridPanel g)
            {
                g.Container.AddSubview(v);
            }


            return t;
        }
        #endregion
    }
}
