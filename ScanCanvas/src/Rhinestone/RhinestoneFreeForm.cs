/*
 * A single stone's circle, whose size follows its stone size. The public constructor builds a new
 * path figure from the given segments. The private one takes a figure handed over by CreateClone
 * and keeps it as it is. Changing StoneSize resizes the circle to the matching diameter and puts
 * its centre back where it was.
 */
using ScanCanvas.Figure;

namespace ScanCanvas.Rhinestone
{
    /// <summary>
    /// The circle cut for one rhinestone; its size follows the stone size (SS).
    /// </summary>
    public class RhinestoneFreeForm : BaseFreeForm
    {
        private int mStoneSize;

        public RhinestoneFreeForm(IManager manager, bool needMessage, PathSegmentCollections figures, int stoneSize)
            : base(manager, needMessage, manager.FigureBuilder.Build(FigureType.Path))
        {
            Figure.Figures = figures;
            mStoneSize = stoneSize;
            // Only the public constructor calls this, after the segments and size are set.
            UpdateFigurePoint();
        }

        private RhinestoneFreeForm(IManager manager, bool needMessage, IFigure figure, int stoneSize)
            : base(manager, needMessage, figure)
        {
            mStoneSize = stoneSize;
        }

        public override bool IsRhinestone => true;

        /// <summary>
        /// The stone size (SS). Setting it resizes the circle about its centre.
        /// </summary>
        public int StoneSize
        {
            get => mStoneSize;
            set
            {
                // An unchanged size returns early, so there is no resize and no change message.
                if (mStoneSize == value)
                {
                    return;
                }
                mStoneSize = value;
                // The centre is read before resizing, because StretchBySize keeps the top left
                // fixed. Example: centre (10, 10), diameter 4 becoming 6: the centre drifts to
                // (11, 11), and the move below puts it back at (10, 10).
                var center = ObjFrame.Bounds.CenterPoint;
                var diameter = RhinestoneManager.Instance.GetRhinestoneDiameter(value);
                StretchBySize(diameter, diameter, PointPosition.TopLeft);
                MoveByCentralCoordinate(center.X, center.Y);
            }
        }

        protected override BaseFreeForm CreateClone(IManager manager, bool needMessage, IFigure figure)
        {
            return new RhinestoneFreeForm(manager, needMessage, figure, mStoneSize);
        }
    }
}
