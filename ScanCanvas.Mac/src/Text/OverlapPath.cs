/*
 * Removes the overlapping regions from a set of NSBezierPaths with ShapeEngineC and returns the
 * result as one NSBezierPath, or null when the engine reports failure. The input paths are
 * converted into FPiece, FPath, FSegment and FLine structures with coordinates multiplied by
 * Scale. The SVG path data the engine returns is parsed, and its coordinates are divided by Scale
 * on the way back.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using ScanCanvas.Figure;
using ScanCanvas.Figure.Svg;
using ScanCanvas.Figure.Svg.Transforms;
using ScanCanvas.Figure.UnionDivide;
using ScanCanvas.Structures;

namespace ScanCanvas.Text
{
	public static class OverlapPath
	{
		/// <summary>
		/// Coordinates are multiplied by this factor for the engine and divided by it afterwards,
		/// so (1.25, 3) is sent as (125, 300).
		/// </summary>
		private const double Scale = 100;

		public static NSBezierPath Exclude(List<NSBezierPath> paths)
		{
			var shapeEngine = new ShapeEngineC();
			var pieces = CreatePiece(paths);
			foreach (var piece in pieces)
			{
				shapeEngine.m_FPieceArrayList.Add(piece);
			}
			var svgCommandHeader = new SVGCommandHeader();
			var svgPathAttrList = new List<SVGPathAttr>();
			shapeEngine.RemoveOverlapRegions(ref svgCommandHeader, ref svgPathAttrList);

			if (!svgCommandHeader.bSuccess)
			{
				return null;
			}

			return CreatePath(svgPathAttrList);
		}

		private static NSBezierPath CombinePaths(List<NSBezierPath> paths)
		{
			var path = new NSBezierPath();
			foreach (var p in paths)
			{
				path.AppendPath(p);
			}
			return path;
		}

		static List<FPiece> CreatePiece(List<NSBezierPath> paths)
		{
			var fPath = new List<FPiece>();
			foreach (var path in paths)
			{
				var piece = CreateFPath(path);
				fPath.Add(piece);
			}
			return fPath;
		}

		/// <summary>
		/// Each subpath becomes its own FPath holding one segment. A MoveTo starts a new segment,
		/// and line and curve elements are added to it. A ClosePath adds a final line or curve only
		/// when it carries 1 or 3 points.
		/// </summary>
		private static FPiece CreateFPath(NSBezierPath bezierPath)
		{
			var piece = new FPiece();
			var segment = CreateNewSegment();
			for (nint i1 = 0; i1 < bezierPath.ElementCount; i1++)
			{
				CGPoint[] points;
				var type = bezierPath.ElementAt(i1, out points);
				switch (type)
				{
					case NSBezierPathElement.MoveTo:
						AddSegment(piece, ref segment);
						segment.m_FLineArrayList.Add(CreateLine(points));
						break;
					case NSBezierPathElement.LineTo:
						segment.m_FLineArrayList.Add(CreateLine(points));
						break;
					case NSBezierPathElement.CurveTo:
						segment.m_FLineArrayList.Add(CreateBezier(points));
						break;
					case NSBezierPathElement.ClosePath:
						switch (points.Length)
						{
							case 1:
								segment.m_FLineArrayList.Add(CreateLine(points));
								break;
							case 3:
								segment.m_FLineArrayList.Add(CreateBezier(points));
								break;
						}
						AddSegment(piece, ref segment);
						break;
				}
			}
			// Flushes the last subpath when the path ends without a ClosePath.
			AddSegment(piece, ref segment);
			return piece;
		}

		static FPoint CreateFPoint(CGPoint p)
		{
			return new FPoint((double)p.X * Scale, (double)p.Y * Scale);
		}

		/// <summary>
		/// Uses only the element's first point.
		/// </summary>
		static FLine CreateLine(CGPoint[] points)
		{
			return new FLine(CreateFPoint(points[0]));
		}

		static FLine CreateBezier(CGPoint[] points)
		{
			var p1 = points[0];
			var p2 = points[1];
			var p3 = points[2];
			return new FLine(CreateFPoint(p1), CreateFPoint(p2), CreateFPoint(p3));
		}

		static FSegment CreateNewSegment()
		{
			return new FSegment { m_bOpen = false };
		}

		/// <summary>
		/// A segment with more than one element moves into a new FPath on the piece and is replaced
		/// by a fresh segment. A segment with one element or none, such as a lone MoveTo, is
		/// emptied and reused.
		/// </summary>
		static void AddSegment(FPiece piece, ref FSegment segment)
		{
			if (segment.m_FLineArrayList.Count > 1)
			{
				segment.m_bOpen = false;
				var @path = new FPath();
				@path.m_SegmentArrayList.Add(segment);
				piece.m_FPathArrayList.Add(@path);
				segment = CreateNewSegment();
			}
			else
			{
				segment.m_FLineArrayList.Clear();
			}
		}

		/// <summary>
		/// Parses each SVG d string into figures. Every figure that has segments becomes a subpath
		/// that starts at its first segment's start point, is closed, and is appended to the
		/// result.
		/// </summary>
		private static NSBezierPath CreatePath(List<SVGPathAttr> elems)
		{
			var path = new NSBezierPath();

			foreach (var elem in elems)
			{
				NSBezierPath p = null;
				foreach (var figure in SvgPathSegmentParser.Parse(elem.d, new SvgTransformCollection()).Figures)
				{
					if (figure.Items.Count > 0)
					{
						p = new NSBezierPath();
						AddStartPoint(p, figure);
					}
					foreach (var segment in figure.Items)
					{
						if (segment is ILine)
						{
							AddLine(p, segment as ILine);
						}
						else if (segment is IBezier)
						{
							AddBezierLine(p, segment as IBezier);
						}
					}
					if (p != null)
					{
						p.ClosePath();
						path.AppendPath(p);
					}
				}
			}
			return path;
		}

		static CGPoint CreateCGPoint(DoublePoint p)
		{
			return new CGPoint(p.X / Scale, p.Y / Scale);
		}

		static void AddStartPoint(NSBezierPath path, PathSegmentCollection segments)
		{
			if (segments.Items.Count == 0)
			{
				return;
			}
			var startPoint = segments.Items[0].StartPoint;
			path.MoveTo(CreateCGPoint(startPoint));
		}

		static void AddLine(NSBezierPath path, ILine line)
		{
			path.LineTo(CreateCGPoint(line.EndPoint));
		}

		static void AddBezierLine(NSBezierPath path, IBezier bezier)
		{
			// NSBezierPath.CurveTo takes the end point first, then both control points.
			path.CurveTo(CreateCGPoint(bezier.EndPoint), CreateCGPoint(bezier.ControlPoint1), CreateCGPoint(bezier.ControlPoint2));
		}
	}
}
