/*
 * Lays shapes out on a grid of CellSize cells that covers the target's bounds. Each shape list
 * goes at the first free cell, scanning rows top to bottom and then left to right, where its hit
 * test does not overlap taken cells. Lists that fit nowhere go to Faileds and are removed from the
 * target. FreeFormInfoOnMatList holds shared static state that ArrangeInit clears before each
 * pass.
 */
using ScanCanvas.Structures;
using System;
using System.Linq;

namespace ScanCanvas.Arrange
{
	public class BoxArranger : Arranger
	{
		private bool[,] mCells;

		private int mCellXCount, mCellYCount;

		public BoxArranger(IManager manager, IMat target, int cellSize, Misc.TaskHelper task) : base(manager, target, cellSize, task)
		{
			// Cell counts truncate, so a width of 100 with CellSize 3 gives 33 cells and the
			// remaining part is not used.
			mCellXCount = (int)(Target.Bounds.Width / CellSize);
			mCellYCount = (int)(Target.Bounds.Height / CellSize);
			mCells = new bool[mCellXCount, mCellYCount];
		}

		protected override void ArrangeInit()
		{
			FreeFormInfoOnMatList.Clear();
		}

		protected override void ArrangeExec()
		{

			// A null list spans the whole grid, so this marks every cell free.
			CheckBoundsArea(0, 0, null, 0, 0, (x, y) =>
			{
				mCells[x, y] = false;
				return true;
			});

			foreach (var obj in Target.Objects)
			{
				foreach (var f in obj.FreeForms)
				{
					FreeFormInfoOnMatList.Add(f, this);
				}
			}
			FreeFormInfoOnMatList.Sort();
			foreach (var l in FreeFormInfoOnMatList.SelfList)
			{
				if (!ArrangeSub(l))
				{
					Faileds.Add(l);
					l.RemoveFrom(Target);
				}
			}
		}

		private delegate bool CheckBoundsCallback(int x, int y);

		private bool CheckBoundsArea(int sx, int sy, FreeFormInfoOnMatList infoList, int extraX, int extraY, CheckBoundsCallback callback)
		{
			var tx = mCellXCount;
			var ty = mCellYCount;

			if (infoList != null)
			{
				var bounds = infoList.BoundsRect;
				// Footprint in cells is rounded up. Starting at cell 8 on a 10-cell grid, a width
				// of 2.5 cells gives 8 + 3 = 11 > 10, so the call fails.
				tx = sx + extraX + (int)Math.Ceiling(bounds.Width / CellSize);
				ty = sy + extraY + (int)Math.Ceiling(bounds.Height / CellSize);
				// The extra margin is not counted in the fit test; it is clipped to the grid edge
				// instead.
				if (tx - extraX > mCellXCount || ty - extraY > mCellYCount) return false;
				tx = Math.Min(tx, mCellXCount);
				ty = Math.Min(ty, mCellYCount);
			}

			var b = true;
			for (var y = sy; y < ty; y++)
			{
				for (var x = sx; x < tx; x++)
				{
					b = callback(x, y);
					if (!b) break;
				}
				if (!b) break;
			}

			return b;
		}

		private bool ArrangeSub(FreeFormInfoOnMatList infoList)
		{
			var check = false;
			for (var y = 0; y < mCellYCount; y++)
			{
				for (var x = 0; x < mCellXCount; x++)
				{
					if (!mCells[x, y])
					{
						check = CheckBoundsArea(x, y, infoList, 0, 0, (tx, ty) =>
						{
							// A cell blocks only if it is taken and the shape's hit test covers
							// that offset.
							return !(mCells[tx, ty] && infoList.HitTest(tx - x, ty - y));
						});

						if (check)
						{
							infoList.SetXY(x * CellSize, y * CellSize);
							// Cells are marked over an area two cells wider and taller than the
							// footprint, which leaves space before the next shape.
							CheckBoundsArea(x, y, infoList, 2, 2, (tx, ty) =>
							{
								mCells[tx, ty] = mCells[tx, ty] || infoList.HitTest(tx - x, ty - y);
								return true;
							});
							CallHandler(infoList.Infos.Count);
							break;
						}
					}
				}
				if (check) break;
			}
			return check;
		}
		
	}
}
