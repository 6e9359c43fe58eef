/*
 * Platform-independent half of a drawable figure: it keeps the figure's id, owner, drawing
 * properties and its geometry in Figures, in canvas units, while the platform subclass draws it
 * and raises input events. By default the move, stretch and matrix-apply calls change Figures
 * directly, and GetMatrixValue and SetMatrixTransform describe no extra transform; subclasses that
 * keep a separate transform override them. Every constructed figure enters a shared static list
 * and leaves it only through Destroy. Clone relies on AddFigure to make a figure of the same kind,
 * then copies the geometry and properties onto it.
 */
using System;
using System.Collections.Generic;
using ScanCanvas.Geometry;
using ScanCanvas.InputDevices;
using ScanCanvas.Structures;
using Matrix = ScanCanvas.Geometry.Matrix;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// プラットフォームの図形の基底クラスです。It keeps the geometry the free form edits
    /// (Figures, in canvas units) and the transforms applied to it; the platform subclass draws it
    /// and raises the mouse events.
    /// </summary>
    public abstract class BaseFreeFormElement : IFigure, IUpdatable
    {
        /// <summary>
        /// 生きているすべての図形の一覧です。Destroy removes the figure from it.
        /// </summary>
        protected static readonly List<BaseFreeFormElement> mUIElements = new List<BaseFreeFormElement>();

        /// <summary>
        /// 図形を持つフリーフォームです。
        /// </summary>
        protected IFreeForm mFreeForm;

        /// <summary>
        /// Shared by all figures; Interlocked.Increment gives each constructor a distinct id even
        /// when figures are made on several threads, and the first id is 1.
        /// </summary>
        private static int sLastId;

        /// <param name="manager">所属するManager</param>
        protected BaseFreeFormElement(IManager manager)
        {
            Manager = manager;
            Id = System.Threading.Interlocked.Increment(ref sLastId);
            // Every figure joins mUIElements here and stays referenced by it until Destroy runs.
            mUIElements.Add(this);
        }

        /// <summary>
        /// 図形のIDを取得します。
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// 図形のIDを指定の値にします。
        /// </summary>
        public void ForceSetId(int id)
        {
            // Changes only this figure's id; sLastId is left as it is, so the next constructed
            // figure still takes its number from the counter.
            Id = id;
        }

        /// <summary>
        /// 所属するManagerを取得します。
        /// </summary>
        public IManager Manager { get; }

        /// <inheritdoc/>
        public abstract FigureType Type { get; }

        /// <inheritdoc/>
        public IFreeForm OwnerForm
        {
            // A plain wrapper over mFreeForm, which subclasses can also read directly.
            get { return mFreeForm; }
            set { mFreeForm = value; }
        }

        /// <inheritdoc/>
        public abstract double Width { get; set; }

        /// <inheritdoc/>
        public abstract double Height { get; set; }

        /// <inheritdoc/>
        public abstract double Angle { get; set; }

        /// <inheritdoc/>
        public abstract int ZIndex { get; set; }

        /// <inheritdoc/>
        public abstract bool Visible { get; set; }

        /// <inheritdoc/>
        public virtual bool Transparency { get; set; }

        /// <summary>
        /// ロックされているかを取得または設定します。
        /// </summary>
        public bool Locked { get; set; }

        /// <summary>
        /// マウスイベントを無視するかを取得または設定します。
        /// </summary>
        public bool IgnoreEvent { get; set; }

        /// <inheritdoc/>
        public abstract long StrokeColor { get; set; }

        /// <inheritdoc/>
        public virtual long StrokeThickness { get; set; }

        /// <inheritdoc/>
        public virtual long? FillColor { get; set; }

        /// <inheritdoc/>
        public virtual double[] StrokeDashArray { get; set; }

        /// <inheritdoc/>
        public abstract double StrokeMiterLimit { get; set; }

        /// <inheritdoc/>
        public virtual bool IsImage => false;

        /// <inheritdoc/>
        public virtual string Base64Image => null;

        /// <inheritdoc/>
        public virtual string Base64ThumbnailImage => null;

        /// <inheritdoc/>
        public virtual string Base64ImageTransformed => null;

        /// <inheritdoc/>
        public abstract CursorTypes Cursor { get; }

        /// <inheritdoc/>
        public virtual PathSegmentCollections Figures { get; set; } = new PathSegmentCollections();

        /// <inheritdoc/>
        public virtual PathSegmentCollections ActualFigures => Figures;

        /// <summary>
        /// ミシン目の形状を取得します。
        /// </summary>
        public PathSegmentCollections Perforating { get; private set; }

        /// <inheritdoc/>
        public abstract event SCMouseEventHandler MouseLeftButtonDown;
        /// <inheritdoc/>
        public abstract event SCMouseEventHandler MouseLeftButtonUp;
        /// <inheritdoc/>
        public abstract event SCMouseEventHandler MouseRightButtonDown;
        /// <inheritdoc/>
        public abstract event SCMouseEventHandler MouseRightButtonUp;
        /// <inheritdoc/>
        public abstract event SCMouseEventHandler MouseMove;
        /// <inheritdoc/>
        public abstract event SCMouseEventHandler MouseEnter;
        /// <inheritdoc/>
        public abstract event SCMouseEventHandler MouseLeave;
        /// <inheritdoc/>
        public abstract event SCMouseEventHandler MouseDoubleClick;
        /// <inheritdoc/>
        public abstract event SCQueryCursorEventHandler SCQueryCursor;
        /// <inheritdoc/>
        public abstract event SCKeyEventHandler KeyDown;
        /// <inheritdoc/>
        public abstract event SCKeyEventHandler KeyUp;

        /// <inheritdoc/>
        public abstract void OnMouseLeftButtonUp(object sender, SCMouseEventArgs e);

        /// <inheritdoc/>
        public abstract T GetNativeShape<T>() where T : class;

        /// <summary>
        /// 同じ種類の新しい図形を作ります。
        /// </summary>
        protected abstract IFigure AddFigure(IManager manager);

        /// <summary>
        /// The copy gets this figure's geometry and drawing properties.
        /// </summary>
        public virtual IFigure Clone(IManager manager, bool addToCanvas = true)
        {
            // AddFigure gives a new figure of the subclass's kind; with addToCanvas it goes on the
            // canvas before its properties are copied, and with false it is left off the canvas.
            var ret = AddFigure(manager);
            if (addToCanvas)
            {
                manager.CanvasManager.Add(ret);
            }
            // The copy gets a separate collection from Figures.Clone(). StrokeDashArray is an
            // array, so both figures hold the same one. Locked, IgnoreEvent, Transparency and
            // ZIndex are not copied, and the copy keeps the new id its constructor gave it.
            ret.Figures = Figures.Clone();
            ret.Angle = Angle;
            ret.Visible = Visible;
            ret.StrokeThickness = StrokeThickness;
            ret.StrokeColor = StrokeColor;
            ret.FillColor = FillColor;
            ret.StrokeDashArray = StrokeDashArray;
            ret.StrokeMiterLimit = StrokeMiterLimit;
            return ret;
        }

        /// <inheritdoc/>
        public virtual void Destroy()
        {
            // This only leaves the shared list; a subclass that overrides Destroy has to call
            // this, or the figure stays in mUIElements.
            mUIElements.Remove(this);
        }

        /// <inheritdoc/>
        public virtual Rect GetBounds()
        {
            // Bounds of the edited geometry. GetActualBounds uses ActualFigures, which is Figures
            // unless a subclass overrides it, so here both methods give the same rectangle.
            return Figures.GetBounds();
        }

        /// <inheritdoc/>
        public virtual Rect GetActualBounds()
        {
            return ActualFigures.GetBounds();
        }

        /// <inheritdoc/>
        public abstract bool ContainsPoint(DoublePoint pos);

        /// <inheritdoc/>
        public abstract void SetSelectable(bool canSelect);

        /// <inheritdoc/>
        public abstract void SetGeometryData(PathGeometry pathGeometry, FillRule fillRule = FillRule.EvenOdd);

        /// <inheritdoc/>
        public virtual void UpdatePerforating(PathSegmentCollections geo)
        {
            // Stores the given collection as it is; nothing else in this class sets Perforating.
            Perforating = geo;
        }

        /// <inheritdoc/>
        public abstract void UpdateFigureView();

        /// <summary>
        /// 形状に付けている変換行列を取得します。形状そのものを動かす図形では単位行列です。
        /// </summary>
        public virtual Tuple<double, double, double, double, double, double> GetMatrixValue()
        {
            // The values run m11, m12, m21, m22, offsetX, offsetY; (1, 0, 0, 1, 0, 0) is the
            // identity, so a point such as (3, 4) maps to itself.
            return Tuple.Create(1.0, 0.0, 0.0, 1.0, 0.0, 0.0);
        }

        /// <summary>
        /// 形状に変換行列を付けます。形状そのものを動かす図形では何もしません。
        /// </summary>
        public virtual void SetMatrixTransform(double m11, double m12, double m21, double m22, double offsetX, double offsetY, bool dpiAware = true)
        {
        }

        /// <summary>
        /// 形状を変換行列で変換します。
        /// </summary>
        public virtual void ApplyMatrixTransform(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
        {
            // Bakes the matrix into the geometry itself, unlike SetMatrixTransform, which keeps
            // nothing here.
            Figures.TransformBy(Matrix.Create(m11, m12, m21, m22, offsetX, offsetY));
        }

        /// <inheritdoc/>
        public virtual void ChangeAngleAndFigures(double angle, IRestoreData restoreData)
        {
            // The angle and the geometry are restored together. A clone of the saved figures is
            // taken, so later transforms of Figures act on a collection separate from the one
            // restoreData holds.
            Angle = angle;
            Figures = restoreData.Figures.Clone();
        }

        /// <summary>
        /// 画像を切り抜きます。画像でない図形では何もしません。
        /// </summary>
        public virtual void ClipImage(double x, double y, double w, double h)
        {
        }

        /// <summary>
        /// 画像を形で切り抜きます。画像でない図形では何もしません。
        /// </summary>
        public virtual void CropImage(PathGeometry geo)
        {
        }

        /// <inheritdoc/>
        public virtual void InnerMoveBy(double dx, double dy, UnitConverter.Unit unit, bool isStretching, bool isMoving)
        {
            // dx and dy come in the caller's unit and are turned into canvas units first, because
            // Figures is kept in canvas units; the flags are not used here.
            Figures.TransformBy(Matrix.Translate(UnitConverter.ToSC(dx, unit), UnitConverter.ToSC(dy, unit)));
        }

        /// <inheritdoc/>
        public virtual void RotateBy(bool isRotating, double angle, DoublePoint centerPoint)
        {
            // Only the angle is recorded; the geometry is not turned, and centerPoint is not used
            // here.
            Angle = angle;
        }

        /// <summary>
        /// 形状を指定の点を中心に、画面の軸で拡大縮小します。
        /// </summary>
        public virtual void StretchByRate(double scaleX, double scaleY, bool isStretching, PointPosition pos, DoublePoint oldPoint)
        {
            // Scaling about oldPoint keeps that point still: with scale 2 about (10, 10), the
            // point (15, 10) goes to (20, 10). pos and isStretching are not used here.
            Figures.TransformBy(new ScaleTransform(scaleX, scaleY, oldPoint.X, oldPoint.Y).Matrix);
        }

        /// <summary>
        /// 形状を指定の点を中心に、指定の角度だけ回った軸で拡大縮小します。
        /// </summary>
        public virtual void StretchByRate(double scaleX, double scaleY, DoublePoint fixPoint, double rotationAngle)
        {
            // The order matters. Turning back by rotationAngle lines the stretch axes up with the
            // screen axes, the scale then acts about fixPoint, and turning forward again restores
            // the direction, so the figure stretches along its own turned axes. fixPoint stays
            // still through all three steps.
            Figures.Rotate(-rotationAngle, fixPoint);
            Figures.TransformBy(new ScaleTransform(scaleX, scaleY, fixPoint.X, fixPoint.Y).Matrix);
            Figures.Rotate(rotationAngle, fixPoint);
        }

        /// <inheritdoc/>
        public virtual void BeginRotate(bool isRotating, bool isStretching, bool isMoving, DoublePoint centerPoint, IScanCanvasObject scanCanvasObject)
        {
        }

        /// <inheritdoc/>
        public virtual void EndRotate()
        {
        }

        /// <inheritdoc/>
        public virtual void BeginMoving(bool isRotating, bool isStretching, bool isMoving, DoublePoint centerPoint, IScanCanvasObject scanCanvasObject)
        {
        }

        /// <inheritdoc/>
        public virtual void EndMoving()
        {
        }

        /// <inheritdoc/>
        public virtual void BeginStretch(bool isRotating, bool isStretching, bool isMoving, DoublePoint centerPoint, IScanCanvasObject scanCanvasObject)
        {
        }

        /// <inheritdoc/>
        public virtual void EndStretch()
        {
        }

        /// <inheritdoc/>
        public virtual void EndStretch(double rotationAngle, DoublePoint center)
        {
        }

        /// <inheritdoc/>
        public virtual void UpdateToActualFigure(double angle, DoublePoint centerPoint, IScanCanvasObject scanCanvasObject)
        {
            // Records the angle before UpdateFigureView, so the refreshed view uses it; the other
            // parameters are not used here.
            Angle = angle;
            UpdateFigureView();
        }

        /// <inheritdoc/>
        public virtual PathGeometry GetActualPathGeometry(bool isRotating, bool isStretching, bool isMoving, DoublePoint centerPoint, IScanCanvasObject scanCanvasObject)
        {
            // The flags, centre and object are ignored; the result wraps the figures of
            // ActualFigures.
            return new PathGeometry(ActualFigures.Figures);
        }

        #region IUpdatable

        /// <inheritdoc/>
        public HashSet<UpdateElement> Elements { get; } = new HashSet<UpdateElement>();

        /// <inheritdoc/>
        public void AddElement(UpdateElement Elem)
        {
            // Elements is a set, so adding an element that is already there changes nothing, and
            // removing one that is not there is no error.
            Elements.Add(Elem);
        }

        /// <inheritdoc/>
        public void RemoveElement(UpdateElement Elem)
        {
            Elements.Remove(Elem);
        }

        /// <inheritdoc/>
        public void ClearElement()
        {
            Elements.Clear();
        }

        #endregion
    }
}
