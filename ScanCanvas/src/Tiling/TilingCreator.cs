/*
 * Cuts the given objects to one tile rectangle and places the pieces on a new temporary layer
 * while hiding layer 0; Dispose removes that layer if it is still selected. Objects fully inside
 * the rectangle are copied, and objects crossing it are intersected with a temporary rectangle
 * shape. Failed intersections are collected into Errors and ErrorFreeForms instead of stopping the
 * loop. With a weeding spacing, the pieces are shifted by it and grouped with a surrounding box.
 */
using ScanCanvas.Figure;
using ScanCanvas.Structures;
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Geometry;

namespace ScanCanvas.Tiling
{
	public class TilingCreator : IDisposable
	{
		private IManager Manager;
		private List<IFreeForm> Source;
		private const string TilingLayerName = "_Tiling_";

		public TilingCreator(IManager manager, List<IFreeForm> source, Rect rect, double? weedingSpacing)
		{
			Manager = manager;

			Source = source;

			var result = CutRect(rect);
			var tempLayer = Manager.LayerManager.Create(TilingLayerName);
			Manager.LayerManager.Selected = tempLayer;
			Manager.LayerManager.Layers[0].Visible = false; // 一つ前のタイリングで生成したオブジェクトは表示非表示
            Errors = result.Errors;
            ErrorFreeForms = result.ErrorFreeForms;

            // Errors are stored before this return, so they are readable even when nothing was
            // cut.
            if (!result.Target.Any())
            {
                return;
            }

			Manager.SCObjectImpl.AddFreeFormToCanvasWorkArea(result.Target.ToArray());
			// The box is the pieces' bounds grown by the spacing on every side: spacing 300 around
			// pieces 1000 wide makes it 1600 wide. The box and pieces are then grouped as one
			// asset.
			if (weedingSpacing is double offset)
			{
				foreach (var f in result.Target)
				{
					f.MoveBy(offset, offset, UnitConverter.Unit.sc);
				}
				var bounds = result.Target.Select(f => f.Figure.Figures.Bounds).Union().Inflate(offset);
				var weedingBox = new FreeFormBuilder(FigureType.path, "")
					.AddStart(bounds.TopLeft)
					.AddRectangle(bounds.BottomRight)
					.Build(manager, true);
				manager.SCObjectImpl.AddFreeFormToCanvasWorkArea(new[] { weedingBox });
				manager.GroupImpl.FastGrouping("", true,
					result.Target.Union(new[] { weedingBox }).ToList<IScanCanvasObject>(),
					Group.GroupType.Asset
				);
				manager.SelectionImpl.ClearSelection();
			}

			foreach (IFreeForm ff in Manager.GetAllObjectsOnLayer<IFreeForm>())
			{
				ff.UpdateFigurePoint();
			}
		}

		private TilingResult CutRect(Rect rect)
		{
			// The temporary rectangle shape is removed in finally, even when an intersection
			// throws.
			var pathRect = PathSegmentCollection.FromRect(rect, false);
			var ff = FreeFormBuilder.Create(Manager, false, new PathSegmentCollections(new[] { pathRect }));
			try
			{
				List<IFreeForm> result = new List<IFreeForm>();
				List<IFreeForm> error = new List<IFreeForm>();
				// A SortedSet, so each distinct error is reported once and in sorted order.
				var errors = new SortedSet<FreeFormCombinerError>();
				foreach (IFreeForm freeForm in Source)
				{
					var path = freeForm.Figure.ActualFigures;
                    var bounds = path.Bounds;
					// Objects not touching the rectangle are skipped. Pieces cut from partly
					// covered objects get a 35 sc stroke, while copies of fully contained objects
					// keep their line settings.
					if (bounds.IntersectsWith(rect))
					{
						if (rect.Contains(bounds))
						{
							var child = FreeFormBuilder.Create(Manager, true, path);
							child.LineProp.Line = freeForm.LineProp.Line;
							child.LineProp.CutDraw = freeForm.LineProp.CutDraw;

							result.Add(child);
						}
						else
						{
							var cutted = FreeFormCombiner.Intersect(Manager, freeForm, ff);
							if (!cutted.Success)
							{
								errors.Add(cutted.Error);
                                error.Add(freeForm);
								continue;
							}
                            foreach (var f in cutted.Target)
                            {
                                f.SetStrokeThickness(35, UnitConverter.Unit.sc);
                            }
							result.AddRange(cutted.Target);
						}
					}
				}
				return new TilingResult(result, error, errors.ToList());
			}
			finally
			{
				ff.Remove();
			}
		}

		public List<FreeFormCombinerError> Errors { get; private set; }
		public List<IFreeForm> ErrorFreeForms { get; private set; }
		/// <summary>
		/// Acts only while the tiling layer is selected, and makes whichever layer is selected
		/// after the removal visible.
		/// </summary>
		public void Dispose()
		{
			if (Manager.LayerManager.Selected.Name == TilingLayerName)
			{
				Manager.LayerManager.Remove(Manager.LayerManager.Selected);
				Manager.LayerManager.Selected.Visible = true;
			}
		}
	}
}
