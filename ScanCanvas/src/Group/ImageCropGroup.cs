/*
 * Groups one image freeform with one non-image freeform that serves as a crop outline. Init turns
 * the outline into a guideline filled with the image and makes the image figure transparent. It
 * also subscribes to the outline's PropertyChanged so the selection is refreshed while the outline
 * changes. Ungrouping undoes that styling. ConvertToImage crops the image to the flattened
 * outline, dissolves the group and deletes the outline.
 */
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Collections;
using ScanCanvas.Figure;
using ScanCanvas.Figure.Paint;
using ScanCanvas.Geometry;
using ScanCanvas.Messages;
using ScanCanvas.Structures;

namespace ScanCanvas.Group
{
    public class ImageCropGroup : SpecialGroup
    {
        public ImageCropGroup(IGroupManager owner, string name, bool needMessage) : base(owner, name, needMessage)
        {
        }

        public override IScanCanvasObject Clone(IManager manager, bool needMessage)
        {
            // The copy needs its own PropertyChanged subscription on its own outline.
            var g = GroupClone(manager, needMessage, GroupType.ImageCrop) as ImageCropGroup;
            g.WatchPathChanged();
            return g;
        }

        /// <summary>
        /// Both properties re-query Items on every read; Update and the handler check them for null
        /// before use.
        /// </summary>
        public BaseFreeForm ImageFreeForm => Items.Items.OfType<BaseFreeForm>().SingleValue(f => f.IsImage);

        public BaseFreeForm PathFreeForm => Items.Items.OfType<BaseFreeForm>().SingleValue(f => !f.IsImage);

        public override void ResetAngle()
        {
            if (Locked)
            {
                return;
            }
            base.ResetAngle();
            Update();
        }

        /// <summary>
        /// Does nothing until both forms are present, then refreshes the selection and reports a
        /// move change.
        /// </summary>
        public void Update()
        {
            if (ImageFreeForm == null || PathFreeForm == null)
            {
                return;
            }

            Manager.SelectionManager.Update();
            Owner.Owner.MessageCenter.Send(new SelectionGroupMessage_ChangeProperty(ChangePropOperation.Move));
        }

        public void WatchPathChanged()
        {
            PathFreeForm.PropertyChanged += PathFreeForm_PropertyChanged;
        }

        public void Init()
        {
            // Requires both forms. The outline takes the image as its fill, by Id, while the image
            // figure itself is made transparent.
            PathFreeForm.StrokeThickness = Pen.CreateByDefaultSetting().StrokeThickness;
            PathFreeForm.SetStrokeColor(0);
            PathFreeForm.SetFillColor(0);
            PathFreeForm.SetLineType(LineProperty.LineType.Line);
            PathFreeForm.IsGuideLine = true;
            PathFreeForm.Fill = new ImagePaint(ImageFreeForm.Id);
            ImageFreeForm.Figure.Transparency = true;
            WatchPathChanged();
            Update();
            Manager.SelectionImpl.ClearAndSelect(this);
        }

        public override void Ungrouping()
        {
            // Styling is restored before base.Ungrouping. The image is captured first because
            // ImageFreeForm reads this group's Items.
            if (PathFreeForm != null)
            {
                PathFreeForm.IsGuideLine = false;
                PathFreeForm.SetStrokeColor(0x0000_0000_FF00_0000);
                PathFreeForm.SetLineType(LineProperty.LineType.Line);
                PathFreeForm.Fill = null;
                ImageFreeForm?.Figure.Transparency = false;
            }
            var image = ImageFreeForm;
            base.Ungrouping();
            if (image == null)
            {
                return;
            }
            image.UpdateFigurePoint();
        }

        private void PathFreeForm_PropertyChanged(object sender, SCObjectArgs e)
        {
            // The handler unsubscribes when either form is missing or the outline becomes blank.
            // Updates run only when the outline or this group is the single selected object, or
            // when the outline is ElementManager.FreeForm.
            if (ImageFreeForm != null && PathFreeForm != null)
            {
                if (PathFreeForm.IsBlank())
                {
                    PathFreeForm.PropertyChanged -= PathFreeForm_PropertyChanged;
                }
                if (Manager.SelectionManager.Items.SingleValue() == PathFreeForm ||
                    Manager.ElementManager.FreeForm == PathFreeForm)
                {
                    Update();
                }
                // 図形ラインを編集中に他の図形に向きを変更したときに
                // imagegroupも回転させるために
                // pathfreeformと紐づいているimagefreeformの回転情報を更新する
                if (Manager.SelectionManager.Items.SingleValue() == this)
                {
                    Manager.SelectionManager.Update();
                }
            }
            else
            {
                e.SCObject.AsFreeForm().PropertyChanged -= PathFreeForm_PropertyChanged;
            }
        }

        public IFreeForm ConvertToImage()
        {
            var imgForm = ImageFreeForm;
            var pathForm = PathFreeForm;
            var figure = imgForm.Figure;
            // Requires both forms. The crop shape comes from the flattened outline's figures, and
            // the outline is removed only after ungrouping.
            figure.CropImage(new PathGeometry(pathForm.GetFlatten().Figures));
            Manager.GroupImpl.Ungrouping();
            pathForm.Remove();
            return imgForm;
        }
    }
}
