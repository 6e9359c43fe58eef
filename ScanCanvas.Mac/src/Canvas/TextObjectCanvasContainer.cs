/*
 * Runs the canvas layer for entering and editing text: it shows an SCEditField over the canvas and
 * turns the typed text into glyph geometry through a TextGeometryCreator. A new box starts at
 * scale 1 at a given canvas point, while a box for an existing free form first copies that form's
 * text style and scale, and each text change then reshapes the form as a live preview. textBoxPos
 * holds the box position in canvas coordinates and is converted to this layer's coordinates
 * whenever the box is placed, resized or rescaled; rescaling only moves the box once Init has
 * subscribed to the owner's scale change. Mouse-down clears the selection while the text tool is
 * current or a box exists, and mouse-up goes to the text object manager while canvas input is
 * enabled.
 */
using System.Collections.Generic;
using ScanCanvas.DragDrop;
using ScanCanvas.Managers;
using ScanCanvas.Structures;
using ScanCanvas.Tool;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// 「文字」入力/編集用のキャンバスのレイヤーのクラスです
    /// </summary>
    public class TextObjectCanvasContainer : PanelWrapper, ITextObjectCanvasContainer
    {
        /// <summary>
        /// マウス操作が可能か
        /// </summary>
        bool isEditMode;

        /// <summary>
        /// Turning edit mode on always enables canvas input; turning it off hides the box and
        /// disables canvas input only while the text object manager is waiting, otherwise
        /// IsCanvasEnable keeps its value.
        /// </summary>
        public bool IsEditMode
        {
            get => isEditMode;

            set
            {
                isEditMode = value;
                if (value)
                {
                    this.IsCanvasEnable = true;
                }
                else
                {
                    // 文字入力ツールの最中であれば、テキストボックスが表示されたままにして、Canvas入力を無効に
                    if (Owner.Owner.TextObjectCanvasManager.IsWaitingState)
                    {
                        this.textBox?.Hide();
                        this.IsCanvasEnable = false;
                    }
                }
            }
        }

        public bool IsCanvasEnable { get; set; } = false;

        private ScanCanvas.Text.TextGeometryCreator textGeometryCreator;

        const long TextBoxBorderColor = 0xFF0000FF;
        const int TextBoxBorderWidth = 1;

        private Text.SCEditField textBox;

        public ITextBoxProperty TextBoxProperty { get; } = new TextBoxProperty();

        public event SCRoutedEventHandler GotFocus;
        public event SCRoutedEventHandler LostFocus;

        private Structures.DoublePoint textBoxPos;

        /// <summary>
        /// True only while a box exists and is not hidden; HideTextBox nulls the box, so this is
        /// false afterwards.
        /// </summary>
        public bool TextBoxVisibility => this.textBox != null && !this.textBox.Hidden;

        /// <summary>
        /// Fallback family name passed to the geometry creator and used by CalcTextOrigin when the
        /// path's own font can't be built; it stays null when the parameterless constructor is
        /// used.
        /// </summary>
        private string sysFontName { get; }

        public ScanCanvas.Text.TextPath TextPath
        {
            get
            {
                // A new TextPath is built on every read from the box's current text, the style in
                // TextBoxProperty and the current scale, so a text box must exist when this is
                // read.
                return new ScanCanvas.Text.TextPath(
                    this.textBox.Text,
                    "",
                    null,
                    null,
                    TextBoxProperty.FontSize,
                    TextBoxProperty.LetterSpacing,
                    TextBoxProperty.LetterSpacingUnit,
                    TextBoxProperty.FontName,
                    TextBoxProperty.FontStyle.MacFontStyle,
                    TextBoxProperty.FontWeight.MacFontWeight,
                    this.ScaleX,
                    this.ScaleY,
                    TextBoxProperty.FontFaceName);
            }
        }

        public double ScaleX { get; private set; }

        public double ScaleY { get; private set; }

        /// <summary>
        /// Offset added when placing a box over an existing form: nothing on X, 4 on Y.
        /// </summary>
        DoublePoint FocusRingMargin { get; } = new DoublePoint(0, 4);

        public TextObjectCanvasContainer(AppKit.NSView canvas, ScanCanvas.Text.TextGeometryCreator creator)
            : base(canvas)
        {
            textGeometryCreator = creator;

            // Global.MacDefaultFontName wins when set; otherwise the name of the system font at
            // label size is used.
            if (!string.IsNullOrEmpty(Global.MacDefaultFontName))
                sysFontName = Global.MacDefaultFontName;
            else
                sysFontName = ScanCanvas.Text.MacFontInfo.FromNSFont(AppKit.NSFont.SystemFontOfSize(AppKit.NSFont.LabelFontSize)).Name;
        }

        /// <summary>
        /// ScanCanvas.Mac.dllでNew出来るようにするためのコンストラクタ
        /// </summary>
        public TextObjectCanvasContainer()
        {
        }

        public void Init()
        {
            // Must run once Owner is available; without it scale changes do not move an open box.
            Owner.ScaleChanged += OnScaleChanged;
        }

        /// <summary>
        /// Fonts the whole text with the path's font, or with sysFontName plus the path's style
        /// traits, weight and size when that font is null, and measures the glyph path bounds of
        /// one CoreText line. X is the bounds' Left; Y is minus Bottom, or minus Top with flipY.
        /// Example: Left 2, Top -3, Bottom 50 give (2, -50), or (2, 3) with flipY.
        /// </summary>
        public Structures.DoublePoint CalcTextOrigin(ScanCanvas.Text.TextPath textPath, bool flipY = false)
        {
            // AttributedStringを作成
            var attrDictionary = new Foundation.NSMutableAttributedString(textPath.Text);

            var fontSize = (System.nfloat)textPath.FontSize;

            var font = ScanCanvas.Text.MacFontInfo.ToNSFont(textPath);
            if (font == null)
            {
                var fm = AppKit.NSFontManager.SharedFontManager;
                font = fm.FontWithFamily(
                    this.sysFontName,
                    (AppKit.NSFontTraitMask)(long)textPath.FontStyle.MacFontStyle,
                    (System.nint)textPath.FontWeight.MacFontWeight,
                    fontSize);
            }
            // The range spans the string's UTF-16 length, which is the unit NSString ranges count.
            attrDictionary.AddAttribute(AppKit.NSStringAttributeKey.Font,
                                        font,
                                        new Foundation.NSRange(0, textPath.Text.Length));

            // Line作成
            var ctLine = new CoreText.CTLine(attrDictionary);
            var line = ctLine.GetBounds(CoreText.CTLineBoundsOptions.UseGlyphPathBounds);
            return new Structures.DoublePoint((double)line.Left, (double)(flipY ? -line.Top : -line.Bottom));
        }

        private void CreateTextBox()
        {
            // Every box created here gets the focus handlers; HideTextBox removes the lost-focus one again.
            this.textBox = new Text.SCEditField(base.Container);
            this.textBox.GotFocus += TextBox_GotFocus;
            this.textBox.LostFocus += TextBox_LostFocus;
        }

        /// <summary>
        /// 新規にテキストボックスと文字列を作成する
        /// </summary>
        /// <param name="x">新規のテキストボックスのX座標</param>
        /// <param name="y">新規のテキストボックスのY座標</param>
        public void CreateTextBox(double x, double y)
        {
            CreateTextBox();

            // A new box resets scale to 1 but keeps whatever style TextBoxProperty already holds.
            this.ScaleX = 1;
            this.ScaleY = 1;
            this.textBoxPos = new DoublePoint(x, y);

            var newPos = GetTextBoxPos();
            // Empty text and no free form, so no preview handler is attached to this box.
            SetTextBoxPosition(newPos.X, newPos.Y, "", null);
        }
        /// <summary>
        /// 編集中のFreeFormのテキストボックスと文字列を作成する
        /// </summary>
        public void CreateTextBox(IFreeForm freeForm)
        {
            // The form's style is copied into TextBoxProperty before the box exists, so TextPath
            // read from the box later matches the form being edited.
            TextBoxProperty.FontName = freeForm.TextPath.FontName;
            TextBoxProperty.FontStyle = freeForm.TextPath.FontStyle;
            TextBoxProperty.FontWeight = freeForm.TextPath.FontWeight;
            TextBoxProperty.FontSize = freeForm.TextPath.FontSize;
            TextBoxProperty.FillColor = freeForm.FillColor;
            TextBoxProperty.StrokeColor = freeForm.StrokeColor;
            TextBoxProperty.StrokeThickness = freeForm.StrokeThickness;
            TextBoxProperty.LetterSpacing = freeForm.TextPath.LetterSpacing;
            TextBoxProperty.LetterSpacingUnit = freeForm.TextPath.LetterSpacingUnit;
            TextBoxProperty.FontFaceName = freeForm.TextPath.FontFaceName;
            this.ScaleX = freeForm.TextScaleX;
            this.ScaleY = freeForm.TextScaleY;

            CreateTextBox();

            // RotatedをしていないBoundsの左下の座標
            textBoxPos = freeForm.ObjFrame.RotatedBounds.Rect.BottomLeft;

            var newPos = GetTextBoxPos();
            // The box appears at the form's bounds' bottom-left converted to layer coordinates,
            // shifted by FocusRingMargin.
            SetTextBoxPosition(newPos.X + FocusRingMargin.X, newPos.Y + FocusRingMargin.Y, freeForm.TextPath.Text, freeForm);
        }

        /// <summary>
        /// Adds the canvas view's Pos to the stored canvas point and converts the result from the
        /// canvas view into this layer's coordinates.
        /// </summary>
        private DoublePoint GetTextBoxPos()
        {
            var edAct = textBoxPos; // Canvas上の座標（スクロールにより移動していない）
            edAct.AddXY(this.Owner.CanvasView.Pos);
            return this.Owner.CanvasView.ConvertPointTo(edAct, this);
        }

        private void SetTextBoxPosition(double x, double y, string text, IFreeForm freeForm)
        {
            // Show comes before setting Text, so the field is placed and focused first and then
            // resized to fit the text.
            this.textBox.Show(x, y);
            this.textBox.Text = text;

            // フォントサイズ等の変更時は、選択範囲にプレビュー
            if (freeForm != null)
            {
                var oldTextPath = freeForm.TextPath.Clone(freeForm);         // 座標を調整するため、現在のTextPathとBoundsを取っておく
                var oldBounds = freeForm.ObjFrame.RotatedBounds;

                // A handler is added per call and captures the form's text path and bounds from
                // before editing, so each change is previewed relative to the original position.
                this.textBox.TextChanged += (sender, e) => { PreviewTextObject(freeForm, oldTextPath, oldBounds); };
            }
        }

        /// <summary>
        /// Copies the box's text and style into the form's path and rebuilds the form's figures.
        /// Path-fitted forms get glyphs laid along their path, or no figures when that yields null;
        /// other forms get glyphs from the box text, are stretched by ScaleX and ScaleY, take the
        /// scale into their path, and are moved through the text object manager to line up with
        /// their old origin.
        /// </summary>
        private void PreviewTextObject(IFreeForm freeForm, ScanCanvas.Text.TextPath oldTextPath, Figure.RotatedRect oldBounds)
        {
            // 文字列は入力ボックスの文字列で置換
            TextPath.CopyTo(freeForm.TextPath);
            // The trim applies to the form's copy only; the box keeps any leading and trailing
            // spaces.
            freeForm.TextPath.Text = freeForm.TextPath.Text.Trim();
            List<Figure.PathSegmentCollection> anFigures;
            if (freeForm.IsPathFitting)  // パス入力時はパスに合わせて作成
            {
                GetGeometryStringAndFontName(freeForm.TextPath);
                var pathSeg = GetGeometryString(freeForm.TextPath, true)?.FitGeometryOnPath(false);
                anFigures = pathSeg?.Figures ?? new Figure.PathSegmentCollections().Figures;
                freeForm.Figure.Figures.Assign(anFigures);
                freeForm.UpdateFigurePoint();
            }
            else
            {
                // テキストボックスの文字列からFreeFormの形状を作る
                anFigures = GetInputTextPath();

                // 高さ/幅を維持
                freeForm.Figure.Figures.Assign(anFigures);
                freeForm.StretchByRate(this.ScaleX, this.ScaleY);

                freeForm.TextPath.ScaleX = ScaleX;
                freeForm.TextPath.ScaleY = ScaleY;

                Owner.Owner.TextObjectCanvasManager.AdjustTextFreeFormOrigin(oldTextPath, oldBounds, freeForm);
            }
        }

        /// <summary>
        /// Returns an empty list for empty text or when the glyphs yield no figure, so the caller
        /// can pass the result straight to Assign.
        /// </summary>
        private List<Figure.PathSegmentCollection> GetInputTextPath()
        {
            if (string.IsNullOrEmpty(this.textBox.Text))
            {
                return new List<Figure.PathSegmentCollection>();
            }

            var geometryString = GetGeometryString();

            var item = geometryString.GetFigure(true);
            if (item == null)
            {
                return new List<Figure.PathSegmentCollection>();
            }
            return item.Figures;
        }

        /// <summary>
        /// Does nothing when no box exists, so size and scale events after HideTextBox are ignored.
        /// </summary>
        private void UpdateTextBoxPosition()
        {
            if (textBox == null)
                return;

            var p = GetTextBoxPos();

            this.textBox.SetFrameOrigin(p.X, p.Y);
        }

        /// <summary>
        /// textから幾何学文字列を生成する
        /// サイズは作成後に調整する
        /// ※幾何学文字列の作成方法は、Text.GeometryCreator参照
        /// </summary>
        /// <returns>幾何学文字列</returns>
        public SVGText GetGeometryString()
        {
            // The creator's GeometryFontName is read after CreateGeometryString, and the result is
            // anchored at the box's canvas point.
            var glyphs = textGeometryCreator.CreateGeometryString(TextPath, this.sysFontName);
            var fontName = textGeometryCreator.GeometryFontName;

            return new SVGText
            {
                Glyphs = glyphs,
                Origin = textBoxPos,
                FontName = fontName
            };
        }

        /// <summary>
        /// TextPathから幾何学文字列を生成する
        /// サイズは作成後に調整する
        /// ※幾何学文字列の作成方法は、Text.GeometryCreator参照
        /// </summary>
        /// <param name="textPath">対象のTextPath</param>
        public ScanCanvas.Text.GlyphCollection GetGeometryString(ScanCanvas.Text.TextPath textPath, bool excludeOverlap)
        {
            return textGeometryCreator.CreateGeometryString(textPath, this.sysFontName);
        }

        /// <summary>
        /// TextPathから幾何学文字列を生成し、フォント名と共に原点0のSVGTextとして返す
        /// </summary>
        /// <param name="textPath">対象のTextPath</param>
        public SVGText GetGeometryStringAndFontName(ScanCanvas.Text.TextPath textPath)
        {
            var geometryString = GetGeometryString(textPath, true);

            var fontName = textGeometryCreator.GeometryFontName;

            // Unlike GetGeometryString(), the origin here is zero rather than the box position.
            return new SVGText() { Glyphs = geometryString, Origin = new Structures.DoublePoint(), FontName = fontName };
        }

        /// <summary>
        /// テキストボックスを非表示にする
        /// </summary>
        public void HideTextBox()
        {
            if (textBox == null)
                return;

            // LostFocus is detached before the field is hidden and removed, so no lost-focus event
            // from this box reaches listeners once hiding starts.
            textBox.LostFocus -= TextBox_LostFocus;
            textBox.Hide();
            textBox.Destroy();
            // Clearing the reference makes TextBoxVisibility false and turns later position
            // updates into no-ops; the container is then marked for redisplay.
            textBox = null;
            base.Container.NeedsDisplay = true;
        }

        public override void OnMouseDown(object sender, SCMouseEventArgs args)
        {
            if (args.Handled)
            {
                return;
            }

            // While the text tool is current or a box is open, a mouse-down clears the selection
            // and is marked handled, so later handlers that check Handled skip it.
            if (Owner.Owner.ToolManager.Current is ToolInputText || textBox != null)
            {
                Owner.Owner.ClearSelection();
                args.Handled = true;
                return;
            }
        }

        public override void OnMouseUp(object sender, SCMouseEventArgs args)
        {
            if (args.Handled)
            {
                return;
            }

            // Mouse-up goes to the text object manager only while canvas input is enabled;
            // otherwise it stays unhandled.
            if (IsCanvasEnable)
            {
                Owner.Owner.TextObjectCanvasManager.CanvasMouseUp(sender, args);
                args.Handled = true;
            }
        }

        public void OnSizeChanged()
        {
            UpdateTextBoxPosition();
        }

        private void OnScaleChanged(object sender, SCCanvasEventArgs e)
        {
            UpdateTextBoxPosition();
        }

        /// <summary>
        /// Re-raises the box's focus events with this container as sender and empty arguments.
        /// </summary>
        private void TextBox_GotFocus(object sender, System.EventArgs e)
        {
            this.GotFocus?.Invoke(this, System.EventArgs.Empty);
        }

        private void TextBox_LostFocus(object sender, System.EventArgs e)
        {
            this.LostFocus?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
