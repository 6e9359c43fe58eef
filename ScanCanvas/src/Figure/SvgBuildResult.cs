using System.Linq;
using ScanCanvas.Figure.Svg;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// The objects built from an imported drawing and how the import went.
    /// </summary>
    public class SvgBuildResult
    {
        /// <summary>
        /// Outcome of an import.
        /// </summary>
        public enum SvgBuildError
        {
            Success,
            TagWarn,
            NotSupported,
            OutOfCanvasAreaBounds,
            Zero,
            LowRecoveryDensity,
            NoVariableDefines,
            NoPathInSelection,
            ShapeTooSmall,
            FinalResultShapeTooSmall,
        }

        /// <summary>Gets every object built, groups included.</summary>
        public IScanCanvasObject[] ScanCanvasObjects { get; }

        /// <summary>Gets the free forms among the objects built.</summary>
        public IFreeForm[] FreeForms => ScanCanvasObjects.OfType<IFreeForm>().ToArray();

        /// <summary>Gets the outcome.</summary>
        public SvgBuildError Error { get; }

        /// <summary>
        /// Creates the result of an import.
        /// </summary>
        public SvgBuildResult(IScanCanvasObject[] objects, SvgBuildError error)
        {
            ScanCanvasObjects = objects;
            Error = error;
        }

        /// <summary>
        /// Creates the result of an SVG import from the reader's outcome.
        /// </summary>
        public SvgBuildResult(IScanCanvasObject[] objects, SvgParseResult.SvgParseError error)
            : this(objects, ToBuildError(error))
        {
        }

        private static SvgBuildError ToBuildError(SvgParseResult.SvgParseError error)
        {
            switch (error)
            {
                case SvgParseResult.SvgParseError.TagWarn: return SvgBuildError.TagWarn;
                // A document the reader could not use has no shapes that can be imported.
                case SvgParseResult.SvgParseError.TagError:
                case SvgParseResult.SvgParseError.NoElement:
                case SvgParseResult.SvgParseError.XmlError: return SvgBuildError.NoPathInSelection;
                default: return SvgBuildError.Success;
            }
        }
    }
}
