/*
 * Runs text entry on the canvas as a two-state machine held in editState. In WaitingState a canvas
 * mouse-up opens a new text box at the click point, and Edit opens a text box on an existing
 * free-form; in EditingState a mouse-up, lost focus or EndTextEdit turns the text box's geometry
 * into a new free-form or updates the edited one, then returns a fresh WaitingState. Each state
 * method returns the next state, which the manager stores. The container's edit-mode flag, set by
 * BeginTextEditMode and EndTextEditMode, is separate from this state and decides whether the
 * canvas stays enabled after an edit. Helpers build glyphs and compute the shift that keeps edited
 * text in place.
 */
using System;
using System.Collections.Generic;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Group;
using ScanCanvas.Messages;
using ScanCanvas.Structures;

namespace ScanCanvas.Text
{
    public class TextObjectCanvasManager : ITextObjectCanvasManager
    {
        public bool IsEditMode
        {
            get { return this.canvasTextObject.IsEditMode; }
        }

        public FontInfo FontInfo { get; set; }

        public double FontSize { get; set; } = DefaultFontSize;

        /// <summary>
        /// Non-null only while editing an existing free-form; a new-text edit and the waiting state
        /// both give null.
        /// </summary>
        public IFreeForm FreeForm => (this.editState as EditingState)?.FreeForm;

        public double LetterSpacing { get; set; }

        public Geometry.UnitConverter.Unit LetterSpacingUnit { get; set; }

        public bool IsWaitingState => this.editState is WaitingState;

        public const double DefaultFontSize = 72;

        private ITextObjectCanvasContainer canvasTextObject;
        private Manager manager;
        private TextObjectEditState editState;

        public TextObjectCanvasManager(ITextObjectCanvasContainer canvasTextObject, Manager manager)
        {
            this.canvasTextObject = canvasTextObject;
            this.manager = manager;
            // Starts waiting; the LostFocus subscription below makes losing focus end any edit in
            // progress.
            this.editState = new WaitingState(this.manager, this.canvasTextObject, this);
            this.canvasTextObject.LostFocus += this.TextBoxLostFocus;
        }

        private void TextBoxLostFocus(object sender, EventArgs e)
        {
            this.EndTextEdit();
        }


        private void SCObjectMouseDownReceiver(SCMessageBase msg)
        {

        }

        public GlyphCollection GetGeometryString(TextPath textPath, bool excludeOverlap = false)
        {
            // The result is also cached on the path, which lets FittingToPath skip regeneration
            // when glyphs already exist.
            GlyphCollection result = canvasTextObject.GetGeometryString(textPath, excludeOverlap);
            textPath.Glyphs = result;
            return result;
        }

        public SVGText GetGeometryStringAndFontName(TextPath textPath)
        {
            SVGText result = canvasTextObject.GetGeometryStringAndFontName(textPath);

            //get_GeometryString フォントが決まる前に呼ばれる場合がある。
            //その際、result.fontNameを返すようにしていたが、undo-redo等で復元する場合にフォント名が各世代で共通になる問題が発覚。
            //対処として、Clone内で FontName = macFontName 相当を行っているのをやめて、ここで対処する。
            if (textPath.FontName != result.FontName)
                textPath.FontName = result.FontName;

            // Assigned after the font name because the FontName setter clears Glyphs; in the other
            // order the cached glyphs would be lost at once.
            textPath.Glyphs = result.Glyphs;
            return result;
        }

        public void BeginTextEditMode()
        {
            // Calling again while already in edit mode does nothing, so the message is sent once
            // per entry.
            if (this.canvasTextObject.IsEditMode)
            {
                return;
            }

            this.canvasTextObject.IsEditMode = true;
            this.manager.MessageCenter.Send(new TextMessage_BeginEditMode());

            // Any state without a free-form, whether waiting or a new-text edit, is replaced by a
            // fresh WaitingState; an edit of an existing free-form is kept.
            if ((this.editState as EditingState)?.FreeForm == null)
            {
                this.editState = new WaitingState(this.manager, this.canvasTextObject, this);
            }
        }

        public void EndTextEditMode()
        {
            if (!this.canvasTextObject.IsEditMode)
            {
                return;
            }

            // Only the flag is cleared; a text edit in progress keeps running, and when it ends
            // EditingState sees the flag off and disables the canvas.
            this.canvasTextObject.IsEditMode = false;
            this.manager.MessageCenter.Post(new TextMessage_EndEditMode());

            this.manager.MessageCenter.RemoveReceiver(this.SCObjectMouseDownReceiver);
        }

        public void CanvasMouseUp(object sender, SCMouseEventArgs e)
        {
            // The current state decides the transition: waiting opens a new text box, editing ends
            // the edit.
            this.editState = this.editState.CanvasMouseUp(e);
        }

        public void Edit(IFreeForm freeForm)
        {
            // The canvas is enabled before the editing state builds the text box; the previous
            // state is replaced without EndEdit being called on it.
            this.canvasTextObject.IsCanvasEnable = true;
            this.editState = new EditingState(this.manager, this.canvasTextObject, this, freeForm);
        }

        public void EndTextEdit()
        {
            // In waiting state this returns the same state and changes nothing.
            this.editState = this.editState.EndEdit();
        }

        public bool ExistTextObject(object sender, SCMouseEventArgs e)
        {
            // False without a selected layer or event data, so callers need no null checks of
            // their own.
            if (this.manager?.LayerManager?.Selected == null || e == null)
            {
                return false;
            }

            var existTextObject = this.manager.LayerManager.Selected.FindTextObject(e.CanvasPosition);
            // A locked or hidden text object counts as absent.
            if (existTextObject == null || existTextObject.Locked || !existTextObject.Visible)
            {
                return false;
            }

            return true;
        }

        public void FittingToPath(PathFittingGroup group)
        {
            var textFreeForm = group.TextFreeForm;

            if (textFreeForm.TextPath.Glyphs == null)
            {
                // Glyphs may have been cleared by a font change; regenerate them once before
                // fitting.
                this.GetGeometryString(textFreeForm.TextPath);
            }

            // If generation still produced no glyphs, the text is left unfitted.
            if (textFreeForm.TextPath.Glyphs == null)
            {
                return; //邪道だがこんなとき用
            }

            if (group.PathFreeForm.IsBlank())
            {
                return;
            }

            // The text free-form's figures are replaced by the glyphs laid along the path, then
            // its figure points are refreshed to match.
            PathSegmentCollections fittingFigure = textFreeForm.TextPath.Glyphs.FitGeometryOnPath();
            textFreeForm.Figure.Figures.Assign(fittingFigure.Figures);

            textFreeForm.UpdateFigurePoint();
        }

        /// <summary>
        /// 回転原点から矩形左上の座標、テキストの描画原点の座標の差を求める
        /// </summary>
        public DoublePoint CalcTextObjectOffset(TextPath oldTextPath, TextPath newTextPath)
        {
            // Same text means the same origin, so no offset is needed and the origin calculation
            // is skipped.
            if (oldTextPath.Text == newTextPath.Text)
            {
                return new DoublePoint(0, 0);
            }
            var oldOrigin = this.canvasTextObject.CalcTextOrigin(oldTextPath, this.canvasTextObject.ScaleY < 0);
            var newOrigin = this.canvasTextObject.CalcTextOrigin(newTextPath, this.canvasTextObject.ScaleY < 0);
            // Origin shifts are scaled into canvas units. Example: old origin X 10, new 4, ScaleX
            // 2 gives offsetX 12; a negative ScaleY also flips the sign of offsetY and is passed
            // to CalcTextOrigin as the flipped flag.
            double offsetX = (oldOrigin.X - newOrigin.X) * this.canvasTextObject.ScaleX;
            double offsetY = (oldOrigin.Y - newOrigin.Y) * this.canvasTextObject.ScaleY;

            var angle = this.FreeForm?.Angle ?? 0;
            // The offset is rotated by the edited free-form's angle, or by 0 when no existing
            // free-form is being edited.
            var offset = new Vector2D(offsetX, offsetY).Rotate(Angle.FromDegrees(angle));

            return new DoublePoint(offset.X, offset.Y);
        }

        public void AdjustTextFreeFormOrigin(TextPath oldTextPath, RotatedRect oldBounds, IFreeForm freeForm)
        {
            var offset = this.CalcTextObjectOffset(oldTextPath, freeForm.TextPath);
            // A horizontally flipped text keeps its old top-right corner instead of its top-left,
            // each moved back by the offset so the text origin stays where it was.
            if (freeForm.TextScaleX >= 0)
            {
                freeForm.MoveToTopLeft(new DoublePoint(oldBounds.TopLeft.X - offset.X, oldBounds.TopLeft.Y - offset.Y));
            }
            else
            {
                freeForm.MoveToTopRight(new DoublePoint(oldBounds.TopRight.X - offset.X, oldBounds.TopRight.Y - offset.Y));
            }
        }

        /// <summary>
        /// Base of the edit states; each handler returns the state the manager should hold next,
        /// possibly itself.
        /// </summary>
        public abstract class TextObjectEditState
        {
            public IManager Manager { get; }

            public ITextObjectCanvasContainer CanvasTextObject { get; }

            public TextObjectCanvasManager TextObjectCanvasManager { get; }

            protected TextObjectEditState(IManager manager, ITextObjectCanvasContainer canvasTextObject, TextObjectCanvasManager textObjectCanvasManager)
            {
                this.Manager = manager;
                this.CanvasTextObject = canvasTextObject;
                this.TextObjectCanvasManager = textObjectCanvasManager;
            }

            public abstract TextObjectEditState CanvasMouseUp(SCMouseEventArgs e);
            public abstract TextObjectEditState EndEdit();
        }

        public class WaitingState : TextObjectEditState
        {
            public WaitingState(IManager manager, ITextObjectCanvasContainer canvasTextObject, TextObjectCanvasManager textObjectCanvasManager) : base(manager, canvasTextObject, textObjectCanvasManager)
            {
            }

            public override TextObjectEditState CanvasMouseUp(SCMouseEventArgs e)
            {
                // Opens a new text box at the click's canvas coordinates.
                return new EditingState(this.Manager, this.CanvasTextObject, this.TextObjectCanvasManager, e.CanvasPosition.X, e.CanvasPosition.Y);
            }

            public override TextObjectEditState EndEdit()
            {
                return this;
            }
        }

        public class EditingState : TextObjectEditState
        {
            public IFreeForm FreeForm { get; }

            /// <summary>
            /// Text at the start of an existing edit, compared at EndEdit to decide what is passed
            /// to Unprohibit.
            /// </summary>
            private string oldText;

            public EditingState(IManager manager, ITextObjectCanvasContainer canvasTextObject, TextObjectCanvasManager textObjectCanvasManager, double x, double y) : base(manager, canvasTextObject, textObjectCanvasManager)
            {
                this.CreateTextBox(x, y);
                this.Manager.MessageCenter.Post(new TextMessage_BeginTextEdit());
            }

            /// <summary>
            /// Pen values are read from the shared setting on each use, so the text box and the
            /// created free-form get the pen current at that time.
            /// </summary>
            private long FillColor => TextCommonSetting.Instance.Pen.FillColor;

            private long StrokeColor => TextCommonSetting.Instance.Pen.StrokeColor;

            private int StrokeWidth => TextCommonSetting.Instance.Pen.StrokeThickness;

            private void CreateTextBox(double x, double y)
            {
                // FontInfo must be set before a new text edit starts; all box properties are
                // copied from the manager before the box is created so it opens with them.
                this.CanvasTextObject.TextBoxProperty.FontName = this.TextObjectCanvasManager.FontInfo.FontName;
                this.CanvasTextObject.TextBoxProperty.FontStyle = this.TextObjectCanvasManager.FontInfo.FontStyle;
                this.CanvasTextObject.TextBoxProperty.FontWeight = this.TextObjectCanvasManager.FontInfo.FontWeight;
                this.CanvasTextObject.TextBoxProperty.FontSize = this.TextObjectCanvasManager.FontSize;
                this.CanvasTextObject.TextBoxProperty.LetterSpacing = this.TextObjectCanvasManager.LetterSpacing;
                this.CanvasTextObject.TextBoxProperty.LetterSpacingUnit = this.TextObjectCanvasManager.LetterSpacingUnit;
                this.CanvasTextObject.TextBoxProperty.FillColor = this.FillColor;
                this.CanvasTextObject.TextBoxProperty.StrokeColor = this.StrokeColor;
                this.CanvasTextObject.TextBoxProperty.StrokeThickness = this.StrokeWidth;
                this.CanvasTextObject.TextBoxProperty.FontFaceName = this.TextObjectCanvasManager.FontInfo.FontFaceName;
                this.CanvasTextObject.CreateTextBox(x, y);
            }

            public EditingState(IManager manager, ITextObjectCanvasContainer canvasTextObject, TextObjectCanvasManager textObjectCanvasManager, IFreeForm freeForm) : base(manager, canvasTextObject, textObjectCanvasManager)
            {
                this.FreeForm = freeForm;
                this.oldText = freeForm.TextPath.Text;
                // History is held off for the whole edit of an existing free-form; EndEdit
                // releases it.
                this.Manager.HistoryManager.Prohibit(true);
                canvasTextObject.CreateTextBox(freeForm);
                this.Manager.MessageCenter.Post(new TextMessage_BeginTextEdit());
            }

            public override TextObjectEditState CanvasMouseUp(SCMouseEventArgs e)
            {
                return this.EndEdit();
            }

            public override TextObjectEditState EndEdit()
            {
                if (this.FreeForm == null)
                {
                    // For new text, history is held off only while the free-form is created;
                    // finally releases it even if creation throws.
                    this.Manager.HistoryManager.Prohibit(true);
                    try
                    {
                        this.CreateFreeForm();
                    }
                    finally
                    {
                        this.Manager.HistoryManager.Unprohibit(true);
                    }
                }
                else
                {
                    try
                    {
                        this.UpdateFreeForm(this.FreeForm);
                    }
                    finally
                    {
                        // Passes whether the text changed since the edit began.
                        this.Manager.HistoryManager.Unprohibit(this.FreeForm.TextPath.Text != oldText);
                    }
                }

                this.CanvasTextObject.HideTextBox();
                this.Manager.MessageCenter.Post(new TextMessage_EndTextEdit());
                // The canvas is disabled only once edit mode has been turned off.
                if (!this.CanvasTextObject.IsEditMode)
                {
                    this.CanvasTextObject.IsCanvasEnable = false;
                }

                return new WaitingState(this.Manager, this.CanvasTextObject, this.TextObjectCanvasManager);
            }

            private void UpdateFreeForm(IFreeForm freeForm)
            {
                var svgText = this.CanvasTextObject.GetGeometryString();
                var fontName = svgText.FontName;
                // No glyphs from the text box: the free-form is selected and then removed instead
                // of updated.
                if (svgText.Glyphs == null)
                {
                    this.Manager.SelectionManager.SelectAndEdit(freeForm);
                    freeForm.Remove();
                    return;
                }
                // For text fitted on a path the figure is not replaced here; only the font name
                // and trimmed text change, and the group resets its angle.
                var parentGroup = freeForm.Parent as PathFittingGroup;
                if (parentGroup != null)
                {
                    freeForm.TextPath.FontName = fontName;
                    freeForm.TextPath.Text = this.CanvasTextObject.TextPath.Text.Trim();
                    parentGroup.ResetAngle();
                }
                else
                {
                    var figure = svgText.GetFigure(false);
                    // The old path and bounds are captured before the figure and path are
                    // replaced, for the origin adjustment below.
                    var oldTextPath = freeForm.TextPath.Clone(freeForm);
                    var oldBounds = freeForm.ObjFrame.RotatedBounds;
                    freeForm.Figure.Figures.Assign(figure.Figures);

                    freeForm.TextPath = this.CanvasTextObject.TextPath.Clone(freeForm);
                    // Setting FontName through the property stamps the current OS into OsType and
                    // clears Glyphs.
                    freeForm.TextPath.FontName = fontName;
                    freeForm.TextPath.Text = freeForm.TextPath.Text.Trim();
                    // The new figure is stretched by the text box scale anchored at top-left, and
                    // the same scale is stored on the path.
                    freeForm.StretchByRate(this.CanvasTextObject.ScaleX, this.CanvasTextObject.ScaleY, PointPosition.TopLeft);
                    freeForm.TextPath.ScaleX = this.CanvasTextObject.ScaleX;
                    freeForm.TextPath.ScaleY = this.CanvasTextObject.ScaleY;

                    //旧Bounds非回転状態
                    this.TextObjectCanvasManager.AdjustTextFreeFormOrigin(oldTextPath, oldBounds, freeForm);
                }

                freeForm.Visible = true;

                this.Manager.SelectionImpl.SelectAndEdit(freeForm);
            }

            private void CreateFreeForm()
            {
                var svgText = this.CanvasTextObject.GetGeometryString();
                var figure = svgText.GetFigure(false);
                // Nothing is added when the text box yields no figure.
                if (figure != null)
                {
                    var newFreeForm = FreeFormBuilder.Create(this.Manager, true, figure);
                    newFreeForm.FillColor = this.FillColor;
                    newFreeForm.StrokeColor = this.StrokeColor;
                    newFreeForm.SetStrokeThickness(this.StrokeWidth);
                    var textPath = this.CanvasTextObject.TextPath.Clone(newFreeForm);
                    textPath.FontName = svgText.FontName;
                    textPath.Text = textPath.Text.Trim();
                    newFreeForm.TextPath = textPath;
                    newFreeForm.Name = "";
                    this.Manager.SCObjectImpl.AddFreeFormToCanvas(newFreeForm);
                }
            }
        }
    }
}
