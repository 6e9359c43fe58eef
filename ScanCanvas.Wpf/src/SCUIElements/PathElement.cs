/*
 * Wraps a WPF Path as a vector canvas figure: with no image data, its base64 members return empty
 * strings and ClipImage and CropImage throw NotSupportedException. Style and geometry setters send
 * their changes to the UI thread through Manager.UIContext.Invoke, while stroke thickness and
 * colour are also kept in fields so their getters read no Path property. Perforation swaps the
 * plain stroke for a DrawingBrush built from a precomputed outline.
 */
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using Path = System.Windows.Shapes.Path;
using UnitConverter = ScanCanvas.Geometry.UnitConverter;
using PathGeometry = ScanCanvas.Geometry.PathGeometry;
using Pen = System.Windows.Media.Pen;

namespace ScanCanvas.SCUIElements
{
    public class PathElement : SCUIElement
    {
        // Stroke 정보를 Path에 바로 set하면 Main과 Render Thread 간의 조정연산이 필요하므로 것을 방지하기 위해 따로 변수에 저장해둠
        long strokeThickness;
        long strokeColor;

        public PathElement(IManager manager) : base(manager, new Path())
        {
        }

        private Path Path
        {
            get { return mShape as Path; }
        }

        public override string Base64Image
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

        public override string Base64ThumbnailImage
        {
            get { return string.Empty; }
        }

        public override long StrokeThickness
        {
            get => strokeThickness; 
            set
            {
                strokeThickness = value;
                Manager.UIContext.Invoke(new Action(() => { Path.StrokeThickness = value; }));
            }
        }

        public override long? FillColor
        {
            // Parses the fill color's "#AARRGGBB" text as hex. This needs a SolidColorBrush fill;
            // a null fill gives null and a gradient fill throws.
            get => Path.Fill == null ? (long?)null : long.Parse((Path.Fill as SolidColorBrush).Color.ToString().Substring(1), NumberStyles.HexNumber);
            set 
            {
                Manager.UIContext.Invoke(new Action(() => 
                {
                    // A null value clears the fill and sets transparency; a non-null value leaves
                    // transparency as it was.
                    Path.Fill = value.HasValue == false ? null : value.Value.ToBrush();

                    if (Path.Fill == null)
                    {
                        transparency = true;
                    }
                }));
            }
        }

        public override double[] StrokeDashArray
        {
            get 
            {
                DoubleCollection collection = Path.StrokeDashArray;
                return collection == null ? null : collection.ToArray();
            }
            set
            {
                Manager.UIContext.Invoke(new Action(() => { Path.StrokeDashArray = GetStrokeDashArray(value); }));
            }
        }

        public override long StrokeColor
        {
            get => strokeColor; 
            set
            {
                strokeColor = value;
                Manager.UIContext.Invoke(new Action(() => { Path.Stroke = value.ToBrush(); }));
            }
        }

        public override double StrokeMiterLimit
        {
            get => Path.StrokeMiterLimit; 
            set
            {
                Manager.UIContext.Invoke(new Action(() => { Path.StrokeMiterLimit = value; }));
            }
        }

        /// <summary>
        /// Acts only when the base call produced perforatingGeometry.
        /// </summary>
        public override void UpdatePerforating(PathSegmentCollections geo)
        {
            base.UpdatePerforating(geo);
            if (perforatingGeometry == null) return;

            Manager.UIContext.Invoke(new Action(() =>
            {
                StrokeDashArray = null; // 점선을 실선으로 바꿈

                // The brush paints the perforation outline with the current fill and stroke colour
                // and thickness; drawn at its natural size, it is not stretched to the shape.
                Path.Stroke = new DrawingBrush(new GeometryDrawing(Path.Fill, new Pen(StrokeColor.ToBrush(), StrokeThickness),
                    perforatingGeometry.ToNativePathGeometry())) // 실선(Outline)을 미리 만들어 놓은 DrawingBrush으로 바꿈
                { Stretch = Stretch.None };

                // The stroke band is doubled so the brush shows through a band twice as wide as
                // the set thickness.
                Path.StrokeThickness = StrokeThickness * 2;
            }));
        }

        /// <summary>
        /// Scales each dash by 100 divided by the free form's stroke thickness; with thickness 4 a
        /// dash of 8 becomes 200, and a thickness of 0 gives an infinite ratio rather than an
        /// exception.
        /// </summary>
        private DoubleCollection GetStrokeDashArray(double[] dashArray)
        {
            if (dashArray == null)
            {
                return null;
            }

            int thickness = mFreeForm.StrokeThickness;
            double ratio = 100d / thickness;
            return new DoubleCollection(dashArray.Select(dash => dash * ratio));
        }

        public override bool IsImage
        {
            get
            {
                return false;
            }
        }

        public override void SetGeometryData(PathGeometry pathGeometry, ScanCanvas.Geometry.FillRule fillRule)
        {
            Manager.UIContext.Invoke(new Action(() => { Path.Data = pathGeometry.ToNativePathGeometry(fillRule); }));
        }

        public override IFigure Clone(IManager manager, bool addToCanvas = true)
        {
            var element = base.Clone(manager, addToCanvas) as PathElement;
            // Gives the copy its own cloned figures collection after the base copy is made.
            element.figures = Figures.Clone();
            return element;
        }

        protected override IFigure AddFigure(IManager manager)
        {
            // Passes an empty string because a path carries no image data.
            return manager.FigureBuilder.Build(FigureType.Path, "");
        }

        public override void ClipImage(double x, double y, double w, double h)
        {
            throw new System.NotSupportedException();
        }

        public override void CropImage(PathGeometry geo)
        {
            throw new System.NotSupportedException();
        }
    }
}
