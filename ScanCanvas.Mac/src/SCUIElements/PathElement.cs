/*
 * Draws vector path figures through a Shape rather than a bitmap. The image-related members return
 * empty strings, and ClipImage and CropImage throw NotSupportedException. Style setters write to
 * the underlying shape and then redraw, and geometry arrives either as full path data through
 * SetGeometryData or as perforated drawing geometry through UpdatePerforating.
 */
using System;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;

namespace ScanCanvas.SCUIElements
{
    using CGPoint = CoreGraphics.CGPoint;

    // 図形要素
    public class PathElement : SCUIElement
    {
        public PathElement(IManager manager)
            : base(manager, new Shape())
        {
        }

        public override string Base64Image
        {
            get
            {
                return string.Empty;
            }
        }
        public override string Base64ThumbnailImage
        {
            get
            {
                return string.Empty;
            }
        }
        public override string Base64ImageTransformed
        {
            get
            {
                return string.Empty;
            }
        }

        public override long StrokeThickness
        {
            get
            {
                return ag.StrokeThickness;
            }
            set
            {
                ag.StrokeThickness = value;
                UpdateFigureView();
            }
        }

        public override long? FillColor
        {
            get
            {
                return ag.FillColor;
            }
            set
            {
                // A null value leaves the existing fill color unchanged, yet the view is still
                // redrawn.
                if (value.HasValue)
                {
                    ag.FillColor = value.Value;
                }
                UpdateFigureView();
            }
        }
        public override double[] StrokeDashArray
        {
            get
            {
                return (ag as Shape).LineDash;
            }
            set
            {
                (ag as Shape).LineDash = value;
                UpdateFigureView();
            }
        }
        public double Flatness
        {
            get
            {
                return (ag as Shape).Flatness;
            }
            // Unlike the other setters, this one does not call UpdateFigureView.
            set
            {
                (ag as Shape).Flatness = value;
            }
        }

        public override bool IsImage
        {
            get { return false; }
        }

        public override void SetGeometryData(Geometry.PathGeometry pathGeometry, Geometry.FillRule fillRule)
        {
            (ag as Shape).SetGeometryData(pathGeometry, fillRule);
            UpdateFigureView();
        }

        public override void UpdatePerforating(ScanCanvas.Figure.PathSegmentCollections geo)
        {
            // The base call must run first, because the shape is then given the
            // perforatingGeometry field it leaves behind.
            base.UpdatePerforating(geo);
            (ag as Shape).SetDrawingGeometry(perforatingGeometry);
            UpdateFigureView();
        }

        public override IFigure Clone(IManager manager, bool addToCanvas = true)
        {
            PathElement result = (PathElement)base.Clone(manager, addToCanvas);
            // The dash array and a cloned figure collection are copied onto the result, so the
            // copy does not share its figures with this element.
            result.StrokeDashArray = StrokeDashArray;
            result.figures = Figures.Clone();
            return result;
        }

        protected override IFigure AddFigure(IManager manager)
        {
            // Built with an empty data string, since a path figure carries no image.
            return manager.FigureBuilder.Build(FigureType.Path, "");
        }

        public override void ClipImage(double x, double y, double w, double h)
        {
            throw new NotSupportedException();
        }

        public override void CropImage(ScanCanvas.Geometry.PathGeometry geo)
        {
            throw new NotSupportedException();
        }
    }
}
