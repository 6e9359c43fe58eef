/*
 * Provides on-canvas text editing with a WPF TextBox whose own glyphs are transparent; instead it
 * paints the text as filled and stroked outline geometry inside a dashed border.
 * TextObjectCanvasContainer creates the box either empty at a point or from an existing free-form
 * text object, and keeps the box's anchor in canvas-view coordinates. It recomputes the border's
 * offset and position whenever the text, the box size or the canvas scale changes.
 * GetGeometryString turns the typed text into glyph geometry anchored at that position. Init must
 * run after construction so that scale changes are followed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using ScanCanvas.Text;
using Input = System.Windows.Input;
using Point = System.Windows.Point;
using Transform = System.Windows.Media.Transform;
using ScaleTransform = System.Windows.Media.ScaleTransform;
using RotateTransform = System.Windows.Media.RotateTransform;
using TranslateTransform = System.Windows.Media.TranslateTransform;
using TransformGroup = System.Windows.Media.TransformGroup;

namespace ScanCanvas.Canvas
{
	public class TextBoxProperty : ITextBoxProperty
	{
		public string FontName { get; set; }
		public ScanCanvas.Text.FontStyle FontStyle { get; set; } = ScanCanvas.Text.FontStyle.FromWin(WinFontStyles.Normal);
		public ScanCanvas.Text.FontWeight FontWeight { get; set; } = ScanCanvas.Text.FontWeight.FromWin(WinFontWeights.Normal);
		public long FillColor { get; set; } = 0xff000000;
		public long StrokeColor { get; set; } = 0xff000000;
		public int StrokeThickness { get; set; } = 10;
		public double FontSize { get; set; } = 72;
		public UnitConverter.Unit LetterSpacingUnit { get; set; }
			= UnitConverter.Unit.Point;
		public double LetterSpacing { get; set; }
		public string FontFaceName { get; set; }
	}

	public class SCTextBox : System.Windows.Controls.TextBox
	{
		internal TextObjectCanvasContainer Container;

		/// <summary>
		/// The box's foreground is transparent, so this draws the visible text itself;
		/// whitespace-only text draws nothing extra. The pen width is divided by the smaller
		/// absolute text scale because the box's LayoutTransform enlarges it again. For example,
		/// StrokeThickness 10, canvas scale 0.5, ScaleX 2 and ScaleY -4 give 10 × 0.5 / 2 = 2.5.
		/// </summary>
		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
			if (string.IsNullOrEmpty(Text.Trim()))
			{
				return;
			}

			System.Windows.Media.Geometry geo = Container.CreateFormattedText(Container.TextPath, Container.Owner.Scale).BuildGeometry(Origin);
			var thickness = Container.TextBoxProperty.StrokeThickness *
				Container.Owner.Scale / Math.Min(Math.Abs(Container.ScaleX), Math.Abs(Container.ScaleY));
			drawingContext.DrawGeometry(
				Util.ToBrush(Container.TextBoxProperty.FillColor),
				new Pen(Util.ToBrush(Container.TextBoxProperty.StrokeColor), thickness)
				{
					MiterLimit = 4
				},
				geo);
		}
		/// <summary>
		/// OnRender and CalcTextOrigin both build geometry at this point, so the measured bounds
		/// match what is drawn.
		/// </summary>
		internal static readonly Point Origin = new Point(3, 0);
	}

	public class TextObjectCanvasContainer : PanelWrapper, ITextObjectCanvasContainer
	{
		const long TextBoxBorderColor = 0xff0000ff;
		const int TextBoxBorderWidth = 1;

		bool isEditMode;

		SCTextBox textBox;

		/// <summary>
		/// Null whenever no box is shown; HideTextBox clears it, and IsEditMode, TextBoxVisibility
		/// and UpdateTextBoxPosition test it before use.
		/// </summary>
		Border border;

		public ITextBoxProperty TextBoxProperty { get; } = new TextBoxProperty();

		TextGeometryCreator textGeometryCreator;

		System.Windows.Input.Cursor mDefaultCursor;

		string textBoxFontName;

		/// <summary>
		/// Anchor of the text in the canvas view's coordinates; SetBorderPos converts it to this
		/// panel's coordinates, and text changes shift it.
		/// </summary>
		DoublePoint textBoxPos;

		/// <summary>
		/// Text path as of the last text change, compared with the current one to work out how far
		/// the anchor must move.
		/// </summary>
		TextPath oldTextPath;

		Transform border_ScaleTransform;
		Transform border_RotateTransform;
		Transform border_TranslateTransform;

		/// <summary>
		/// Canvas scale last seen by TextBoxSizeChanged, used to tell resizes caused by zooming
		/// apart from resizes caused by typing.
		/// </summary>
		double canvasScale;
		/// <summary>
		/// Turning edit mode on always enables the panel. Turning it off hides the box and disables
		/// the panel only while the text manager is waiting; otherwise the panel keeps its state.
		/// </summary>
		public bool IsEditMode
		{
			get
			{
				return isEditMode;
			}
			set
			{
				isEditMode = value;
				if (value == true)
				{
					IsCanvasEnable = true;
				}
				else if (Owner.Owner.TextObjectCanvasManager.IsWaitingState)
				{
					if (border != null)
					{
						HideTextBox();
					}
					IsCanvasEnable = false;
				}
			}
		}

		public bool IsCanvasEnable
		{
			get
			{
				return !Transparent;
			}
			set
			{
				Transparent = !value;
			}
		}

		/// <summary>
		/// A null background lets WPF hit-testing pass through the empty panel, while a Transparent
		/// brush catches mouse input without painting anything.
		/// </summary>
		bool Transparent
		{
			get
			{
				return Container.Background == null;
			}
			set
			{
				Container.Background = value ? null : new SolidColorBrush(Colors.Transparent);
			}
		}

		/// <summary>
		/// Built fresh on each read from the box's current text and the stored style, so it needs a
		/// created text box.
		/// </summary>
		public TextPath TextPath => new TextPath(
			textBox.Text,
			TextBoxProperty.FontName,
			TextBoxProperty.FontStyle.WinFontStyle,
			TextBoxProperty.FontWeight.WinFontWeight,
			TextBoxProperty.FontSize,
			TextBoxProperty.LetterSpacing,
			TextBoxProperty.LetterSpacingUnit,
			"",
			0,
			-1,
			ScaleX,
			ScaleY,
			"");
		public bool TextBoxVisibility
		{
			get
			{
				return border != null && border.Visibility == Visibility.Visible;
			}
		}

		public double ScaleX
		{
			get; private set;
		}

		public double ScaleY
		{
			get; private set;
		}

		public event SCRoutedEventHandler GotFocus;
		public event SCRoutedEventHandler LostFocus;

		/// <summary>
		/// When the global default font name is empty, the font name falls back to the family of a
		/// freshly created TextBox; it is passed to every glyph conversion.
		/// </summary>
		public TextObjectCanvasContainer(System.Windows.Controls.Panel canvas, TextGeometryCreator creator)
			: base(canvas)
		{
			mDefaultCursor = Container.Cursor;
			textGeometryCreator = creator;
			if (Global.WindowsDefaultTextBoxFont != "")
			{
				textBoxFontName = Global.WindowsDefaultTextBoxFont;
			}
			else
			{
				textBoxFontName = new System.Windows.Controls.TextBox().FontFamily.Source;
			}

			this.MouseLeftButtonUp += OnMouseLeftButtonUp;
			this.MouseLeftButtonDown += OnMouseLeftButtonDown;
		}

		public TextObjectCanvasContainer()
		{
		}

		protected override bool NeedEvent()
		{
			return true;
		}

		/// <summary>
		/// Seeds canvasScale so the first resize after it is not mistaken for a zoom.
		/// </summary>
		public void Init()
		{
			Owner.ScaleChanged += CanvasManager_ScaleChanged;
			canvasScale = Owner.Scale;

		}
		void CanvasManager_ScaleChanged(object sender, SCCanvasEventArgs e)
		{
			this.ScaleChanged();
		}

		void OnMouseLeftButtonUp(object sender, SCMouseEventArgs e)
		{
			// When the panel is disabled the event is left unhandled and keeps routing.
			if (!this.IsCanvasEnable)
				return;
			Owner.Owner.TextObjectCanvasManager.CanvasMouseUp(sender, e);
			e.Handled = true;
		}
		void OnMouseLeftButtonDown(object sender, SCMouseEventArgs e)
		{
			// Mouse-down clears the selection whether or not the panel is enabled.
			Owner.Owner.ClearSelection();
			e.Handled = true;
		}

		/// <summary>
		/// Builds a new box and border, resets the stored border transforms and snapshots the text
		/// path, but does not position or show them; SetTextBoxPosition does that.
		/// </summary>
		void CreateTextBox()
		{
			textBox = new SCTextBox()
			{
				Container = this,
				FontFamily = FontFamilyManager.GetFontFamily(TextBoxProperty.FontName),
				Foreground = new SolidColorBrush(Colors.Transparent),
				FontSize = TextBoxProperty.FontSize * Owner.Scale,
				FontStyle = TextUtils.GetFontStyle(TextBoxProperty.FontStyle.WinFontStyle),
				FontWeight = TextUtils.GetFontWeight(TextBoxProperty.FontWeight.WinFontWeight),
				MinWidth = 10,
				BorderThickness = new Thickness(0),
				Background = new SolidColorBrush(Colors.Transparent)
			};
			textBox.GotFocus += TextBoxGotFocus;
			textBox.LostFocus += TextBoxLostFocus;
			textBox.KeyDown += TextBoxKeyDown;
			textBox.TextChanged += TextBoxTextChanged;
			textBox.MouseMove += (sender, e) =>
			{
				e.Handled = true;
			};

			// Taken before any text is set, so the first TextChanged has a baseline to compare
			// with.
			oldTextPath = TextPath;
			border_ScaleTransform = null;
			border_TranslateTransform = null;
			border_RotateTransform = null;

			//枠線作成(CSSの"outline"に近いやつ)
			border = new Border()
			{
				BorderThickness = new Thickness(TextBoxBorderWidth),
				BorderBrush = new VisualBrush()
				{
					//二重アウトラインに近い挙動をさせるため, VisualBrushのRadusXとRadiusYを流し込む
					Visual = new Rectangle()
					{
						Stroke = Util.ToBrush(TextBoxBorderColor),
						StrokeDashArray = new DoubleCollection() { 4, 2 },
						StrokeThickness = 1,
						SnapsToDevicePixels = true
					}
				},
				Child = textBox
			};

			var visual = (((VisualBrush)border.BorderBrush).Visual as Rectangle);

			// These bindings make the dashed rectangle follow the nearest Border ancestor's actual
			// size and corner radii as the box grows.
			BindingOperations.SetBinding(visual, Rectangle.WidthProperty, new Binding()
			{
				RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Border), 1),
				Path = new PropertyPath("ActualWidth")
			});
			BindingOperations.SetBinding(visual, Rectangle.HeightProperty, new Binding()
			{
				RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Border), 1),
				Path = new PropertyPath("ActualHeight")
			});
			BindingOperations.SetBinding(visual, Rectangle.RadiusXProperty, new Binding()
			{
				RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Border), 1),
				Path = new PropertyPath("CornerRadius.TopRight")
			});
			BindingOperations.SetBinding(visual, Rectangle.RadiusYProperty, new Binding()
			{
				RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Border), 1),
				Path = new PropertyPath("CornerRadius.BottomLeft")
			});
		}
		void TextBoxTextChanged(object sender, TextChangedEventArgs e)
		{
			// The repaint is needed because OnRender draws the text. The manager's offset between
			// the old and new path moves the anchor, and the new path then becomes the baseline
			// for the next change.
			textBox.InvalidateVisual();
			DoublePoint diff = Owner.Owner.TextObjectCanvasManager.CalcTextObjectOffset(oldTextPath, TextPath);
			textBoxPos.SubXY(diff);
			oldTextPath = TextPath;
		}
		public SVGText GetGeometryString()
		{
			// Refreshes the border offset first so that it matches the current text.
			UpdateTextBoxMargin();
			GlyphCollection glyphs = textGeometryCreator.CreateGeometryString(TextPath, textBoxFontName);
			string fontName = textGeometryCreator.GeometryFontName;

			return new SVGText
			{
				Glyphs = glyphs,
				Origin = textBoxPos,
				FontName = fontName,
			};
		}

		public GlyphCollection GetGeometryString(TextPath textPath, bool excludeOverlap)
		{
			GlyphCollection glyphs = textGeometryCreator.CreateGeometryString(textPath, textBoxFontName);

			return glyphs;
		}

		public SVGText GetGeometryStringAndFontName(TextPath textPath)
		{
			GlyphCollection glyphs = textGeometryCreator.CreateGeometryString(textPath, textBoxFontName);
			string fontName = textGeometryCreator.GeometryFontName;
			return new SVGText
			{
				Glyphs = glyphs,
				Origin = new DoublePoint(0, 0),
				FontName = fontName,
			};

		}
		void TextBoxGotFocus(object sender, RoutedEventArgs e)
		{
			GotFocus?.Invoke(this, new System.EventArgs());
			e.Handled = true;
		}
		void TextBoxLostFocus(object sender, RoutedEventArgs e)
		{
			LostFocus?.Invoke(this, new System.EventArgs());
			e.Handled = true;
		}
		void TextBoxKeyDown(object sender, Input.KeyEventArgs e)
		{
			// Return and Tab raise the container's LostFocus event without moving keyboard focus,
			// and the call marks the key event handled.
			if (e.Key == Input.Key.Return || e.Key == Input.Key.Tab)
			{
				TextBoxLostFocus(sender, e);
			}
		}
		/// <summary>
		/// Style and scale are copied first because CreateTextBox and TextPath read them.
		/// </summary>
		public void CreateTextBox(IFreeForm freeForm)
		{
			TextBoxProperty.FontName = freeForm.TextPath.FontName;
			TextBoxProperty.FontStyle = freeForm.TextPath.FontStyle;
			TextBoxProperty.FontWeight = freeForm.TextPath.FontWeight;
			TextBoxProperty.FontSize = freeForm.TextPath.FontSize;
			TextBoxProperty.FillColor = freeForm.FillColor;
			TextBoxProperty.StrokeColor = freeForm.StrokeColor;
			TextBoxProperty.StrokeThickness = freeForm.StrokeThickness;

			TextBoxProperty.LetterSpacing = freeForm.TextPath.LetterSpacing;
			TextBoxProperty.LetterSpacingUnit = freeForm.TextPath.LetterSpacingUnit;
			ScaleX = freeForm.TextScaleX;
			ScaleY = freeForm.TextScaleY;

			CreateTextBox();

			ScanCanvas.Structures.Rect r = freeForm.ObjFrame.Bounds;

			//文字オブジェクト作成時にできてるオブジェクトを一旦見えなくしてやる
			Owner.Owner.HistoryManager.Prohibit(true);
			try
			{
				freeForm.Visible = false;
			}
			finally
			{
				Owner.Owner.HistoryManager.Unprohibit(false);
			}

			// The anchor is the top-left corner, or the top-right one when the object is mirrored
			// horizontally, rotated by the object's angle about its center. With ScaleX -2 the
			// border gets ScaleTransform(-1, 1), and the magnitude 2 goes into the box's
			// LayoutTransform.
			DoublePoint leftTop = (
				ScaleX > 0 ? r.TopLeft : r.TopRight)
				.RotateAround(freeForm.Angle, r.CenterPoint);
			SetTextBoxPosition(leftTop, freeForm.TextPath.Text, freeForm);
			ApplyBorderTransform(new ScaleTransform(Math.Sign(ScaleX), Math.Sign(ScaleY)));
			ApplyBorderTransform(new RotateTransform(freeForm.Angle));
		}

		//TextBoxの枠線にはScaleTransform, RotateTransform, TranslateTransformのみ適用される.
		void ApplyBorderTransform(Transform transform)
		{
			if (transform is ScaleTransform)
				border_ScaleTransform = transform;
			else if (transform is RotateTransform)
				border_RotateTransform = transform;
			else if (transform is TranslateTransform)
				border_TranslateTransform = transform;

			// Children apply in order: the shift that puts the glyph corner on the anchor, then
			// the mirror, then the rotation, both about the border's default top-left transform
			// origin.
			var group = new TransformGroup();
			if (border_TranslateTransform != null) group.Children.Add(border_TranslateTransform);
			if (border_ScaleTransform != null) group.Children.Add(border_ScaleTransform);
			if (border_RotateTransform != null) group.Children.Add(border_RotateTransform);
			border.RenderTransform = group;
		}

		internal FormattedText CreateFormattedText(TextPath textPath, double scale = 1d)
		{
			// Only the geometry is used, so the brush does not matter; the size is the font size
			// times scale, and the path's ScaleX and ScaleY are not applied.
			return new FormattedText(
				textPath.Text,
				System.Threading.Thread.CurrentThread.CurrentUICulture,
				FlowDirection.LeftToRight,
				TextGeometryCreator.GetUserFontTypeface(textPath),
				textPath.FontSize * scale,
				Brushes.Black,
				1.0d);
		}

		void UpdateTextBoxMargin()
		{
			// Shifts the border so the glyph ink corner (top-left, or bottom-left when flipped
			// vertically) lands on the anchor, less the border width. With origin (5, 12), ScaleX
			// 2, ScaleY 1 and width 1 this gives (-11, -13); empty text gives (-1, -1).
			var origin = string.IsNullOrEmpty(TextPath.Text) ? new DoublePoint() : CalcTextOrigin(TextPath, Owner.Scale, ScaleY < 0d);
			ApplyBorderTransform(new TranslateTransform(
				-origin.X * Math.Abs(ScaleX) - TextBoxBorderWidth,
				-origin.Y * Math.Abs(ScaleY) - TextBoxBorderWidth));
		}

		public DoublePoint CalcTextOrigin(TextPath textPath, bool flipY = false)
		{
			return CalcTextOrigin(textPath, 1d, flipY);
		}

		DoublePoint CalcTextOrigin(TextPath textPath, double scale, bool flipY = false)
		{
			FormattedText ftext = CreateFormattedText(textPath, scale);

			System.Windows.Media.Geometry geo = ftext.BuildGeometry(SCTextBox.Origin);
			// Text without any outline, such as only spaces, yields (0, 0).
			if (!geo.IsEmpty())
			{
				return (flipY ? geo.Bounds.BottomLeft : geo.Bounds.TopLeft).ToDoublePoint();
			}
			else
			{
				return new DoublePoint();
			}
		}
		/// <summary>
		/// The point is in canvas-view coordinates and starts an empty, unscaled box.
		/// </summary>
		public void CreateTextBox(double x, double y)
		{
			CreateTextBox();

			border.RenderTransform = Transform.Identity;
			ScaleX = 1;
			ScaleY = 1;

			SetTextBoxPosition(new DoublePoint(x, y), "", null);
		}

		void SetTextBoxPosition(DoublePoint pos, string text, IFreeForm freeForm)
		{
			Container.Children.Clear();
			Container.Children.Add(border);

			// The text is set before the anchor, so the offset applied by the resulting
			// TextChanged is overwritten by pos, and oldTextPath already matches the new text.
			textBox.Text = text;
			textBoxPos = pos;
			UpdateTextBoxMargin();
			SetBorderPos();
			border.Visibility = Visibility.Visible;

			textBox.LayoutTransform = new ScaleTransform(Math.Abs(ScaleX), Math.Abs(ScaleY));

			textBox.SizeChanged += TextBoxSizeChanged;

			textBox.Focus();
		}
		void TextBoxSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// A resize caused by a zoom only records the new scale, since ScaleChanged already
			// repositions the box; the first layout, with a zero previous size, is skipped as
			// well.
			if (canvasScale != Owner.Scale)
			{
				canvasScale = Owner.Scale;
				return;
			}
			System.Windows.Size previousSize = e.PreviousSize;
			if (previousSize.Width != 0 && previousSize.Height != 0)
			{
				UpdateTextBoxPosition(previousSize, e.NewSize);
			}
		}
		void UpdateTextBoxPosition(System.Windows.Size previousSize, System.Windows.Size newSize)
		{
			UpdateTextBoxMargin();
			SetBorderPos();
		}

		public void HideTextBox()
		{
			border.Visibility = Visibility.Hidden;
			border = null;
			Container.Children.Clear();
		}

		void SetBorderPos()
		{
			var pos = ((IPanelWrapper)Owner.CanvasView).ConvertPointTo(textBoxPos, this);
			System.Windows.Controls.Canvas.SetLeft(border, pos.X);
			System.Windows.Controls.Canvas.SetTop(border, pos.Y);
		}

		public void OnSizeChanged()
		{
			UpdateTextBoxPosition();
		}

		protected override void ScaleChanged()
		{
			UpdateTextBoxPosition();
		}
		/// <summary>
		/// With a box shown, the font is rescaled with the canvas (size 72 at scale 0.5 becomes 36)
		/// before the offset and position are recomputed.
		/// </summary>
		void UpdateTextBoxPosition()
		{
			if (border == null)
				return;
			textBox.FontSize = TextBoxProperty.FontSize * Owner.Scale;
			UpdateTextBoxMargin();
			SetBorderPos();
		}
	}
}
