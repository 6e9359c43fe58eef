/*
 * Builds offset outlines around the selected free forms. The public Build sorts the selection by
 * z-order and gives each shape its own ShapeEngineC, configured with the spacing in millimetres,
 * the direction, the outer-only flag and the corner type, so pieces from one shape never mix with
 * another's. The private Build feeds the shape's pieces to the engine and maps engine failures to
 * result errors. It then converts each returned SVG path into a free form whose colors and
 * thickness come from FreeFormOffsetLineValue and whose line type and cut/draw come from the
 * source shape.
 */
using ScanCanvas.Geometry;
using ScanCanvas.Misc;
using ScanCanvas.Structures;
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Figure.UnionDivide;

namespace ScanCanvas.Figure {
	public class FreeFormOffsetLineBuilder {
		private IManager manager;

		public FreeFormOffsetLineBuilder(IManager manager) {
			this.manager = manager;
		}

		public FreeFormOffsetLineResult Build(IEnumerable<IScanCanvasObject> source, double spacing, OffsetDirection offsetDirection, bool offsetOuteronly, OffsetCornerType offsetCornerType) {
			// All Use flags are off, so every new outline takes its fill, stroke and thickness
			// from its source shape.
			var offsetLineParams = new FreeFormOffsetLineParams() {
				//設定以外は値を指定しない
				UseFillColor = false,
				UseStrokeColor = false,
				UseStrokeThickness = false
			};

			return Build(source, spacing, offsetDirection, offsetOuteronly, offsetCornerType, offsetLineParams);
		}

		public FreeFormOffsetLineResult Build(IEnumerable<IScanCanvasObject> source, double spacing, OffsetDirection offsetDirection, bool offsetOuteronly, OffsetCornerType offsetCornerType, FreeFormOffsetLineParams offsetLineParams) {
			var freeForms = FreeFormOrderUtility.GetSortedFreeForms(manager, source);
			if (freeForms.Count() < 1) {
				return new FreeFormOffsetLineResult(FreeFormOffsetLineError.ErrS22);
			}

			var targets = new List<IFreeForm>();
			foreach (var freeForm in freeForms) {
				var engine = new ShapeEngineC();
				engine.m_dOffsetSpacing = UnitConverter.SCToMM(spacing);
				engine.m_OffsetDirection = offsetDirection;
				engine.m_OffsetOuteronly = offsetOuteronly;
				engine.m_OffsetCornerType = offsetCornerType;

				var result = Build(manager, engine, freeForm, offsetLineParams);
				// The first failing shape ends the whole build and its error is returned. Outlines
				// made for earlier shapes are not part of that result.
				if (!result.Success) {
					return result;
				}

				targets.AddRange(result.Target);
			}

			return new FreeFormOffsetLineResult(freeForms, targets);
		}

		//作成するSCオブジェクトをセット
		private static FreeFormOffsetLineResult Build(IManager manager, ShapeEngineC engine, IFreeForm freeForm, FreeFormOffsetLineParams offsetLineParams) {
			engine.m_FPieceArrayList.AddRange(ShapeEngineUtility.CreatePieces(new[] { freeForm }, true));

			SVGCommandHeader header = new SVGCommandHeader();
			List<SVGElement> ResultElements = new List<SVGElement>();
			engine.CreateOffsetLine(ref header, ref ResultElements);
			if (!header.bSuccess) {
				// The engine reports failure through header.message, and only these two codes map
				// to specific errors. Any other message gives a failed result whose Error is None.
				if (header.message == "ErrS06") {
					return new FreeFormOffsetLineResult(FreeFormOffsetLineError.ErrS06);
				}
				if (header.message == "ErrS13") {
					return new FreeFormOffsetLineResult(FreeFormOffsetLineError.ErrS13);
				}
				return new FreeFormOffsetLineResult(FreeFormOffsetLineError.None);
			}

			// Groups in the engine output are expanded, and only path elements become shapes, one
			// per path.
			var target = ResultElements.SelectMany(e => e.ExpandGroup((SVGGroupAttr g) => g.elements).OfType<SVGPathAttr>()).Select(elem => CreateFreeForm(manager, freeForm, elem.d, offsetLineParams)).ToList();
			// Source is null here. The public Build supplies the full sorted list.
			return new FreeFormOffsetLineResult(null, target);
		}

		private static IFreeForm CreateFreeForm(IManager manager, IFreeForm originalFreeForm, string d, FreeFormOffsetLineParams offsetLineParams) {
			var valueOffsetLine = new FreeFormOffsetLineValue(originalFreeForm, offsetLineParams);

			// 変形図形にセット
			long fillColor = valueOffsetLine.FillColor;
			long strokeColor = valueOffsetLine.StrokeColor;
			int strokeThickness = valueOffsetLine.StrokeThickness;
			var lineType = originalFreeForm.LineProp.Line;
			var cutDraw = originalFreeForm.LineProp.CutDraw;

			var newfree = FreeFormBuilder.BuildFromSvgPathData(manager, d, fillColor, strokeColor, strokeThickness);
			newfree.LineProp.Line = lineType;
			newfree.LineProp.CutDraw = cutDraw;
			return newfree;
		}
	}

	/// <summary>
	/// Picks each style value from the override params when its Use flag is set, and otherwise from
	/// the source shape. For example, UseStrokeThickness with StrokeThickness 50 gives 50 whatever
	/// the source's thickness is.
	/// </summary>
	class FreeFormOffsetLineValue {
		private IFreeForm freeForm;
		private FreeFormOffsetLineParams offsetLineParams;

		public long FillColor => offsetLineParams.UseFillColor ? offsetLineParams.FillColor : freeForm.OriginalFillColor;

		public long StrokeColor => offsetLineParams.UseStrokeColor ? offsetLineParams.StrokeColor : freeForm.OriginalStrokeColor;

		public int StrokeThickness => offsetLineParams.UseStrokeThickness ? offsetLineParams.StrokeThickness : freeForm.StrokeThickness;

		internal FreeFormOffsetLineValue(IFreeForm freeForm, FreeFormOffsetLineParams offsetLineParams) {
			this.freeForm = freeForm;
			this.offsetLineParams = offsetLineParams;
		}
	}
}
