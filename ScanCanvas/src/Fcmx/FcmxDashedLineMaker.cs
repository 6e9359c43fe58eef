/*
 * Splits paths into dashes by turning the app's PathSegmentCollections into the FPath, FSegment
 * and FLine model, running DashedLineMaker on it and converting the result back. Each figure
 * becomes one FSegment whose first FLine carries only the figure's start point. Every later FLine
 * is either a straight line (L_TYPE) or a cubic Bezier with two control points. On the way back,
 * the first FLine is read as the start point and each segment starts where the one before it
 * ended.
 */
using Fcmxcore;
using ScanCanvas.Figure;
using System.Linq;

namespace ScanCanvas.Fcmx
{
	public static class FcmxDashedLineMaker
	{
		#region 指定された DashPattern に基づいてパスを分割する

		/// <summary>
		/// 指定された DashPattern に基づいてパスを分割する。
		/// </summary>
		public static PathSegmentCollections DividePathByDashPattern(DashPattern dashPattern, PathSegmentCollections pathSegmentCollections)
		{
			FPath path = ToFPath(pathSegmentCollections);

            var dashedLineMaker = new DashedLineMaker();
			// The path is passed by ref, so the converted result is read from whatever path holds
			// after this call.
			dashedLineMaker.DividePathByDashPattern(dashPattern, ref path);

			return ToPathSegmentCollections(path);
		}

		#region 形状データ変換

		private static FPath ToFPath(PathSegmentCollections pathSegmentCollections)
		{
			var path = new FPath();

			foreach( var pathSegment in pathSegmentCollections.Figures)
			{
				path.m_SegmentArrayList.Add(ToFSegment(pathSegment));
			}

			return path;
		}

		private static FSegment ToFSegment(PathSegmentCollection pathSegment)
		{
			var figure = new FSegment();
			// パスの開始点として start point を設定。
			var startPointLine = new FLine();
			// This leading FLine only marks where the figure starts. Its control points are zero,
			// and the way back reads only its end point, then skips it.
			startPointLine.m_PrevCtrlFPoint = new ScanCanvas.Structures.DoublePoint(0, 0);
			startPointLine.m_EndCtrlFPoint = new ScanCanvas.Structures.DoublePoint(0, 0);
			startPointLine.m_EndFPoint = pathSegment.Items[0].StartPoint;
			startPointLine.m_nLineType = (int)LineTypeEnum.L_TYPE;
			figure.m_FLineArrayList.Add(startPointLine);
            figure.m_FLineArrayList.AddRange(pathSegment.Items.Select(ToFLine));

			return figure;
		}

		private static PathSegmentCollections ToPathSegmentCollections(FPath path)
		{
			var fpathsegments = new PathSegmentCollections();

            fpathsegments.Figures.AddRange(path.m_SegmentArrayList.Select(ToPathSegmentCollection));

			return fpathsegments;
		}

		private static PathSegmentCollection ToPathSegmentCollection(FSegment lines)
		{
			var pathsegment = new PathSegmentCollection();

			var startPoint = lines.m_FLineArrayList[0].m_EndFPoint;
			// The loop starts at 1 to skip the leading start-point FLine. startPoint is carried
			// forward so that each segment begins at the previous segment's end point.
			for (int iLine = 1; iLine < lines.m_FLineArrayList.Count; iLine++)
			{
				FLine fLine = lines.m_FLineArrayList[iLine];
				IFreeFormSegment freeFormSegment = ToFreeFormSegment(fLine, startPoint);
				pathsegment.Add(freeFormSegment);
				startPoint = fLine.m_EndFPoint;
			}

			return pathsegment;
		}

		private static IFreeFormSegment ToFreeFormSegment(FLine fLine, ScanCanvas.Structures.DoublePoint startPoint)
		{
			// Any line type other than L_TYPE is rebuilt as a Bezier, using the FLine's two
			// control points.
			if (fLine.m_nLineType == (int)LineTypeEnum.L_TYPE)
			{
				return new Line()
				{
					StartPoint = startPoint,
					EndPoint = fLine.m_EndFPoint
				};
			}
			else
			{
				return new Bezier()
				{
					StartPoint = startPoint,
					ControlPoint1 = fLine.m_PrevCtrlFPoint,
					ControlPoint2 = fLine.m_EndCtrlFPoint,
					EndPoint = fLine.m_EndFPoint
				};
			}
		}


		/// <summary>
		/// A Line keeps L_TYPE, with its start and end copied into the control-point fields. A
		/// Bezier becomes C_TYPE with its own control points. Any other segment type becomes a
		/// default FLine.
		/// </summary>
		private static FLine ToFLine(IFreeFormSegment freeFormSegment)
		{
			var line = freeFormSegment as Line;
			if (line != null)
			{
				return new FLine()
				{
					m_nLineType = (int)LineTypeEnum.L_TYPE,
					m_PrevCtrlFPoint = line.StartPoint,
					m_EndCtrlFPoint = line.EndPoint,
					m_EndFPoint = line.EndPoint,
				};
			}

			var bezier = freeFormSegment as Bezier;
			if (bezier != null)
			{
				return new FLine()
				{
					m_nLineType = (int)LineTypeEnum.C_TYPE,
					m_PrevCtrlFPoint = bezier.ControlPoint1,
					m_EndCtrlFPoint = bezier.ControlPoint2,
					m_EndFPoint = bezier.EndPoint,
				};
			}

			return new FLine();
		}

		#endregion

		#endregion
	}
}
