using System.Linq;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    /// <summary>
    /// 要素編集中の自由形状の輪郭線の基底クラスです。Clicking it adds a point; hovering shows
    /// where the point would go.
    /// </summary>
    public abstract class UIBaseFreeFormElementLines
    {
        /// <summary>
        /// 輪郭線の色です。
        /// </summary>
        public static readonly long PathStroke = ElementLineColor.LINE;

        /// <summary>
        /// 輪郭線の太さです。
        /// </summary>
        public static readonly int BorderWidth = 1;

        /// <summary>
        /// 当たり判定のために広げる太さです。
        /// </summary>
        public static readonly int StrokeThicknessExpand = 10;

        /// <summary>
        /// 所属する要素編集の枠を取得します。
        /// </summary>
        protected UIBaseFreeFormElementFrame Frame { get; }

        /// <summary>
        /// 編集中の自由形状を取得します。
        /// </summary>
        public IFreeForm FreeForm { get; }

        /// <summary>
        /// 表示状態を設定します。
        /// </summary>
        public abstract bool IsVisible { set; }

        /// <summary>
        /// 選択キャンバス座標の輪郭を描きます。
        /// </summary>
        protected abstract void InnerUpdate(PathGeometry geometry);

        /// <summary>
        /// カーソルを設定します。
        /// </summary>
        protected abstract void SetCursor(bool global);

        /// <summary>
        /// カーソルを元に戻します。
        /// </summary>
        protected abstract void ClearCursor();

        /// <param name="frame">所属する要素編集の枠</param>
        /// <param name="form">編集中の自由形状</param>
        protected UIBaseFreeFormElementLines(UIBaseFreeFormElementFrame frame, IFreeForm form)
        {
            Frame = frame;
            FreeForm = form;
        }

        /// <summary>
        /// 輪郭を自由形状の現在の形に合わせます。
        /// </summary>
        public void Update()
        {
            var center = FreeForm.ObjFrame.GetCenterPoint();
            var convert = FreeForm.Manager.CanvasManager.ConvertPointToSelect;
            var figures = FreeForm.Figure.Figures.Figures.Select(f =>
                new PathFigure(f.Items.Select(s => s.Rotate(center, FreeForm.Angle).Convert(convert)), f.Closed));
            InnerUpdate(new PathGeometry(figures));
        }

        /// <summary>
        /// 押下を要素の輪郭線イベントとして伝えます。選択ツール以外では扱いません。
        /// </summary>
        protected bool OnMouseDown(object sender, SCElementLineMouseEventArgs e)
        {
            if (!FreeForm.Manager.ToolManager.ToolIsSelect)
            {
                return false;
            }
            FreeForm.Element.OnElementLineMouseDown(sender, e);
            SetCursor(true);
            return true;
        }

        /// <summary>
        /// 点を追加する位置のマークを表示します。
        /// </summary>
        protected bool OnMouseEnter(object sender, SCElementLineMouseEventArgs e)
        {
            if (!FreeForm.Manager.ToolManager.ToolIsSelect)
            {
                return false;
            }
            Frame.ShowAddPoint(e.CanvasPosition);
            SetCursor(false);
            return true;
        }

        /// <summary>
        /// 点を追加する位置のマークを隠します。
        /// </summary>
        protected bool OnMouseLeave()
        {
            Frame.HideAddPoint();
            ClearCursor();
            return false;
        }
    }

    /// <summary>
    /// 要素編集で使う線の色です。
    /// </summary>
    public static class ElementLineColor
    {
        /// <summary>
        /// 輪郭線の色です。
        /// </summary>
        public static readonly long LINE = 0x800000FF;

        /// <summary>
        /// 選択された線分の色です。
        /// </summary>
        public static readonly long SELECTED_LINE = 0xFF00FFFF;

        /// <summary>
        /// 制御線の色です。
        /// </summary>
        public static readonly long CONTROL_LINE = 0xFF0000FF;

        /// <summary>
        /// 選択された制御線の色です。
        /// </summary>
        public static readonly long SELECTED_CONTROL_LINE = 0xFF00FFFF;
    }
}
