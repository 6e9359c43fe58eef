/*
 * Names one editable point of a path segment, together with the figure it belongs to. The point is
 * a line's start or end, or a Bezier's start, control or end point. The getters read the chosen
 * point, and MoveTo writes it on the segment object the struct refers to, so moves are visible
 * through that segment. Kind must match the segment's type, because a line kind on a Bezier leaves
 * the line cast null.
 */
using System;
using Structures = ScanCanvas.Structures;

namespace ScanCanvas.Figure {
	public struct FreeFormPointRelation {
		public enum PointKind {
			LineStart,
			LineEnd,
			BezierStart,
			BezierControl1,
			BezierControl2,
			BezierEnd,
			/// <summary>
			/// The aliases share values with the members they name, so the switches treat Normal as
			/// LineStart and CurveEnd as BezierEnd.
			/// </summary>
			Normal = LineStart,
			ControlPointStart = BezierControl1,
			ControlPointEnd = BezierControl2,
			CurveEnd = BezierEnd
		}

		public IFreeFormSegment Segment { get; }

		public PointKind Kind { get; }

		public PathSegmentCollection Figure { get; }

		public FreeFormPointRelation(PathSegmentCollection figure, IFreeFormSegment segment, PointKind kind) {
			Figure = figure;
			Segment = segment;
			Kind = kind;
		}

		public Structures.DoublePoint GetPoint() {
			var line = Segment as Line;
			var bezier = Segment as Bezier;
			switch (Kind) {
			case PointKind.LineStart:
				return line.StartPoint;
			case PointKind.LineEnd:
				return line.EndPoint;
			case PointKind.BezierStart:
				return bezier.StartPoint;
			case PointKind.BezierControl1:
				return bezier.ControlPoint1;
			case PointKind.BezierControl2:
				return bezier.ControlPoint2;
			case PointKind.BezierEnd:
				return bezier.EndPoint;
			default:
				throw new InvalidOperationException("PointKind not found");
			}
		}

        /// <summary>
        /// Same lookup as GetPoint, except that an unknown kind yields (0, 0) instead of throwing.
        /// </summary>
        public Structures.DoublePoint GetCoordinate() {
            var line = Segment as Line;
            var bezier = Segment as Bezier;
            switch (Kind) {
                case PointKind.LineStart:
                    return line.StartPoint;
                case PointKind.LineEnd:
                    return line.EndPoint;
                case PointKind.BezierStart:
                    return bezier.StartPoint;
                case PointKind.BezierControl1:
                    return bezier.ControlPoint1;
                case PointKind.BezierControl2:
                    return bezier.ControlPoint2;
                case PointKind.BezierEnd:
                    return bezier.EndPoint;
                default:
                    return new Structures.DoublePoint(0.0, 0.0);
            }
        }

        /// <summary>
        /// True for the start of a line or a Bezier, including the Normal alias.
        /// </summary>
        public bool IsStartPoint() {
		    switch (Kind) {
		        case PointKind.LineStart:
		        case PointKind.BezierStart:
		            return true;
		        default:
		            return false;
		    }
		}

	    public void MoveTo(Structures.DoublePoint point) {
			var line = Segment as Line;
			var bezier = Segment as Bezier;
			// An unknown kind leaves the segment unchanged.
			switch (Kind) {
			case PointKind.LineStart:
				line.StartPoint = point;
				break;
			case PointKind.LineEnd:
				line.EndPoint = point;
				break;
			case PointKind.BezierStart:
				bezier.StartPoint = point;
				break;
			case PointKind.BezierControl1:
				bezier.ControlPoint1 = point;
				break;
			case PointKind.BezierControl2:
				bezier.ControlPoint2 = point;
				break;
			case PointKind.BezierEnd:
				bezier.EndPoint = point;
				break;
			}
		}
	}
}
