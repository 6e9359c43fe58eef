/*
 * Keeps a text free form laid out along a second, non-text free form that serves as its path, both
 * inside one special group. Init creates the fitting settings, restyles the path as a guide line,
 * subscribes to the path's property changes and fits the text. Later edits to the path run Update
 * again, which zeroes the text angle, asks the text canvas manager to fit the text, and refreshes
 * the selection and the property display. Ungrouping restores the path's plain stroke, and
 * ConvertToShape drops the path and keeps only the text.
 */
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Geometry;
using ScanCanvas.Figure;
using ScanCanvas.Group;
using ScanCanvas.Messages;
using ScanCanvas.Structures;
using ScanCanvas.Text;

namespace ScanCanvas.Group
{
    public class PathFittingGroup : SpecialGroup
    {
        public PathFittingGroup(IGroupManager owner, string name, bool needMessage)
            : base(owner, name, needMessage)
        {
        }

        public override IScanCanvasObject Clone(IManager manager, bool needMessage)
        {
            PathFittingGroup g = GroupClone(manager, needMessage, GroupType.PathFitting) as PathFittingGroup;

            // The copy starts with an empty glyph list, and it must subscribe to its own path's
            // changes because the handler is attached per instance.
            g.TextFreeForm.TextPath.Glyphs = null;

            g.WatchPathChanged();
            return g;
        }

        public BaseFreeForm TextFreeForm
        {
            get
            {
                return Items.Items.OfType<BaseFreeForm>().SingleValue(f => f.IsTextObject);
            }
        }

        public BaseFreeForm PathFreeForm
        {
            get
            {
                return Items.Items.OfType<BaseFreeForm>().SingleValue(f => !f.IsTextObject);
            }
        }

        public DoublePoint FittingPosition
        {
            set
            {
                // The point is turned into an origin through the fitting settings, then the text
                // is fitted again so the new start takes effect.
                FittingInfo.Origin = FittingInfo.GetPosition(value);

                Update();
            }
        }

        public FittingInfo FittingInfo
        {
            get { return TextFreeForm?.TextPath.FittingInfo; }
        }

        public override void ResetAngle()
        {
            if (Locked)
                return;

            base.ResetAngle();
            
            Update();
        }

        public void Update()
        {
            // Fitting needs both members; if either is missing, the selection and property refresh
            // below are skipped as well.
            if (TextFreeForm == null || PathFreeForm == null)
                return;

            //回転させるとフィッティングの解除などで条件が変わり安定しないことがあるので回転は0にしておく。
            TextFreeForm.Angle = 0d;

            Manager.TextObjectCanvasManager.FittingToPath(this);

            Manager.SelectionManager.Update();
            
            // プロパティー更新のため
            Owner.Owner.MessageCenter.Send(new SelectionGroupMessage_ChangeProperty(ChangePropOperation.Move));
        }

        public void WatchPathChanged()
        {
            // Each call adds one more handler, so it is called once per instance: from Init for a
            // new group and from Clone for a copy.
            PathFreeForm.PropertyChanged += PathFreeForm_PropertyChanged;
        }

        public void Init()
        {
            // The fitting settings must exist before the next line, because the FittingInfo
            // property reads them from the text path.
            TextFreeForm.TextPath.FittingInfo = new FittingInfo(TextFreeForm);

            FittingInfo.SetXPosition(AlignPosition.Left);

            PathFreeForm.StrokeThickness = Pen.CreateByDefaultSetting().StrokeThickness;
            PathFreeForm.SetStrokeColor(0xff00ffff);
            PathFreeForm.SetFillColor(0x00);
            PathFreeForm.SetLineType(LineProperty.LineType.Line);
            PathFreeForm.IsGuideLine = true;

            WatchPathChanged();

            Update();
            
            Manager.SelectionImpl.ClearAndSelect(new IScanCanvasObject[] { this });
        }

        public override void Ungrouping()
        {
            if (PathFreeForm != null)
            {
                ResetAngle();

                PathFreeForm.IsGuideLine = false;
                PathFreeForm.SetStrokeColor(0xff000000);
                PathFreeForm.SetLineType(LineProperty.LineType.Line);
            }

            // The text object is captured first because TextFreeForm looks it up among the group's
            // items, which the base ungrouping changes.
            var textObj = TextFreeForm;

            base.Ungrouping();

            if (textObj == null)
                return;

            textObj.UpdateTextObject(false);
        }

        void PathFreeForm_PropertyChanged(object sender, SCObjectArgs e)
        {
            if (TextFreeForm != null && PathFreeForm != null)
            {
                // Blank状態になったら、自分自身のイベントも解除する。
                if (PathFreeForm.IsBlank())
                {
                    // The handler detaches once the path is blank, but the rest of this call still
                    // runs for the current change.
                    PathFreeForm.PropertyChanged -= PathFreeForm_PropertyChanged;
                }

                // The text is fitted again only while the path is selected alone or is the free
                // form being edited; when the whole group is selected, only the selection frame is
                // refreshed.
                if (Manager.SelectionManager.Items.SingleValue() == PathFreeForm ||
                    Manager.ElementManager.FreeForm == PathFreeForm)
                    Update();

                if(Manager.SelectionManager.Items.SingleValue() == this)
                    Manager.SelectionManager.Update();
            }
            else
            {
                // If a member is missing, the handler detaches from whichever free form raised the
                // event.
                e.SCObject.AsFreeForm().PropertyChanged -= PathFreeForm_PropertyChanged;
            }  
        }

        public IFreeForm ConvertToShape()
        {
            var textObj = TextFreeForm;
            var shapeObj = PathFreeForm;

            // Clearing the text path before ungrouping leaves a plain text object; the path shape
            // is then removed and the text is returned.
            textObj.TextPath = null;

            Manager.SelectionImpl.SelectAndEdit(this);
            Manager.GroupImpl.Ungrouping();

            shapeObj.Remove();
            return textObj;
        }
    }
}
