/*
 * Runs boolean path operations on canvas free forms and returns a FreeFormCombinerResult that
 * holds the source shapes and the newly built ones. Weld, Divide, RemoveOverlap and Subtract all
 * go through Execute. Execute orders the selection by z-order, drops images, rejects open figures,
 * converts the shapes to SKPaths and hands them to SKPathOperator. Intersect works on two given
 * shapes. Crop builds a temporary shape from an image's outline, intersects it with the selected
 * shape and crops a clone of the image to the result. CreateFreeForm turns each resulting path
 * back into a free form styled like the source shape with the same Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Geometry;
using ScanCanvas.Rhinestone;

namespace ScanCanvas.Figure {
	public static class FreeFormCombiner {
  	public static FreeFormCombinerResult Weld(IManager manager, IEnumerable<IScanCanvasObject> source) {
			// 選択されている図形を取り出す
			return Execute(manager, source, FreeFormCombinerOp.Weld);
		}

		public static FreeFormCombinerResult Divide(IManager manager, IEnumerable<IScanCanvasObject> source) {
			// 選択されている図形を取り出す
			return Execute(manager, source, FreeFormCombinerOp.Divide);
		}

		public static FreeFormCombinerResult RemoveOverlap(IManager manager, IEnumerable<IScanCanvasObject> source) {
			// 選択されている図形を取り出す
			return Execute(manager, source, FreeFormCombinerOp.RemoveOverlap);
		}

		public static FreeFormCombinerResult Subtract(IManager manager, IEnumerable<IScanCanvasObject> source) {
			// 選択されている図形を取り出す
			return Execute(manager, source, FreeFormCombinerOp.Subtract);
		}

		/// <summary>
		/// Both shapes must be closed. The rect's figures are converted with the rect's Id so each
		/// output group can be traced back to the shape whose style it takes. Empty intersections
		/// are dropped.
		/// </summary>
		public static FreeFormCombinerResult Intersect(IManager manager, IFreeForm source, IFreeForm rect) {
			var freeForms = new IFreeForm[] { source, rect };
			if (ContainsOpenPath(freeForms)) {
				return new FreeFormCombinerResult(FreeFormCombinerError.ErrS07);
			}

			var rectPath = new SKPaths(Skia.Util.ToSKPath(new PathGeometry(rect.Figure.Figures.Figures)), rect.Id);
			var intersectF = SKPathOperator.GroupById(SKPathOperator.Intersect(SKPaths.FromFreeForm(source), rectPath)).Where(res => !res.Path.IsEmpty).Select(elem => CreateFreeForm(elem, manager, freeForms)).ToList();
			return new FreeFormCombinerResult(freeForms, intersectF);
		}

		public static FreeFormCombinerResult Crop(IManager manager, IEnumerable<IScanCanvasObject> source) {

			// 配置されているグループの回転角を0°にする
			manager.SelectionManager.SelectionGroup.ResetChildrenAngle();
			var freeForms = FreeFormOrderUtility.GetSortedFreeForms(manager, source);

			var freeForm = freeForms.SingleValue(obj => !obj.Figure.IsImage);
			var image = freeForms.SingleValue(obj => obj.Figure.IsImage);

			if (freeForm == null || image == null || freeForms.Count() < 2) {
				return new FreeFormCombinerResult(FreeFormCombinerError.ErrS22);
			}
			if (ContainsOpenPath(new[] { freeForm })) {
				return new FreeFormCombinerResult(FreeFormCombinerError.ErrS07);
			}

			// This temporary shape carries the image's outline, and every exit path below removes
			// it.
			var rect = FreeFormBuilder.Create(manager, true, image.Figure.ActualFigures);

			var result = Intersect(manager, freeForm, rect);
			if (!result.Success) {
				rect.Remove();
				return result;
			}

			// Only the first intersection piece shapes the crop. An empty result becomes ErrC01.
			freeForm = result.Target.FirstOrDefault();
			if (freeForm == null) {
				rect.Remove();
				return new FreeFormCombinerResult(FreeFormCombinerError.ErrC01);
			}

			var dtarget = image.Clone(manager, true).AsFreeForm();
			try {
				dtarget.Figure.CropImage(new PathGeometry(((BaseFreeForm)freeForm).GetFlatten(false).Figures));
			}
			catch (OutOfMemoryException) {
				dtarget.Remove();
				throw;
			}
			catch {
				dtarget.Remove();
				return new FreeFormCombinerResult(FreeFormCombinerError.ErrC01);
			}
			finally {
				rect.Remove();
				freeForm.Remove();
			}

			return new FreeFormCombinerResult(freeForms, new[] { dtarget });
		}

		private static bool ContainsOpenPath(IEnumerable<IFreeForm> source) {
			// True when any figure of any shape is not closed. An empty input yields false.
			return !source.All(freeForm => freeForm.Figure.Figures.Figures.All(f => f.Closed));
		}

		public static FreeFormCombinerResult Execute(IManager manager, IEnumerable<IScanCanvasObject> source, FreeFormCombinerOp op) {
			var freeForms = FreeFormOrderUtility.GetSortedFreeForms(manager, source);
			freeForms = freeForms.Where(obj => !obj.Figure.IsImage).ToList();

			if (freeForms.Count() < 1) {
				return new FreeFormCombinerResult(FreeFormCombinerError.ErrS22);
			}
			if (ContainsOpenPath(freeForms)) {
				return new FreeFormCombinerResult(FreeFormCombinerError.ErrS07);
			}

			var createdPaths = new List<SKPaths>();
			// A single shape may yield several SKPaths.
			var paths = freeForms.SelectMany(SKPaths.FromFreeForm).ToList();
			switch (op) {
			case FreeFormCombinerOp.Weld:
				createdPaths.AddRange(SKPathOperator.Union(paths));
				break;
			case FreeFormCombinerOp.Subtract:
				createdPaths.Add(SKPathOperator.Subtract(paths));
				break;
			case FreeFormCombinerOp.RemoveOverlap:
				createdPaths.AddRange(SKPathOperator.RemoveOverlap(paths));
				break;
			case FreeFormCombinerOp.Divide: {
					createdPaths.AddRange(SKPathOperator.Divide(paths));
				}
				break;
			}

			// Empty paths are dropped so that no blank shapes are built.
			createdPaths.RemoveAll(ps => ps.Path.IsEmpty);

			var targets = createdPaths.Select(elem => CreateFreeForm(elem, manager, freeForms)).ToList();

			return new FreeFormCombinerResult(freeForms, targets);
		}

		private static IFreeForm CreateFreeForm(SKPaths elem, IManager manager, IEnumerable<IFreeForm> freeForms) {
			var newFreeForm = FreeFormBuilder.Build(manager, elem.ToFigure(), true, FreeFormType.FreeForm, 0);
			// Style is copied only when the path's Id matches an input shape. Otherwise the
			// builder's defaults stay.
			var original = freeForms.FirstOrDefault(f => f.Id == elem.Id);
			if (original != null) {
				newFreeForm.SetFillColor(original.FillColor);
				newFreeForm.SetStrokeColor(original.StrokeColor);
				newFreeForm.SetStrokeThickness(original.StrokeThickness, UnitConverter.Unit.sc);
				newFreeForm.LineProp.Line = original.LineProp.Line;
				newFreeForm.LineProp.CutDraw = original.LineProp.CutDraw;
			}
			return newFreeForm;
		}
	}
}
