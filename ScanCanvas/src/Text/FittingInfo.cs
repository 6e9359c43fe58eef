/*
 * Positions text along the path of its parent path-fitting group. The placement is stored as
 * RelativeOrigin, a fraction of the path's total length, and is turned into an absolute length
 * through path geometry that is re-read on every access. SetXPosition snaps that origin to the
 * start, middle or end of the sub-path it lies on. GetPointAndAngle and GetSpacingForDistribute
 * turn a length along the path into a point, an angle or a glyph spacing, and with Distribute each
 * open sub-path is handled on its own.
 */
using ScanCanvas.Figure;
using ScanCanvas.Group;
using ScanCanvas.Structures;
using System;
using System.Linq;
using ScanCanvas.Geometry;

namespace ScanCanvas.Text
{
	public class FittingInfo
	{
		/// <summary>
		/// Resolved from the text's current parent on every access, so re-parenting the text
		/// changes the path used.
		/// </summary>
		private BaseFreeForm PathFreeForm => (TextFreeForm.Parent as PathFittingGroup)?.PathFreeForm;
		private BaseFreeForm TextFreeForm { get; set; }
		// キャッシュ
		private PathSegmentCollections figures = null;
		private PathSegmentCollections Figures
		{
			get
			{
				var f = GetFigures();
				if (!f.Equals(figures))
				{
					figures = f;
				}
				return figures;
			}
		}

		private PathSegmentCollections GetFigures()
		{
			return (PathSegmentCollections)PathFreeForm.GetActualPathGeometry();
		}

		public double Origin
		{
			// Origin is an absolute length and RelativeOrigin is a proportion. With a path of
			// length 200 and RelativeOrigin 0.25 the origin is 50, and it stays at one quarter
			// when the path length changes.
			get => Figures.Length * RelativeOrigin;
			set => RelativeOrigin = value / Figures.Length;
		}

		public double RelativeOrigin { get; set; }

		public AlignPosition XPosition { get; set; }
		public GeometryPosition YPosition { get; set; } = GeometryPosition.Baseline;
		public FittingDirection Direction { get; set; }

		public FittingInfo(BaseFreeForm textFreeForm)
		{
			TextFreeForm = textFreeForm;
		}

		public FittingInfo Clone(BaseFreeForm textFreeForm)
		{
			return new FittingInfo(textFreeForm)
			{
				RelativeOrigin = RelativeOrigin,
				YPosition = YPosition,
				XPosition = XPosition,
				Direction = Direction
			};
		}

		public Tuple<DoublePoint, Angle> GetOriginPointAndAngle()
		{
			return Figures.GetPointAndAngle(Origin, 0);
		}

		public void SetXPosition(AlignPosition pos)
		{
			SetXPosition(pos, Figures.GetFitPath(Origin));
		}

		/// <summary>
		/// Snaps the origin within the sub-path at index path. Left uses that sub-path's start,
		/// which is the summed length of the earlier sub-paths, and Center adds half its length.
		/// With earlier sub-paths totalling 100 and a sub-path of 40, Left gives 100 and Center
		/// gives 120.
		/// </summary>
		private void SetXPosition(AlignPosition pos, int path)
		{
			XPosition = pos;
			var lengthUntilPath = Figures.GetLengthUntilPath(path);
			switch (pos)
			{
				case AlignPosition.Left:
					Origin = lengthUntilPath;
					break;
				case AlignPosition.Center:
					Origin = lengthUntilPath + Figures.Figures[path].Length / 2;
					break;
				case AlignPosition.Right:
					// s0 // s1
					// の形にしたときに s1 に文字列を乗せると末尾の.が収まらないので
					// -0.01 を入れることにした
					Origin = lengthUntilPath + Figures.Figures[path].Length - 0.01;
					break;
			}
		}

		/// <summary>
		/// The handle is hidden only for Distribute on a single open sub-path.
		/// </summary>
		public bool HandleVisible => XPosition != AlignPosition.Distribute || Figures.Count > 1 || Figures.Figures[0].Closed;

		/// <summary>
		/// Subtracts each sub-path's length until position falls inside one. A position beyond the
		/// total length returns the last sub-path.
		/// </summary>
		private PathSegmentCollection GetFittingFigure(double position)
		{
			foreach (var pathSegmentCollection in Figures.Figures)
			{
				if (position > pathSegmentCollection.Length)
				{
					position -= pathSegmentCollection.Length;
					continue;
				}
				return pathSegmentCollection;
			}
			return Figures.Figures.Last();
		}

		/// <summary>
		/// For Distribute on an open sub-path, offset is measured from that sub-path's own start
		/// rather than from the origin. A negative, backward offset is wrapped to count from its
		/// end.
		/// </summary>
		public Tuple<DoublePoint, Angle> GetPointAndAngle(double position, double offset)
		{
			if (XPosition != AlignPosition.Distribute)
			{
				return Figures.GetPointAndAngle(position, offset);
			}

			var f = GetFittingFigure(position);
			if (f.Closed)
			{
				return Figures.GetPointAndAngle(position, offset);
			}
			if (offset < 0)
			{
				offset += f.Length;
			}
			return f.GetPointAndAngle(offset);
		}

		/// <summary>
		/// A closed figure divides the free length by count, so the gap after the last glyph closes
		/// the loop. An open figure uses count - 1 gaps so the text reaches both ends: length 100,
		/// text width 40 and 4 glyphs give 20. A single glyph gets half the length.
		/// </summary>
		internal double GetSpacingForDistribute(double position, int count, double textWidth)
		{
			var f = GetFittingFigure(position);
			if (f.Closed)
			{
				return (f.Length - textWidth) / count;
			}

			if (count == 1)
			{
				return f.Length / 2;
			}
			return (f.Length - textWidth) / (count - 1);
		}

        public double GetPosition(DoublePoint pos) => Figures.GetPosition(pos);
	}
}
