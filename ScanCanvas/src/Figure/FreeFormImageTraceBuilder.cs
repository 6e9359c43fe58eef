/*
 * Turns traced SVG path elements into free forms, one per element and in the same order. All of
 * them get one fixed style: fill and stroke colors parsed from the literal color strings, a
 * thickness of 35, the plain line type and the cut setting.
 */
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Misc;
using ScanCanvas.Structures;
using ScanCanvas.Geometry;
using ScanCanvas.Figure.UnionDivide;

namespace ScanCanvas.Figure {
	public class FreeFormImageTraceBuilder {
		private IManager manager;
		private const int DEFAULT_LINE_THICKNESS = 35;

		public FreeFormImageTraceBuilder(IManager manager) {
			this.manager = manager;

		}

		/// <summary>
		/// SVGパスデータを元に自由変形図形を生成
		/// </summary>
		public List<IFreeForm> ImageTraceBuild(IManager manager, List<SVGPathAttr> elems) {
			FreeFormImageTraceParams ImageTraceParam = new FreeFormImageTraceParams();

			// Uses the manager passed to this method, not the one stored by the constructor.
			return elems.Select(elem => CreateFreeForm(manager, elem.d, ImageTraceParam)).ToList();
		}

		private static IFreeForm CreateFreeForm(IManager manager, string d, FreeFormImageTraceParams ImageTraceParams) {
			// 変形図形にセット
			long fillColor = (long)ColorTranslator.FromHtml("#00000000", 0xFF_FF_FF_FF, false).ToArgb();
			long strokeColor = (long)ColorTranslator.FromHtml("#000000", 0xFF_FF_FF_FF, false).ToArgb();
			int strokeThickness = DEFAULT_LINE_THICKNESS;
			var lineType = LineProperty.LineType.Line;
			var cutDraw = LineProperty.CutDrawType.Cut;

			var newfree = FreeFormBuilder.BuildFromSvgPathData(manager, d, fillColor, strokeColor, strokeThickness);

			// Line type and cut/draw are set after building, because BuildFromSvgPathData only
			// takes colors and thickness.
			newfree.LineProp.Line = lineType;
			newfree.LineProp.CutDraw = cutDraw;

			return newfree;
		}
	}
}
