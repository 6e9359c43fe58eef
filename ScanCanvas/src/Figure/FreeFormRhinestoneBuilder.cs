/*
 * Turns free-form figures into rows of small circle figures, and separately derives perforation
 * path segments from one figure. Build sorts the selected figures and reuses one ShapeEngineC for
 * all of them. For each figure it adds the figure's pieces to the engine and runs
 * CreateRhinestoneData. The resulting circles are written into an SVG string and rebuilt as
 * figures with resolved colors. The source figure is then restyled as a dashed guide line. Engine
 * failures are reported as error codes inside the result objects instead of as exceptions.
 */
using ScanCanvas.Figure.Svg;
using ScanCanvas.Figure.Svg.PathData;
using ScanCanvas.Figure.UnionDivide;
using ScanCanvas.Geometry;
using ScanCanvas.Misc;
using ScanCanvas.Rhinestone;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static ScanCanvas.Geometry.UnitConverter;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// Success is true only when the source/target constructor is used. Results built from an error
    /// keep Source and Target null.
    /// </summary>
    public class FreeFormRhinestoneResult
    {
        public bool Success { get; }

        public FreeFormRhinestoneError Error { get; }

        public IEnumerable<IFreeForm> Source { get; }

        public IEnumerable<IFreeForm> Target { get; }

        public FreeFormRhinestoneResult(IEnumerable<IFreeForm> source, IEnumerable<IFreeForm> target) : this(true, FreeFormRhinestoneError.None)
        {
            this.Source = source;
            this.Target = target;
        }

        public FreeFormRhinestoneResult(FreeFormRhinestoneError error) : this(false, error)
        {
        }

        private FreeFormRhinestoneResult(bool success, FreeFormRhinestoneError error)
        {
            this.Success = success;
            this.Error = error;
        }
    }

    /// <summary>
    /// A successful result can still carry a null Result when the parsed SVG yields no path data.
    /// </summary>
    public class PerforatingResult
    {
        public bool Success { get; }

        public FreeFormRhinestoneError Error { get; }

        public PathSegmentCollections Result { get; }

        public PerforatingResult(PathSegmentCollections result) : this(true, FreeFormRhinestoneError.None)
        {
            this.Result = result;
        }

        public PerforatingResult(FreeFormRhinestoneError error) : this(false, error)
        {
        }

        private PerforatingResult(bool success, FreeFormRhinestoneError error)
        {
            this.Success = success;
            this.Error = error;
        }
    }

    /// <summary>
    /// Each Use flag selects whether its value overrides the one read from the original figure. All
    /// flags default to false, and the thickness defaults to 1.
    /// </summary>
    public class FreeFormRhinestoneParams
    {
        public long FillColor { get; set; }

        public bool UseFillColor { get; set; } = false;

        public long StrokeColor { get; set; }
        
        public bool UseStrokeColor { get; set; } = false;

        public int StrokeThickness { get; set; } = 1;

        public bool UseStrokeThickness { get; set; } = false;
    }

    public class FreeFormRhinestoneBuilder
    {
        private IManager manager;

        public FreeFormRhinestoneBuilder(IManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// With every Use flag false, the circles take the original figure's colors and thickness.
        /// </summary>
        public FreeFormRhinestoneResult Build(IEnumerable<IScanCanvasObject> source, RhinestoneArrrangementParam arrrangementParam)
        {
            FreeFormRhinestoneParams rhinestoneParams = new FreeFormRhinestoneParams();

            rhinestoneParams.UseFillColor = false;
            rhinestoneParams.UseStrokeColor = false;
            rhinestoneParams.UseStrokeThickness = false;

            return Build(source, arrrangementParam, rhinestoneParams);
        }

        public FreeFormRhinestoneResult Build(IEnumerable<IScanCanvasObject> source, RhinestoneArrrangementParam arrrangementParam, FreeFormRhinestoneParams rhinestoneParams)
        {
            // The figures are processed in the order returned by FreeFormOrderUtility. The same
            // sorted sequence is later returned as Source.
            var freeForms = FreeFormOrderUtility.GetSortedFreeForms(manager, source);

            // If nothing in the selection resolves to a free form, the build stops early with
            // ErrS23.
            if (!freeForms.Any())
            {
                return new FreeFormRhinestoneResult(FreeFormRhinestoneError.ErrS23);
            }

            var circleFreeFormList = new List<IFreeForm>();
            // One engine carries the arrangement parameters and is shared by every figure in the
            // loop below.
            var engine = new ShapeEngineC() { RhinestoneArrrangeParam = arrrangementParam };

            foreach (var freeForm in freeForms)
            {
                // Figures that are already rhinestone figures are skipped, so they are neither
                // converted again nor restyled.
                if (freeForm is RhinestoneFreeForm)
                {
                    continue;
                }

                var result = Build(manager, engine, freeForm, rhinestoneParams);

                // The first failure ends the whole build, and circles gathered so far are
                // discarded. Figures handled earlier in the loop keep the guide styling they were
                // already given.
                if (!result.Success)
                {
                    return result;
                }

                circleFreeFormList.AddRange(result.Target);
            }

            return new FreeFormRhinestoneResult(freeForms, circleFreeFormList);
        }

        /// <summary>
        /// Produces the circles for a single figure. Source is left null here; the public Build
        /// fills it in.
        /// </summary>
        private static FreeFormRhinestoneResult Build(IManager manager, ShapeEngineC engine, IFreeForm freeForm, FreeFormRhinestoneParams rhinestoneParams)
        {
            // The pieces are appended to the piece list of the engine that the caller shares
            // across the loop.
            engine.m_FPieceArrayList.AddRange(
                ShapeEngineUtility.CreatePieces(new[] { freeForm }, true));
            var firstCommand = new SVGCommandHeader();
            var engineElements = new List<SVGElement>();

            // Any exception from the engine becomes ErrS99. Engine failures are reported as codes,
            // not thrown.
            try
            {
                engine.CreateRhinestoneData(ref firstCommand, ref engineElements);
            }
            catch
            {
                return new FreeFormRhinestoneResult(FreeFormRhinestoneError.ErrS99);
            }

            // The header's message text is mapped to an error code: only ErrS05 and ErrS07 are
            // passed through, and every other message becomes ErrS99.
            if (!firstCommand.bSuccess)
            {
                if (firstCommand.message == "ErrS05")
                {
                    return new FreeFormRhinestoneResult(FreeFormRhinestoneError.ErrS05);
                }
                else if (firstCommand.message == "ErrS07")
                {
                    return new FreeFormRhinestoneResult(FreeFormRhinestoneError.ErrS07);
                }
                else
                {
                    return new FreeFormRhinestoneResult(FreeFormRhinestoneError.ErrS99);
                }
            }

            // Only SVGCircleAttr elements are kept. They are wrapped in one svg root so
            // FreeFormBuilder can parse them back into figures.
            var circlesVGS = $"<svg>{string.Concat(engineElements.OfType<SVGCircleAttr>().Select(e => e.ToSVGCircleStringWithDpi96Px()))}</svg>";
            var circleFreeForms = CreateCircleFreeForm(manager, freeForm, circlesVGS, rhinestoneParams);

            // When the engine places no circles, the result is still a success with an empty
            // target, and the original figure keeps its styling.
            if (circleFreeForms.Count == 0)
            {
                return new FreeFormRhinestoneResult(null, circleFreeForms);
            }

            // Fixed guide colors replace the original's stroke and fill unless the caller supplied
            // its own. This runs only after the circles have read the original's values.
            if (!rhinestoneParams.UseStrokeColor)
            {
                freeForm.SetStrokeColor(ColorTranslator.FromHtml("#FFCCCCCC").ToArgb());
            }

            if (!rhinestoneParams.UseFillColor)
            {
                freeForm.SetFillColor(ColorTranslator.FromHtml("#00000000").ToArgb());
            }

            // The original becomes a dashed guide line. The cast assumes every IFreeForm reaching
            // here derives from BaseFreeForm.
            freeForm.LineProp.Line = LineProperty.LineType.DashedLine3_1;
            (freeForm as BaseFreeForm).IsGuideLine = true;

            return new FreeFormRhinestoneResult(null, circleFreeForms);
        }

        /// <summary>
        /// Fill color, stroke color and thickness are resolved once and then applied to every
        /// circle parsed from the SVG string.
        /// </summary>
        private static List<IFreeForm> CreateCircleFreeForm(
            IManager manager,
            IFreeForm originalFreeForm,
            string circleSVGStr,
            FreeFormRhinestoneParams rhinestoneParams
            )
        {
            List<IFreeForm> freeforms = new List<IFreeForm>();
            FreeFormRhinestoneValue value = new FreeFormRhinestoneValue(originalFreeForm, rhinestoneParams);
            long fillColor = value.FillColor;
            long strokeColor = value.StrokeColor;
            int strokeThickness = value.StrokeThickness;

            foreach (var freeForm in FreeFormBuilder.BuildFromSvg(manager, circleSVGStr).FreeForms)
            {
                freeForm.SetFillColor(fillColor);
                freeForm.SetStrokeColor(strokeColor);
                // Each circle becomes a solid cut line, and the manager attaches its mouse
                // handling so the circle behaves like any other figure on the canvas.
                freeForm.SetStrokeThickness(strokeThickness, Unit.sc);
                freeForm.LineProp.Line = LineProperty.LineType.Line;
                freeForm.LineProp.CutDraw = LineProperty.CutDrawType.Cut;
                manager.SCObjectImpl.SetFreeFormFigureMouseEvent(freeForm);

                freeforms.Add(freeForm);
            }

            return freeforms;
        }

        /// <summary>
        /// Runs the engine in Pierce mode, spacing the marks by the figure's PierceSpacing. The
        /// error mapping is the same as in the per-figure Build. Unlike Build, it does not restyle
        /// the figure and does not build circle figures.
        /// </summary>
        public static PerforatingResult BuildPerforating(IFreeForm freeForm)
        {
            // ベジェなどの形状を直線に分解
            var engine = new ShapeEngineC() { RhinestoneArrrangeParam = new RhinestoneArrrangementParam()
            {
                ArrangeType = RhinestoneManager.ArrangementPatterns.Pierce,
                PierceSpacing = freeForm.PierceSpacing
            } };
            engine.m_FPieceArrayList.AddRange(
                ShapeEngineUtility.CreatePieces(new[] { freeForm }, true));
            var CommandHeader = new SVGCommandHeader();
            var plots = new List<SVGElement>();
            
            try
            {
                engine.CreateRhinestoneData(ref CommandHeader, ref plots);
            }
            catch
            {
                return new PerforatingResult(FreeFormRhinestoneError.ErrS99);
            }

            if (!CommandHeader.bSuccess)
            {
                if (CommandHeader.message == "ErrS05")
                {
                    return new PerforatingResult(FreeFormRhinestoneError.ErrS05);
                }
                else if (CommandHeader.message == "ErrS07")
                {
                    return new PerforatingResult(FreeFormRhinestoneError.ErrS07);
                }
                else
                {
                    return new PerforatingResult(FreeFormRhinestoneError.ErrS99);
                }
            }

            // 直線座標の列から穴あき用のパスを作成
            var pathCollectionStr = $"<svg>{string.Concat(plots.OfType<SVGCircleAttr>().Select(e => e.ToSVGCircleString()))}</svg>";
            var freeFormObjectCollection = SvgParser.ParseXml(pathCollectionStr, freeForm.Manager);

            // Only the first path data is used. Its segments are returned, or null if that entry
            // is missing or is not SvgPathData.
            return new PerforatingResult((freeFormObjectCollection.PathDataList.FirstOrDefault() as SvgPathData)?.Segments);
        }
    }

    /// <summary>
    /// Resolves, property by property, whether a circle takes the caller's override or the original
    /// figure's value. Colors come from the original's Original colors, not from its current ones.
    /// </summary>
    class FreeFormRhinestoneValue
    {
        IFreeForm freeForm = null;
        FreeFormRhinestoneParams rhinestoneParams = null;

        public long FillColor
        {
            get
            {
                return rhinestoneParams.UseFillColor ? rhinestoneParams.FillColor : freeForm.OriginalFillColor;
            }
        }

        public long StrokeColor
        {
            get
            {
                return rhinestoneParams.UseStrokeColor ? rhinestoneParams.StrokeColor : freeForm.OriginalStrokeColor;
            }
        }

        public int StrokeThickness
        {
            get
            {
                return rhinestoneParams.UseStrokeThickness ? rhinestoneParams.StrokeThickness : freeForm.StrokeThickness;
            }
        }

        internal FreeFormRhinestoneValue(IFreeForm freeForm, FreeFormRhinestoneParams rhinestoneParams)
        {
            this.freeForm = freeForm;
            this.rhinestoneParams = rhinestoneParams;
        }
    }
}
