/*
 * Draws a horizontal or vertical ruler out of rectangles and text on a private Canvas placed on
 * the ruler layer. Draw removes the previous ticks and sizes the background and border to the
 * scroll view's work area. It then derives the tick spacing in pixels from the unit, Scale and the
 * manager's zoom percent. DrawSub then walks out from the canvas origin in both directions,
 * placing ticks and labels. The vertical ruler is laid out like a horizontal one and turned into
 * place by a RenderTransform. Setting Unit, IndicaterPositionForVertical or Scale redraws at once.
 * RulerCross is a separate corner square.
 */
using System.Collections.Generic;
using ScanCanvas;

using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows;
using static ScanCanvas.Geometry.UnitConverter;
using DoublePoint = ScanCanvas.Structures.DoublePoint;
namespace ScanCanvas.Canvas
{
    public class Ruler
    {
        #region 定数
        public const long RULER_BACK_COLOR = 0xff7c8dc4; // 目盛り背景色
        public const long RULER_BOUND_LINE_COLOR = 0xff6471a3;  // 境界線色
        public const long RULER_SCALE_MARK_COLOR = 0xffd3dbf0;  // 目盛り色

        public const int RULER_HEIGHT = 15; // 定規の高さ
        public const int RULER_BOUND_LINE_HEIGHT = 1; // 境界線
        /// <summary>
        /// Evaluates to 16: the 15-pixel band plus the 1-pixel border.
        /// </summary>
        public const int RULER_ALL_HEIGHT = (RULER_HEIGHT + RULER_BOUND_LINE_HEIGHT); // 定規の高さ（境界線込み）
        public const int RULER_MARGIN = 16; // 余白

        public const int RULER_SCALE_WIDTH = 1; // 目盛りの幅
        /// <summary>
        /// Tick heights are 14 for major, 6 for half and 3 for quarter.
        /// </summary>
        public const int RULER_SCALE_HEIGHT = RULER_HEIGHT - 1; // 大目盛りの高さ
        public const int RULER_SCALE_HALF_HEIGHT = RULER_SCALE_HEIGHT - 8; // 半目盛りの高さ
        public const int RULER_SCALE_QUARTER_HEIGHT = RULER_SCALE_HALF_HEIGHT - 3; // 1/4目盛りの高さ

        public const int RULER_SCALE_SPACE_MM = 10; // 10mm毎
        public const int RULER_SCALE_HALF_SPACE_MM = 5;    // 半目盛りの間隔
        public const int RULER_SCALE_QUARTER_SPACE_MM = -1;   // 1/4目盛りの間隔
        public const double RULER_SCALE_SPACE_INCH = 1; // 1インチ毎
        public const double RULER_SCALE_HALF_SPACE_INCH = 0.5;    // 半目盛りの間隔
        public const double RULER_SCALE_QUARTER_SPACE_INCH = 0.125;   // 1/4目盛りの間隔（1/8）

        // フォント・文字色
        public const long RULER_FONT_COLOR = 0x00ffffff;  // フォント色
        public const int RULER_FONT_SIZE = 9;  // フォントサイズ
        public static readonly System.Windows.FontWeight RULER_FONT_WEIGHT = System.Windows.FontWeights.Bold; // フォントの太さ

        /// <summary>
        /// Horizontal gap between a major tick and its label.
        /// </summary>
        public const int RULER_SCALE_TEXT_MARGIN = 3;  // 目盛りと目盛り値の余白
        #endregion

        /// <summary>
        /// 背景色を取得/設定する
        /// </summary>
        public long BackColor { get; set; }

        private Canvas.Ruler.RulerType mType;

        private ICanvasManager mCanvasManager;
        private ICanvasBack mCanvasBack;
        private IShapeOperatorCanvas mCanvasRuler;
        /// <summary>
        /// A private canvas that holds every ruler element. It is added as one child of the ruler
        /// layer in the constructor.
        /// </summary>
        private PanelWrapper mCanvas;

        private Rectangle mBack, mBorder;
        /// <summary>
        /// Holds only the ticks and labels from DrawSub, so Clear keeps mBack and mBorder.
        /// </summary>
        private List<UIElement> mElements;
        public Unit Unit
        {
            get { return mUnit; }
            set
            {
                mUnit = value;
                Draw();
            }
        }
        private Unit mUnit;

        public RulerIndicaterPosition IndicaterPositionForVertical
        {
            get { return mRulerIndicaterPosition; }
            set
            {
                mRulerIndicaterPosition = value;
                Draw();
            }
        }
        private RulerIndicaterPosition mRulerIndicaterPosition;

        public int Scale
        {
            get { return mScale; }
            set
            {
                mScale = value;
                Draw();
            }
        }
        /// <summary>
        /// Multiplies both the tick spacing and the label step.
        /// </summary>
        private int mScale = 1;

        public Ruler(IShapeOperatorCanvas canvasRuler, CanvasBack canvas, RulerType type)
        {
            mType = type;
            mCanvasRuler = canvasRuler;
            mCanvasBack = canvas;
            mCanvasManager = mCanvasBack.Owner;
            // The private canvas must exist before Init, because Init adds the background
            // rectangles to it.
            mCanvas = new PanelWrapper(new System.Windows.Controls.Canvas());
            mCanvasRuler.AddShape(mCanvas.Container, 0, 0);
            mUnit = Unit.mm;
            mScale = 1;
            Init();
            Draw();
        }

        private void Init()
        {
            // On the first call mBack and mBorder are null; RemoveShape returns early on null, so
            // this is harmless.
            ClearRects();

            mElements = new List<UIElement>();

            mBack = new Rectangle()
            {
                Width = 0,
                Height = RULER_HEIGHT,
                Fill = Util.ToBrush(RULER_BACK_COLOR),
                Stroke = null
            };
            mBorder = new Rectangle()
            {
                Width = 0,
                Height = RULER_BOUND_LINE_HEIGHT,
                Fill = Util.ToBrush(RULER_BOUND_LINE_COLOR),
                Stroke = null
            };
            mCanvas.AddShape(mBack, 0, 0);
            // The border sits at x = 16 and y = 15, directly under the 15-high background and
            // indented by the margin.
            mCanvas.AddShape(mBorder, RULER_MARGIN, mBack.Height);
        }

        public void Clear()
        {
            foreach (var elem in mElements)
            {
                mCanvas.RemoveShape(elem);
            }
            mElements.Clear();
        }

        private void ClearRects()
        {
            mCanvas.RemoveShape(mBack);
            mCanvas.RemoveShape(mBorder);
        }

        public void Remove()
        {
            // Draw writes mBack.Width, so it relies on Init having run and must not be used after
            // Remove.
            Clear();
            ClearRects();
            mBack = null;
            mBorder = null;
        }

        /// <summary>
        /// 分毎に目盛りを描画する有る場合は値も表示する
        /// </summary>
        /// <param name="org">原点</param>
        /// <param name="min">描く目盛りの最小範囲</param>
        /// <param name="max">描く目盛りの最大範囲</param>
        /// <param name="delta">目盛りの間隔</param>
        /// <param name="div1">大目盛りの間隔</param>
        /// <param name="div2">半目盛りの間隔</param>
        /// <param name="h1">大目盛り（太いyo）</param>
        /// <param name="h2">半目盛り</param>
        /// <param name="h3">1/4目盛り（ケツが細い）</param>
        private void DrawSub(double org, double min, double max, double delta, double div1, double div2, int h1, int h2, int h3)
        {
            // Runs while min ≤ j ≤ max, starting at j = 0. A pass draws nothing unless min ≤ 0 ≤
            // max. A negative delta walks toward min, and a positive one toward max.
            int txt_num = 0;    // 目盛りに表示する値
            int i = 0;
            for (double j = 0; min <= j && j <= max; j += delta)
            {
                TextBlock txt = null;
                bool split = false;
                long h = h3;

                #region 目盛りの高さと描画位置
                // i counts ticks, so a tick is major every div1 ticks and half every div2 ticks.
                // For inch, with div1 8, div2 4 and delta of 1/8 inch, the heights are 14 at 0 and
                // 1 inch, 6 at 0.5 inch, and 3 elsewhere. For mm, with div1 2 and div2 1, every
                // non-major tick gets the half height.
                if ((double)i % div1 == 0)
                {
                    h = h1;
                    split = true;
                }
                else if ((double)i % div2 == 0)
                {
                    h = h2;
                }
                double x = org + j * 0.953f;   // 描画位置
                // Ticks hang from the bottom of the 15-high band; a major tick (h = 14) starts at
                // y = 1.
                long y = RULER_HEIGHT - h; // 描画高さ
                #endregion
                i++;

                #region 実際の描画処理
                Rectangle line = new Rectangle()
                {
                    Width = RULER_SCALE_WIDTH, // 線の太さ
                    Height = h,  // 線の長さ
                    Fill = Util.ToBrush(RULER_SCALE_MARK_COLOR), // 線の色
                };
                mElements.Add(line);

                this.mCanvas.AddShape(line, x, y);    // 描画位置

                if (split)  // 目盛り値を表示するか
                {
                    string str = txt_num.ToString();
                    txt = new TextBlock()
                    {
                        Text = str,
                        FontSize = RULER_FONT_SIZE,
                        FontWeight = RULER_FONT_WEIGHT,
                        Background = null,
                        Foreground = Util.ToBrush(RULER_SCALE_MARK_COLOR),
                    };
                    TextOptions.SetTextFormattingMode(txt, TextFormattingMode.Display); // 描画方法を文字に最適化
                    TextOptions.SetTextRenderingMode(txt, TextRenderingMode.ClearType);    // 描画方法を文字に最適化
                    // Labels count from 0 and increase by mScale for each major tick in both
                    // passes. The negative pass therefore also shows 0, s, 2s and so on, where s
                    // is mScale.
                    txt_num += mScale;

                    double txt_x = x + RULER_SCALE_TEXT_MARGIN; // 目盛り値の描画位置
                    if (mType == Ruler.RulerType.vertical)
                    {// 左目盛りの場合は数値が見るのが面倒なので文字列を回転させる
                        txt.RenderTransformOrigin = new Point(0.5, 0.5);
                        // The whole container is mirrored in Draw, so each label is also mirrored
                        // around its own centre.
                        txt.RenderTransform = new ScaleTransform(-1, 1);

                        int len = str.Length;   // 数値の長さ
                        // For a one-digit label len becomes 0, and for two digits it stays 2. At
                        // the upper position, "10" is placed at x - 9 - 6 + 1 = x - 14, and "5" at
                        // x - 8.
                        len -= (len == 1) ? 1 : 0;

                        if (mRulerIndicaterPosition == RulerIndicaterPosition.upper)
                        { // 左の場合は微調整
                            txt_x = x - (RULER_HEIGHT - 6) - RULER_SCALE_TEXT_MARGIN * len + 1;
                        }
                    }
                    mElements.Add(txt);
                    this.mCanvas.AddShape(txt, txt_x, 0);    // 描画位置
                }
                #endregion
            }
        }

        /// <summary>
        /// 再描画
        /// </summary>
        public void Draw()
        {
            Clear();
            // 見えている範囲の原点
            var access = mCanvasManager.ScrollView;
            double portWidth = access.PhysicalWorkAreaWidth;
            double portHeight = access.PhysicalWorkAreaHeight;
            DoublePoint scrol = access.Position;
            DoublePoint canvasOrigin = mCanvasBack.OriginOfPixel;

            // vOrigin becomes DrawSub's min bound, the visible start relative to the canvas
            // origin. With scroll 0 and origin 100, it is -84.
            double vOrigin = -scrol.X - canvasOrigin.X + RULER_MARGIN;
            double size = portWidth;

            if (mType == RulerType.vertical)
            {   // 垂直方向は幅と高さを調整
                vOrigin = -scrol.Y - canvasOrigin.Y + RULER_MARGIN;
                size = portHeight;
            }
            // When the view is no wider than the margin, the ruler is left cleared, and the
            // background keeps its previous width.
            if (size <= RULER_MARGIN) return;
            mBack.Width = size;
            mBorder.Width = size - RULER_MARGIN;

            if (mType == RulerType.vertical)
            {
                TransformGroup lt = new TransformGroup();
                // The vertical ruler is rotated 90° about (0,16), mirrored horizontally, then
                // shifted by (16,-16), so the horizontal layout runs down the left edge.
                lt.Children.Add(new RotateTransform(90, 0, RULER_MARGIN));
                lt.Children.Add(new ScaleTransform(-1, 1));
                lt.Children.Add(new TranslateTransform(RULER_MARGIN, -RULER_MARGIN));
                mCanvas.Container.RenderTransform = lt;
            }

            int scale_h1 = 0;
            int scale_h2 = 0;
            int scale_h3 = 0;
            double scale_div1 = 8;  // 大目盛りの間隔
            double scale_div2 = 4;  // 半目盛りの間隔
            // Units other than mm and inch keep all heights at 0, with divisions of 8 and 4.
            switch (mUnit)
            {
                case Unit.mm:
                    scale_h1 = RULER_SCALE_HEIGHT;  // 大目盛りの高さ
                    scale_h2 = RULER_SCALE_HALF_HEIGHT;  // 半目盛りの高さ
                    scale_h3 = RULER_SCALE_HALF_HEIGHT;  // 1/4目盛りの高さ
                    scale_div1 = 2;  // 大目盛りの間隔
                    scale_div2 = 1;  // 半目盛りの間隔
                    break;
                case Unit.inch:
                    scale_h1 = RULER_SCALE_HEIGHT;  // 大目盛りの高さ
                    scale_h2 = RULER_SCALE_HALF_HEIGHT;  // 半目盛りの高さ
                    scale_h3 = RULER_SCALE_HALF_HEIGHT - 3;  // 1/4目盛りの高さ
                    break;
            }

            // 目盛り用
            double cavOrigin = canvasOrigin.X;	// キャンバスの原点
            double drawWidth = portWidth;  // 実際に配置サイズ

            if (mType == RulerType.vertical)
            {// 垂直方向なら配置を調整
                cavOrigin = canvasOrigin.Y;    // キャンバスの原点
                drawWidth = portHeight;  // 実際に配置サイズ
            }

            // The max bound is the view size minus the origin, floored at 0. With an 800 view and
            // origin 100, it is 700.
            drawWidth -= cavOrigin;
            if (drawWidth < 0) drawWidth = 0;

            double delta = RULER_SCALE_QUARTER_SPACE_INCH * mScale;

            // Spacing is 5 mm × Scale for mm and 1/8 inch × Scale for inch. It is then converted
            // to pixels and scaled by zoom, so at 200% the inch spacing is InchToPixel(0.125) × 2.
            if (mUnit == Unit.mm) { delta = RULER_SCALE_HALF_SPACE_MM * mScale; delta = MMToPixel(delta); }
            else { delta = RULER_SCALE_QUARTER_SPACE_INCH * mScale; delta = InchToPixel(delta); }
            delta *= (this.mCanvasManager.ScalePercent / 100);
            // The two passes walk right and left from the origin; each draws the tick at j = 0, so
            // the origin tick is placed twice.
            DrawSub(cavOrigin, vOrigin, drawWidth, delta, scale_div1, scale_div2, scale_h1, scale_h2, scale_h3);
            DrawSub(cavOrigin, vOrigin, drawWidth, -delta, scale_div1, scale_div2, scale_h1, scale_h2, scale_h3);
        }

        /// <summary>
        /// ルーラーの種類
        /// 横方向か垂直方向か
        /// </summary>
        public enum RulerType
        {
            horizontal, // 横方向
            vertical,   // 垂直方向
        }

        /// <summary>
        /// Only the inner margin-sized square is placed on the ruler layer; the RulerCross element
        /// itself is not added.
        /// </summary>
        public class RulerCross : UIElement
        {
            private Rectangle mCross;
            private IShapeOperatorCanvas mCanvasRuler;

            public RulerCross(IShapeOperatorCanvas canvasRuler)
            {
                mCanvasRuler = canvasRuler;
                mCross = new Rectangle()
                {
                    Width = RULER_MARGIN,
                    Height = RULER_MARGIN,
                    Fill = Util.ToBrush(RULER_BACK_COLOR),
                    Stroke = null
                };
                canvasRuler.AddShape(mCross, 0, 0);
            }

            public void Remove()
            {
                mCanvasRuler.RemoveShape(mCross);
                mCross = null;
            }

        }
    }
}
