/*
 * Changes text settings for new and selected text and manages text fitted along paths. Settings
 * for new text are stored on the text canvas manager. Settings for selected text go through
 * ChangeSelectedTexts, and fitting settings through ChangeSelectedFittings; each pushes one
 * history step only when there is something to change. ConvertToShape and CreatePathFitting turn
 * text into plain shapes or fit it to a path.
 */
using System;
using System.Linq;
using ScanCanvas.Group;
using ScanCanvas.Text;

namespace ScanCanvas.UIOperationImplementer
{
    /// <summary>
    /// テキストオブジェクト操作機能を実装したクラスです。Settings for new text go to the text
    /// canvas manager; settings for selected text change each selected text object, keeping its
    /// origin, as one undo step.
    /// </summary>
    public class TextObjectImplementer : UIOperationImplementerBase
    {
        /// <param name="manager">操作対象のManager</param>
        public TextObjectImplementer(IManager manager)
        {
            // Unlike the other implementers, this one takes its Manager through the constructor.
            Manager = manager;
        }

        /// <summary>
        /// テキスト入力モードを始めます。
        /// </summary>
        public void BeginTextEditMode()
        {
            Manager.TextObjectCanvasManager.BeginTextEditMode();
        }

        /// <summary>
        /// 入力中のテキストを確定します。
        /// </summary>
        public void EndTextEdit()
        {
            Manager.TextObjectCanvasManager.EndTextEdit();
        }

        /// <summary>
        /// 新しいテキストのフォントサイズ(SC)を設定します。
        /// </summary>
        public void SetNewObjectFontSize(double size)
        {
            // These setters affect only text created later; selected text is not changed.
            Manager.TextObjectCanvasManager.FontSize = size;
        }

        /// <summary>
        /// 新しいテキストのフォントを設定します。
        /// </summary>
        public void SetNewObjectFontInfo(FontInfo fontInfo)
        {
            Manager.TextObjectCanvasManager.FontInfo = fontInfo;
        }

        /// <summary>
        /// 新しいテキストの文字間隔を設定します。
        /// </summary>
        public void SetNewObjectLetterSpacing(double spacing)
        {
            Manager.TextObjectCanvasManager.LetterSpacing = spacing;
        }

        /// <summary>
        /// 選択中のテキストのフォントを変えます。
        /// </summary>
        public void SetSelectObjectFontInfo(FontInfo fontInfo)
        {
            // A null font is ignored and no history step is pushed.
            if (fontInfo == null)
            {
                return;
            }
            // Only these four font fields are copied to each text path.
            ChangeSelectedTexts(path =>
            {
                path.FontName = fontInfo.FontName;
                path.FontStyle = fontInfo.FontStyle;
                path.FontWeight = fontInfo.FontWeight;
                path.FontFaceName = fontInfo.FontFaceName;
            });
        }

        /// <summary>
        /// 選択中のテキストの文字間隔を変えます。
        /// </summary>
        public void SetSelectObjectLetterSpacing(double spacing)
        {
            ChangeSelectedTexts(path => path.LetterSpacing = spacing);
        }

        /// <summary>
        /// Text objects among the selection and inside selected path-fitting groups.
        /// </summary>
        IFreeForm[] SelectedTexts =>
            Manager.SelectionManager.Items.SelectMany(ManagerExtensions.SelfAndDescendants)
                .OfType<IFreeForm>().Where(f => f.IsTextObject).Distinct().ToArray();

        void ChangeSelectedTexts(Action<TextPath> change)
        {
            // SelectedTexts also reaches text inside selected groups at any depth, and Distinct
            // keeps a text that is both selected and inside a selected group from being changed
            // twice.
            var texts = SelectedTexts;
            if (texts.Length == 0)
            {
                return;
            }
            // One PushDo covers all texts changed by this call.
            Manager.HistoryManager.PushDo();
            foreach (var form in texts)
            {
                // The old path and rotated bounds are saved before the change so
                // AdjustTextFreeFormOrigin can keep the text's origin where it was after its shape
                // has changed.
                var old = form.TextPath.Clone(form);
                var oldBounds = form.ObjFrame.RotatedBounds;
                change(form.TextPath);
                (form as Figure.BaseFreeForm)?.UpdateTextObject(false);
                Manager.TextObjectCanvasManager.AdjustTextFreeFormOrigin(old, oldBounds, form);
            }
            // Path-fitting groups in the selection are updated after their texts change, then the
            // selection frame is refreshed.
            foreach (var g in Manager.SelectionManager.Items.OfType<PathFittingGroup>())
            {
                g.Update();
            }
            Manager.SelectionManager.Update();
        }

        void ChangeSelectedFittings(Action<FittingInfo> change)
        {
            // Only selected path-fitting groups with fitting info are changed; selected loose
            // texts are not. With none, no history step is pushed.
            var groups = Manager.SelectionManager.Items.OfType<PathFittingGroup>().Where(g => g.FittingInfo != null).ToList();
            if (groups.Count == 0)
            {
                return;
            }
            Manager.HistoryManager.PushDo();
            foreach (var g in groups)
            {
                change(g.FittingInfo);
                // Each group is updated right after its fitting info changes.
                g.Update();
            }
        }

        /// <summary>
        /// 選択中のパスに沿わせたテキストの、パスに対する縦位置を変えます。
        /// </summary>
        public void SetSelectObjectVerticalAlign(GeometryPosition position)
        {
            ChangeSelectedFittings(info => info.YPosition = position);
        }

        /// <summary>
        /// 選択中のパスに沿わせたテキストの、パスに沿った配置を変えます。
        /// </summary>
        public void SetSelectObjectHorizontalAlign(AlignPosition position)
        {
            ChangeSelectedFittings(info => info.SetXPosition(position));
        }

        /// <summary>
        /// 選択中のパスに沿わせたテキストの向きを変えます。
        /// </summary>
        public void SetSelectObjectFittingDirection(FittingDirection direction)
        {
            ChangeSelectedFittings(info => info.Direction = direction);
        }

        /// <summary>
        /// 指定のオブジェクトがパスに沿わせたテキストの場合に、その配置情報を取得します。
        /// </summary>
        public FittingInfo GetPathFittingParam(IScanCanvasObject obj)
        {
            return (obj as PathFittingGroup)?.FittingInfo;
        }

        /// <summary>
        /// テキストを図形に沿わせたグループを作ります。The text must be a text object and the
        /// shape a path that is not text.
        /// </summary>
        /// <returns>作成したグループ。作れない場合はnull。</returns>
        public PathFittingGroup CreatePathFitting(IFreeForm textFreeForm, IFreeForm shapeFreeForm)
        {
            // Null is returned, with the selection untouched, unless the text is a text object and
            // the shape is neither text nor an image.
            if (textFreeForm == null || shapeFreeForm == null || !textFreeForm.IsTextObject || shapeFreeForm.IsTextObject || shapeFreeForm.IsImage)
            {
                return null;
            }
            // The selection is cleared before the group is made.
            Manager.SelectionManager.Clear();
            return Manager.GroupImpl.CreatePathFitting(textFreeForm, shapeFreeForm);
        }

        /// <summary>
        /// 選択中のテキストを普通の図形に変えます。パスに沿わせたグループは解除してテキストだけを残します。
        /// </summary>
        public void ConvertToShape()
        {
            var items = Manager.SelectionManager.Items;
            if (items.Count == 0)
            {
                return;
            }
            // A single history step covers every converted object.
            Manager.HistoryManager.PushDo();
            foreach (var obj in items)
            {
                // Fitting groups convert themselves; a loose text object becomes a shape by
                // dropping its TextPath; other objects are left as they are.
                if (obj is PathFittingGroup fitting)
                {
                    fitting.ConvertToShape();
                }
                else if (obj is IFreeForm form && form.IsTextObject)
                {
                    form.TextPath = null;
                }
            }
            Manager.SelectionManager.Update();
        }
    }
}
