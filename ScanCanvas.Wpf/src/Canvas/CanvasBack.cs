/*
 * Manages the canvas background panel. It keeps display settings (colors, border and grid line
 * types, rulers, mat, alignment marks, cut area) and rebuilds all visual elements from them in
 * CreateBackFactors. Most setters store a value and then call that rebuild. The rebuild clears the
 * panel except for InkCanvas children and sizes it wide enough for every object's rotated bounds.
 * It then recreates the back rectangle and work-area outline, redraws grid, marks and rulers,
 * re-adds background images and moves the ink canvas. Init must run first because it creates the
 * grid, mark and mat helpers that many members use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.ImageTrace;
using ScanCanvas.Structures;
using Rect = ScanCanvas.Structures.Rect;
using PathGeometry = ScanCanvas.Geometry.PathGeometry;
using PathSegmentCollection = ScanCanvas.Figure.PathSegmentCollection;

namespace ScanCanvas.Canvas {
    public class CanvasBack : PanelWrapper, ICanvasBack {
        private long mBackColor = 0xffffffff;
        private Rectangle mBack;
        private System.Windows.Controls.Canvas mWorkArea;
        private Color mLineColor;
        private GridBack mGridBack;
        private AlignMark mAlignMark;
        private PanelWrapper mCanvasAlignMark;
        private CanvasMat mMat;
        private Ruler mRulerH;
        private Ruler mRulerV;
        private Ruler.RulerCross mRulerCross;
        private CanvasSizeInfo mCurrentSizeInfo;
        /// <summary>
        /// Background images are kept here so each rebuild, which clears the panel, can add them
        /// again in the order they were added.
        /// </summary>
        private List<BackgroundImageData> imageList = new List<BackgroundImageData>();

        public Rectangle Back => mBack;
        /// <summary>
        /// Falls back to CanvasSizeInfo.None until SetCurrentSizeInfo has chosen a size.
        /// </summary>
        public CanvasSizeInfo CurrentSizeInfo => mCurrentSizeInfo ?? CanvasSizeInfo.None;

        private bool cutAreaVisible;
        private double? customStrokeThickness;
        private bool mBorderVisible;
        private long mBorderColor;
        private CanvasBackLineType mBorderType;
        private CanvasBackLineType mGridType;
        private UnitConverter.Unit mRulerUnit;
        private RulerIndicaterPosition mRulerIndicaterPosition;
        private int mRulerScale;

        public CanvasBack(System.Windows.Controls.Canvas canvas) : base(canvas) {
        }

        public CanvasBack() {
        }

        protected override bool NeedEvent() {
            return false;
        }

        protected DoublePoint CanvasMargin { get; private set; }
        public Rect WorkArea { get; private set; }
        public Rect WorkAreaFromCanvasOrigin => WorkArea;
        public PathSegmentCollection WorkAreaGeometry => Owner.WorkAreaGeometry;

        public void SetCanvasAlignMark(IShapeOperatorCanvas canvas) {
            mCanvasAlignMark = canvas as PanelWrapper;
            mAlignMark.SetCanvas(mCanvasAlignMark);
        }

        public Rect CanvasArea { get; private set; }
        public DoubleSize Margin { get; private set; }

        public bool GridVisible {
            get => mGridBack.Visible;
            set => mGridBack.Visible = value;
        }

        /// <summary>
        /// The cut area shows only when it is requested and the mat type is not Tiling; otherwise
        /// it is Hidden, which still keeps its layout space.
        /// </summary>
        private Visibility mCutAreaVisibility => cutAreaVisible && Type != CanvasMatType.Tiling ? Visibility.Visible : Visibility.Hidden;

        public bool CutAreaVisible {
            // Reads false before the first rebuild creates mWorkArea, even when the flag is set.
            get => mWorkArea != null && cutAreaVisible;
            set {
                // The flag is kept even while mWorkArea is null, so the next rebuild applies it
                // through mCutAreaVisibility.
                cutAreaVisible = value;
                if (mWorkArea != null) {
                    mWorkArea.Visibility = mCutAreaVisibility;
                }
            }
        }

        public double? CustomStrokeThickness {
            get => customStrokeThickness;
            set {
                customStrokeThickness = value;
                // Rebuilds so the border and work-area strokes use the new thickness; null falls
                // back to Owner.OnePixel through StrokeThickness.
                CreateBackFactors();
            }
        }

        public double StrokeThickness => customStrokeThickness ?? Owner.OnePixel;

        public bool AlignMarkVisible {
            get => mAlignMark.Visible;
            set {
                mAlignMark.Visible = value;
                // Re-zooms and rebuilds on every assignment, even when the value does not change,
                // unlike the guarded border and grid setters.
                Owner.ZoomToCurrent();
                CreateBackFactors();
            }
        }

        public bool AlignMarkActuallyVisible => mAlignMark.ActuallyVisible;

        public bool BorderVisible {
            get => mBorderVisible;
            set {
                // The equality check skips a full rebuild when the same value is assigned again.
                if (mBorderVisible != value) {
                    mBorderVisible = value;
                    CreateBackFactors();
                }
            }
        }

        public long BorderColor {
            get => mBorderColor;
            set {
                if (mBorderColor != value) {
                    mBorderColor = value;
                    CreateBackFactors();
                }
            }
        }

        public CanvasBackLineType BorderType {
            get => mBorderType;
            set {
                if (mBorderType != value) {
                    mBorderType = value;
                    CreateBackFactors();
                }
            }
        }

        public CanvasBackLineType GridType {
            get => mGridType;
            set {
                if (mGridType != value) {
                    mGridType = value;
                    CreateBackFactors();
                }
            }
        }

        public DoubleSize BackSize {
            // Zero size until a size info has been chosen.
            get => mCurrentSizeInfo?.AllSizeSC ?? new DoubleSize(0, 0);
        }

        public bool MatVisible {
            get => mMat.Visible;
            set {
                if (mMat.Visible != value) {
                    mMat.Visible = value;
                    Owner.ZoomToCurrent();
                    CreateBackFactors();
                }
            }
        }

        public double GridSize {
            get => mGridBack.Size;
            set => mGridBack.Size = value;
        }

        public UnitConverter.Unit GridSizeUnit { get; set; }

        public void SetGridSize(double size, UnitConverter.Unit unit) {
            // Stores the size in SC units and keeps the caller's unit separately, so the unit the
            // size was given in is still known.
            GridSize = UnitConverter.ToSC(size, unit);
            GridSizeUnit = unit;
        }

        public long GridColor {
            get => mGridBack.Color;
            set => mGridBack.Color = value;
        }

        public long BackColor {
            get => mBackColor;
            set {
                mBackColor = value;
                // Repaints the existing rectangle in place instead of rebuilding.
                mBack.Fill = mBackColor.ToBrush();
            }
        }

        public CanvasMatType Type { get; set; }

        public DoublePoint OriginOfPixel {
            get {
                // Returns the zero point when the back rectangle is not built yet or the container
                // is not in a displayed visual tree, since the translation below needs one.
                if (mBack == null || PresentationSource.FromVisual(Container) == null) {
                    return new DoublePoint();
                }
                var x = System.Windows.Controls.Canvas.GetLeft(mBack);
                var y = System.Windows.Controls.Canvas.GetTop(mBack);
                // Maps the back rectangle's top-left from container coordinates into the scroll
                // viewer's, which gives its offset in the visible view.
                return Container.TranslatePoint(new System.Windows.Point(x, y), Owner.ScrollView.GetContainer<ScrollViewer>()).ToDoublePoint();
            }
        }

        public bool RulerVisible {
            // Rulers exist only while visible, and the horizontal one stands for all three.
            get => mRulerH != null;
            set {
                if (value) {
                    // Rulers are created only when missing, so setting true twice does not build
                    // duplicates.
                    if (mRulerH == null) {
                        CreateRuler();
                    }
                } else {
                    // After removal the fields are nulled, so the next true recreates the rulers
                    // from the stored unit, scale and indicator position.
                    mRulerH?.Remove();
                    mRulerV?.Remove();
                    mRulerCross?.Remove();
                    mRulerH = null;
                    mRulerV = null;
                    mRulerCross = null;
                }
            }
        }

        public UnitConverter.Unit RulerUnit {
            get => mRulerUnit;
            set {
                mRulerUnit = value;
                // The value is applied to live rulers if there are any; CreateRuler applies it to
                // rulers built later.
                if (mRulerH != null) {
                    mRulerH.Unit = value;
                    mRulerV.Unit = value;
                }
            }
        }

        public RulerIndicaterPosition RulerIndicaterPositionForVertical {
            // Uses the stored value when there is no vertical ruler.
            get => mRulerV?.IndicaterPositionForVertical ?? mRulerIndicaterPosition;
            set {
                mRulerIndicaterPosition = value;
                if (mRulerV != null) {
                    mRulerV.IndicaterPositionForVertical = mRulerIndicaterPosition;
                }
            }
        }

        public int RulerScale {
            get => mRulerScale;
            set {
                mRulerScale = value;
                if (mRulerH != null) {
                    mRulerH.Scale = value;
                    mRulerV.Scale = value;
                }
            }
        }

        public DoublePoint TopLeft {
            get {
                // While the mat is shown, the top-left is the mat canvas's screen position rather
                // than this panel's.
                if (mMat != null && mMat.Visible) {
                    return mMat.Canvas.ScreenPos;
                }
                return ScreenPos;
            }
        }

        public DoublePoint DistanceFromOrigin => new DoublePoint(0, 0);

        /// <summary>
        /// Writes defaults straight into fields, bypassing the setters, so no rebuild runs before a
        /// size is chosen; the CutAreaVisible setter only stores its flag because mWorkArea is
        /// still null.
        /// </summary>
        public void Init() {
            CutAreaVisible = true;
            mLineColor = (0xffff0000).ToWinColor();
            mBorderVisible = true;
            mBorderColor = 0xff0000ff;
            mGridType = CanvasBackLineType.Dashed;
            mGridBack = new GridBack(this);
            mAlignMark = new AlignMark(this);
            mMat = new CanvasMat(this);
            mRulerUnit = UnitConverter.Unit.PX;
            mRulerScale = 1;
        }

        private void CreateRuler() {
            mRulerH = new Ruler(Owner.CanvasRuler, this, Ruler.RulerType.horizontal);
            mRulerV = new Ruler(Owner.CanvasRuler, this, Ruler.RulerType.vertical);
            mRulerCross = new Ruler.RulerCross(Owner.CanvasRuler);
            mRulerH.Unit = mRulerUnit;
            mRulerV.Unit = mRulerUnit;
            mRulerV.IndicaterPositionForVertical = mRulerIndicaterPosition;
            mRulerH.Scale = mRulerScale;
            mRulerV.Scale = mRulerScale;
        }

        /// <summary>
        /// On a zoom change, the scale is passed to the mat and the align-mark panel, grid and
        /// marks are cleared, and everything is rebuilt; SetCanvasAlignMark must have run first.
        /// </summary>
        protected override void ScaleChanged() {
            mMat.Scale = Scale;
            mCanvasAlignMark.Scale = Scale;
            mGridBack.Clear();
            mAlignMark.Clear();
            CreateBackFactors();
        }

        private static double ToSC(double value) {
            return UnitConverter.ToSC(value, UnitConverter.Unit.PX);
        }

        public void AddMat(CanvasMatType type, String filename, String resourceName) {
            mMat.AddMat(type, filename, resourceName);
        }

        public void AddMat(CanvasMatType type, String filename, String resourceName, double marginX, double marginY, UnitConverter.Unit unit) {
            mMat.AddMat(type, filename, resourceName, marginX, marginY, unit, UriKind.Relative);
        }

        private static Rect GetBoundsRect(System.Windows.Shapes.Shape shape) {
            var left = System.Windows.Controls.Canvas.GetLeft(shape);
            var top = System.Windows.Controls.Canvas.GetTop(shape);
            return new Rect(left, top, shape.ActualWidth, shape.ActualHeight);
        }

        private void CreateBackFactors() {
            // シミュレーションでは、margin はそのまま。左上(0,0)を原点とする。
            // 実機出力では、margin を、左上方向にマイナスしてオフセットする。

            foreach (var i in Container.Children.OfType<UIElement>().Where(i => !(i is InkCanvas)).ToList()) {
                Container.Children.Remove(i);
            }
            mAlignMark.Clear();
            Color = 0xffffff;
            // With no size chosen, the panel is left empty.
            if (mCurrentSizeInfo == null) {
                return;
            }
            mMat.CreateMat(Type);

            var sizeW = ToSC(mCurrentSizeInfo.AllWidth);
            var sizeH = ToSC(mCurrentSizeInfo.AllHeight);

            // The extent starts as the canvas rectangle and grows to cover every object's rotated
            // bounds.
            var minX = 0.0;
            var minY = 0.0;
            var maxX = sizeW;
            var maxY = sizeH;

            // Padding of 16 pixels, converted to SC, is kept on an axis only when some object
            // sticks out on that axis.
            var marginW = ToSC(16);
            var marginH = marginW;
            ((IManagerBase)Owner).Owner.GetAllObjects(obj => {
                var bounds = obj.ObjFrame.RotatedBounds.Rect;
                if (bounds.Left < minX) {
                    minX = bounds.Left;
                }
                if (bounds.Top < minY) {
                    minY = bounds.Top;
                }
                if (bounds.Right > maxX) {
                    maxX = bounds.Right;
                }
                if (bounds.Bottom > maxY) {
                    maxY = bounds.Bottom;
                }
            });
            // Rounding ignores tiny overshoot, for example sizeW 100 with an object's right edge
            // at 100.3 rounds to 100 and adds no padding.
            if (minX >= 0 && Math.Round(maxX) <= Math.Round(sizeW)) {
                marginW = 0;
            }
            if (minY >= 0 && Math.Round(maxY) <= Math.Round(sizeH)) {
                marginH = 0;
            }

            // Each side gets the larger overhang on its axis plus padding, so the canvas stays
            // centred; for example sizeW 100, minX -10 and maxX 105 give max(10, 5) + 16 = 26, so
            // Width = 100 + 52 = 152.
            CanvasMargin = new DoublePoint(Math.Max(Math.Abs(minX), maxX - sizeW) + marginW, Math.Max(Math.Abs(minY), maxY - sizeH) + marginH);
            Width = sizeW + CanvasMargin.X * 2;
            Height = sizeH + CanvasMargin.Y * 2;
            Update();
            mCanvasAlignMark.Width = Width;
            mCanvasAlignMark.Height = Height;

            DoublePoint pos = Pos;
            // The back rectangle is placed at the negated panel position plus the canvas view
            // offset; under a mat manager it also moves up and left by the mat margins.
            var x = -pos.X + Owner.CanvasView.X;
            var y = -pos.Y + Owner.CanvasView.Y;
            if (((IManagerBase)Owner).Owner.IsMatManager) {
                x -= ToSC(mCurrentSizeInfo.MarginLeft);
                y -= ToSC(mCurrentSizeInfo.MarginTop);
            }

            // Margin exposes that placement offset to callers.
            Margin = new DoubleSize(x, y);

            var strokeThickness = StrokeThickness;

            mBack = new Rectangle {
                Width = sizeW,
                Height = sizeH,
                Fill = mBackColor.ToBrush(),
                Visibility = Visibility.Visible
            };
            if (mBorderVisible) {
                mBack.Stroke = mBorderColor.ToBrush();
                mBack.StrokeThickness = strokeThickness;
                // A dashed border uses a 2-on, 2-off pattern; a solid border has no dash array.
                if (mBorderType == CanvasBackLineType.Dashed) {
                    mBack.StrokeDashArray = Util.CreateDashArray(2, 2);
                } else {
                    mBack.StrokeDashArray = null;
                }
            }
            AddShape(mBack, x, y);
            // The work-area outline is drawn twice on the same geometry: a solid white line
            // underneath and an mLineColor dashed line on top, so the gaps between dashes show
            // white.
            var backArea = new PathGeometry(new[] { WorkAreaGeometry });
            mWorkArea = new System.Windows.Controls.Canvas {
                Visibility = mCutAreaVisibility,
                Children = {
                    new System.Windows.Shapes.Path {
                        Data = backArea.ToNativePathGeometry(),
                        Stroke = new SolidColorBrush(Colors.White),
                        StrokeThickness = strokeThickness
                    },
                    new System.Windows.Shapes.Path {
                        Data = backArea.ToNativePathGeometry(),
                        Stroke = new SolidColorBrush(mLineColor),
                        StrokeDashArray = Util.CreateDashArray(2, 2),
                        StrokeThickness = strokeThickness
                    },
                }
            };

            Update();

            // The canvas area is read after Update, from the rectangle's canvas position and
            // actual size.
            CanvasArea = GetBoundsRect(mBack);
            WorkArea = WorkAreaGeometry.GetBounds();

            mGridBack.GridType = mGridType;
            mGridBack.Draw();
            mAlignMark.Draw();

            // The outline goes on the align-mark panel, not this one, at the same offset as the
            // back rectangle.
            mCanvasAlignMark.AddShape(mWorkArea, x, y);
            mCanvasAlignMark.Update();
            // Rulerに状態を変更を通知する。
            ChangedForRuler();
            // Images removed at the start are added back, placed relative to the new back
            // rectangle.
            foreach (var image in imageList) {
                DrawImage(image);
            }

            // The ink canvas was kept in the panel, so here it is only moved to follow the new
            // back rectangle.
            if (InkCanvasData != null) {
                InkCanvasData.UpdateInkCanvasPosition(mBack);
            }

        }

        /// <summary>
        /// Sets the mat type, picks the matching size info and then rebuilds; until a size info
        /// exists, other rebuilds draw nothing.
        /// </summary>
        public void CreateBackFactors(CanvasMatType type, DoubleSize freeSize) {
            Type = type;
            SetCurrentSizeInfo(Type, freeSize);
            CreateBackFactors();
        }

        public void ChangedForRuler() {
            mRulerH?.Draw();
            mRulerV?.Draw();
        }

        /// <summary>
        /// Most types use the whole free size, while RollFeederP uses only its height and
        /// RollFeederL only its width.
        /// </summary>
        private void SetCurrentSizeInfo(CanvasMatType type, DoubleSize freeSize) {

            switch (type) {
                case CanvasMatType.Free:
                    mCurrentSizeInfo = CanvasSizeInfo.GetFreeInfo(freeSize);
                    break;
                case CanvasMatType.Tiling:
                    mCurrentSizeInfo = CanvasSizeInfo.GetTilingInfo(freeSize);
                    break;
                case CanvasMatType.ImageTraceMat:
                    mCurrentSizeInfo = CanvasSizeInfo.GetImageTraceMatInfo(freeSize);
                    break;
                case CanvasMatType.RollFeederP:
                    mCurrentSizeInfo = CanvasSizeInfo.GetRollFeederPInfo(freeSize.H);
                    break;
                case CanvasMatType.RollFeederL:
                    mCurrentSizeInfo = CanvasSizeInfo.GetRollFeederLInfo(freeSize.W);
                    break;
                default:
                    mCurrentSizeInfo = CanvasSizeInfo.GetInfo(type, freeSize);
                    break;
            }
        }

        public DoubleSize GetMatSize(CanvasMatType type) {
            return CanvasSizeInfo.GetMatSize(type, this);
        }

        public DoubleSize GetMatBackSize(CanvasMatType type) {
            return mMat.GetMatBackSize(type, this);
        }

        public bool ContainsMatConfig(CanvasMatType type) {
            return mMat.ContainsMatConfig(type);
        }

        public bool MatEnabled {
            get {
                var matType = CanvasSizeInfo.GetMatType(Type, this);
                // True only when the resolved mat type is Mat12x12 or Mat12x24.
                return matType == CanvasMatType.Mat12x12 || matType == CanvasMatType.Mat12x24;
            }
        }

        /// <summary>
        /// Expects the rulers to exist and does not update mRulerUnit, so rulers recreated later
        /// use the earlier stored unit.
        /// </summary>
        public void SetRulerUnit(UnitConverter.Unit unit) {
            mRulerH.Unit = unit;
            mRulerV.Unit = unit;
        }

        /// <summary>
        /// The rulers are a fixed 16 pixels thick, returned in SC units or pixels; the result is
        /// zero when they are hidden and force is false.
        /// </summary>
        public DoubleSize GetRulerSize(bool needSC, bool force) {
            if (RulerVisible | force) {
                if (needSC) {
                    var value = UnitConverter.PixelToSC(16);
                    return new DoubleSize(value, value);
                } else {
                    return new DoubleSize(16, 16);
                }
            }
            return new DoubleSize(0, 0);
        }

        /// <summary>
        /// The image is drawn at once and then recorded; its Id is given during that first draw, so
        /// the returned value is never -1.
        /// </summary>
        public int DrawImage(IBackgroundImage backgroundImage, double left, double top, double width, double height) {
            var data = new BackgroundImageData(backgroundImage, left, top, width, height);
            DrawImage(data);
            imageList.Add(data);
            return data.Id;
        }

        /// <summary>
        /// Needs mBack to be built, because the image is placed relative to it.
        /// </summary>
        private void DrawImage(BackgroundImageData data) {
            data.DrawImage(Container, mBack);
        }

        /// <summary>
        /// Removes every image from the panel and forgets them, so later rebuilds no longer draw
        /// them.
        /// </summary>
        public void ClearImage() {
            foreach (var data in imageList) {
                Container.Children.Remove(data.Image);
            }
            imageList.Clear();
        }

        public void ClearImage(int id) {
            foreach (var data in imageList) {
                // Only the first match is removed, and the break is needed because changing the
                // list inside foreach would throw on the next step.
                if (data.Id == id) {
                    Container.Children.Remove(data.Image);
                    imageList.Remove(data);
                    break;
                }
            }
        }

        /// <summary>
        ///  InkCanvasのイベントを公開
        /// </summary>
        public event SCMouseEventHandler InkCanvasMouseLeftButtonUp;

        /// <summary>
        /// InkCanvasを作成
        /// </summary>
        public void CreateInkCanvas(double left, double top, double width, double height) {
            // Any earlier ink canvas is removed first, so only one is kept.
            if (InkCanvasData != null) {
                ClearInkCanvas();
            }

            // The ink canvas is positioned against mBack when it is added to the container.
            InkCanvasData = new InkCanvasDraw(left, top, width, height, ((IManagerBase)Owner).Owner);
            InkCanvasData.MouseLeftButtonUp += Data_MouseLeftButtonUp;
            AddInkCanvasData();
        }

        private void AddInkCanvasData() {
            InkCanvasData.AddInkCanvasData(Container, mBack);
        }

        public InkCanvasDraw InkCanvasData;

        public void ChangeInkCanvasMode(ImageTraceUtils.InkCanvasMode InkCanvasMode, int drawWidth, int drawHeight, string drawColor) {
            InkCanvasData.ChangeMode(InkCanvasMode, drawWidth, drawHeight, drawColor);
        }

        public void ClearInkCanvas() {
            // Removes every InkCanvas child in the container, then drops the reference.
            foreach (var ink in Container.Children.OfType<InkCanvas>().ToList()) {
                Container.Children.Remove(ink);
            }

            InkCanvasData = null;
        }

        /// <summary>
        /// InkCanvasのイベントを公開
        /// </summary>
        private void Data_MouseLeftButtonUp(object sender, SCMouseEventArgs e) {
            // Re-raises the ink canvas event to outside listeners with the original sender.
            InkCanvasMouseLeftButtonUp?.Invoke(sender, e);
        }

        /// <summary>
        /// InkCanvasのデータを取得
        /// </summary>
        public byte[] GetDrawData(int width, int height, float xdpi, float ydpi) {
            // Needs an ink canvas created by CreateInkCanvas.
            return InkCanvasData.GetDrawData(width, height, xdpi, ydpi);
        }
    }
}
