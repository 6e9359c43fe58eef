// Stand-in for the maker's DXF reader (not in the repository; no DXF package is served), written
// from its caller ScanCanvas Figure/Dxf/DXFConverter.cs: the entity kinds it converts and the data each
// hands it. Angles come in radians, lengths in drawing units.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DXFImport
{
    public class DXFLineData
    {
        public SFPoint StartPoint;
        public SFPoint EndPoint;
        public bool bDashed;
    }

    public class DXFLine : DXFVisibleEntity
    {
        private SFPoint mStart;
        private SFPoint mEnd;

        public override void ReadProperty()
        {
            switch (Converter.nGroupCode)
            {
                case 10: case 20: ReadCoordinate(ref mStart); break;
                case 11: case 21: ReadCoordinate(ref mEnd); break;
                default: base.ReadProperty(); break;
            }
        }

        public DXFLineData GetLineData()
        {
            return new DXFLineData() { StartPoint = mStart, EndPoint = mEnd, bDashed = bDashed };
        }
    }

    public class DXFCircleData
    {
        public SFPoint CenterPoint;
        public double dRadius;
        public bool bDashed;
    }

    public class DXFCircle : DXFVisibleEntity
    {
        protected SFPoint mCenter;
        protected double mRadius;

        public override void ReadProperty()
        {
            switch (Converter.nGroupCode)
            {
                case 10: case 20: ReadCoordinate(ref mCenter); break;
                case 40: mRadius = Converter.FloatValue(); break;
                default: base.ReadProperty(); break;
            }
        }

        public DXFCircleData GetCircleData()
        {
            return new DXFCircleData() { CenterPoint = mCenter, dRadius = mRadius, bDashed = bDashed };
        }
    }

    public class DXFArcData
    {
        public SFPoint CenterPoint;
        public double dRadius;
        public double dStartAngle;
        public double dEndAngle;
        public bool bDashed;
    }

    /// <summary>
    /// An arc: the file gives its angles in degrees, the data in radians.
    /// </summary>
    public class DXFArc : DXFCircle
    {
        private double mStartAngle;
        private double mEndAngle;

        public override void ReadProperty()
        {
            switch (Converter.nGroupCode)
            {
                case 50: mStartAngle = Converter.FloatValue() * Math.PI / 180; break;
                case 51: mEndAngle = Converter.FloatValue() * Math.PI / 180; break;
                default: base.ReadProperty(); break;
            }
        }

        public DXFArcData GetArcData()
        {
            return new DXFArcData() { CenterPoint = mCenter, dRadius = mRadius, dStartAngle = mStartAngle, dEndAngle = mEndAngle, bDashed = bDashed };
        }
    }

    /// <summary>
    /// An ellipse: fRadius is the major radius, fAngle the major axis's direction, fRatio the minor
    /// to major ratio, fStartAngle and fEndAngle the parameters of the ends.
    /// </summary>
    public class DXFEllipseData
    {
        public SFPoint CenterPoint;
        public float fRadius;
        public float fRatio;
        public float fStartAngle;
        public float fEndAngle;
        public float fAngle;
        public bool bDashed;
    }

    public class DXFEllipse : DXFVisibleEntity
    {
        private SFPoint mCenter;
        private SFPoint mMajorAxis;
        private float mRatio = 1;
        private float mStart;
        private float mEnd = (float)(2 * Math.PI);

        public override void ReadProperty()
        {
            switch (Converter.nGroupCode)
            {
                case 10: case 20: ReadCoordinate(ref mCenter); break;
                case 11: case 21: ReadCoordinate(ref mMajorAxis); break;
                case 40: mRatio = Converter.FloatValue(); break;
                case 41: mStart = Converter.FloatValue(); break;
                case 42: mEnd = Converter.FloatValue(); break;
                default: base.ReadProperty(); break;
            }
        }

        public DXFEllipseData GetEllipseData()
        {
            return new DXFEllipseData()
            {
                CenterPoint = mCenter,
                fRadius = (float)Math.Sqrt(mMajorAxis.X * mMajorAxis.X + mMajorAxis.Y * mMajorAxis.Y),
                fRatio = mRatio,
                fStartAngle = mStart,
                fEndAngle = mEnd,
                fAngle = (float)Math.Atan2(mMajorAxis.Y, mMajorAxis.X),
                bDashed = bDashed
            };
        }
    }

    /// <summary>
    /// A light polyline: its vertices and, for each, the bulge of the edge leaving it.
    /// </summary>
    public class DXFLWPolyLineData
    {
        public int nVertexCount;
        public List<SFPoint> SFPoints;
        public List<double> Bulges;
        public bool bClosed;
        public bool bDashed;
    }

    public class DXFLWPolyLine : DXFVisibleEntity
    {
        private readonly List<SFPoint> mPoints = new List<SFPoint>();
        private readonly List<double> mBulges = new List<double>();
        private int mFlags;

        public override void ReadProperty()
        {
            switch (Converter.nGroupCode)
            {
                case 70:
                    mFlags = Converter.IntValue();
                    break;
                case 10:
                    // Each x starts a vertex.
                    mPoints.Add(new SFPoint() { X = Converter.FloatValue() });
                    mBulges.Add(0);
                    break;
                case 20:
                    mPoints[mPoints.Count - 1] = new SFPoint() { X = mPoints[mPoints.Count - 1].X, Y = Converter.FloatValue() };
                    break;
                case 42:
                    mBulges[mBulges.Count - 1] = Converter.FloatValue();
                    break;
                default:
                    base.ReadProperty();
                    break;
            }
        }

        public DXFLWPolyLineData GetLWPolyLineData()
        {
            return new DXFLWPolyLineData()
            {
                nVertexCount = mPoints.Count,
                SFPoints = mPoints.ToList(),
                Bulges = mBulges.ToList(),
                bClosed = (mFlags & 1) != 0,
                bDashed = bDashed
            };
        }
    }

    /// <summary>
    /// A heavy polyline's header; its VERTEX entities and a SEQEND follow it.
    /// </summary>
    public class DXFPolyLineData
    {
        public bool bClosed;
        public bool bFitCurve;
        public bool bFitSpline;
        /// <summary>
        /// Surface type of a spline-fit polyline: 5 quadratic, 6 cubic.
        /// </summary>
        public int nSplineType;
        public bool bDashed;
    }

    public class DXFPolyLine : DXFVisibleEntity
    {
        private int mFlags;
        private int mSplineType;

        public override void ReadProperty()
        {
            switch (Converter.nGroupCode)
            {
                case 70: mFlags = Converter.IntValue(); break;
                case 75: mSplineType = Converter.IntValue(); break;
                default: base.ReadProperty(); break;
            }
        }

        public DXFPolyLineData GetPolyLineData()
        {
            return new DXFPolyLineData()
            {
                bClosed = (mFlags & 1) != 0,
                bFitCurve = (mFlags & 2) != 0,
                bFitSpline = (mFlags & 4) != 0,
                nSplineType = mSplineType,
                bDashed = bDashed
            };
        }
    }

    public class DXFVertexData
    {
        public SFPoint Point;
        public int nFlags;
        public bool bBulge;
        public float fBulge;
    }

    public class DXFVertex : DXFVisibleEntity
    {
        private SFPoint mPoint;
        private int mFlags;
        private float mBulge;

        public override void ReadProperty()
        {
            switch (Converter.nGroupCode)
            {
                case 10: case 20: ReadCoordinate(ref mPoint); break;
                case 42: mBulge = Converter.FloatValue(); break;
                case 70: mFlags = Converter.IntValue(); break;
                default: base.ReadProperty(); break;
            }
        }

        public DXFVertexData GetVertexData()
        {
            return new DXFVertexData() { Point = mPoint, nFlags = mFlags, bBulge = mBulge != 0, fBulge = mBulge };
        }
    }

    /// <summary>
    /// A spline: its fit points (VertexPoints) when the file gives them, else its control points
    /// as cubic Bezier runs (CtrlPoints: start, c1, c2, end, c1, c2, end, ...); StartVec and EndVec
    /// are the end tangents.
    /// </summary>
    public class DXFSplineData
    {
        public List<SFPoint> VertexPoints;
        public List<SFPoint> CtrlPoints;
        public bool Closed;
        public bool Periodic;
        public SFPoint StartVec;
        public SFPoint EndVec;
        public bool bDashed;
    }

    public class DXFSpline : DXFVisibleEntity
    {
        private readonly List<SFPoint> mFitPoints = new List<SFPoint>();
        private readonly List<SFPoint> mCtrlPoints = new List<SFPoint>();
        private readonly List<double> mKnots = new List<double>();
        private int mFlags;
        private int mDegree = 3;
        private SFPoint mStartVec;
        private SFPoint mEndVec;

        public override void ReadProperty()
        {
            switch (Converter.nGroupCode)
            {
                case 70: mFlags = Converter.IntValue(); break;
                case 71: mDegree = Converter.IntValue(); break;
                case 40: mKnots.Add(Converter.FloatValue()); break;
                case 10: mCtrlPoints.Add(new SFPoint() { X = Converter.FloatValue() }); break;
                case 20: mCtrlPoints[mCtrlPoints.Count - 1] = new SFPoint() { X = mCtrlPoints[mCtrlPoints.Count - 1].X, Y = Converter.FloatValue() }; break;
                case 11: mFitPoints.Add(new SFPoint() { X = Converter.FloatValue() }); break;
                case 21: mFitPoints[mFitPoints.Count - 1] = new SFPoint() { X = mFitPoints[mFitPoints.Count - 1].X, Y = Converter.FloatValue() }; break;
                case 12: case 22: ReadCoordinate(ref mStartVec); break;
                case 13: case 23: ReadCoordinate(ref mEndVec); break;
                default: base.ReadProperty(); break;
            }
        }

        public DXFSplineData GetSplineData()
        {
            return new DXFSplineData()
            {
                VertexPoints = mFitPoints.ToList(),
                CtrlPoints = BezierPoints(),
                Closed = (mFlags & 1) != 0,
                Periodic = (mFlags & 2) != 0,
                StartVec = mStartVec,
                EndVec = mEndVec,
                bDashed = bDashed
            };
        }

        /// <summary>
        /// The B-spline as cubic Bezier runs: knots are inserted until every knot of the curve's
        /// span is p-fold (p the degree), which makes each span one Bezier of degree p, then
        /// degrees 1 and 2 are raised to 3. Control points are returned as read when the degree is
        /// above 3 or the knots do not fit them.
        /// </summary>
        private List<SFPoint> BezierPoints()
        {
            var p = mDegree;
            if (p < 1 || p > 3 || mKnots.Count != mCtrlPoints.Count + p + 1)
            {
                return mCtrlPoints.ToList();
            }
            var knots = mKnots.ToList();
            var points = mCtrlPoints.Select(c => (x: (double)c.X, y: (double)c.Y)).ToList();
            double first = knots[p], last = knots[knots.Count - p - 1];
            while (true)
            {
                var u = knots.Where(k => k >= first && k <= last).Distinct().Cast<double?>()
                    .FirstOrDefault(k => knots.Count(v => v == k) < p);
                if (u == null)
                {
                    break;
                }
                // Boehm: insert u once into span k (knots[k] <= u < knots[k + 1]).
                var span = knots.FindLastIndex(v => v <= u.Value);
                var inserted = new List<(double x, double y)>();
                for (int i = 0; i <= points.Count; i++)
                {
                    if (i <= span - p)
                    {
                        inserted.Add(points[i]);
                    }
                    else if (i >= span + 1)
                    {
                        inserted.Add(points[i - 1]);
                    }
                    else
                    {
                        var a = (u.Value - knots[i]) / (knots[i + p] - knots[i]);
                        inserted.Add(((1 - a) * points[i - 1].x + a * points[i].x, (1 - a) * points[i - 1].y + a * points[i].y));
                    }
                }
                knots.Insert(span + 1, u.Value);
                points = inserted;
            }

            // The curve starts on the control point p before the last copy of the first knot.
            var start = knots.FindLastIndex(v => v == first) - p;
            var spans = knots.Where(k => k >= first && k <= last).Distinct().Count() - 1;
            var result = new List<SFPoint>() { ToSFPoint(points[start]) };
            for (int n = 0; n < spans; n++)
            {
                var b = points.Skip(start + n * p).Take(p + 1).ToList();
                var c1 = p == 3 ? b[1] : p == 2 ? Lerp(b[0], b[1], 2.0 / 3) : Lerp(b[0], b[1], 1.0 / 3);
                var c2 = p == 3 ? b[2] : p == 2 ? Lerp(b[2], b[1], 2.0 / 3) : Lerp(b[0], b[1], 2.0 / 3);
                result.Add(ToSFPoint(c1));
                result.Add(ToSFPoint(c2));
                result.Add(ToSFPoint(b[p]));
            }
            return result;
        }

        private static (double x, double y) Lerp((double x, double y) a, (double x, double y) b, double t)
        {
            return (a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        private static SFPoint ToSFPoint((double x, double y) point)
        {
            return new SFPoint() { X = (float)point.x, Y = (float)point.y };
        }
    }

    /// <summary>
    /// A multiline: its vertices and the name of the MLINESTYLE that gives its offsets.
    /// </summary>
    public class DXFMLineData
    {
        public List<SFPoint> SFPoints;
        public bool bClosed;
        public bool bDashed;
        public string strMLineStyleName;
    }

    public class DXFMLine : DXFVisibleEntity
    {
        private readonly List<SFPoint> mPoints = new List<SFPoint>();
        private string mStyleName;
        private int mFlags;

        public override void ReadProperty()
        {
            switch (Converter.nGroupCode)
            {
                case 2: mStyleName = Converter.StringValue; break;
                case 71: mFlags = Converter.IntValue(); break;
                case 11: mPoints.Add(new SFPoint() { X = Converter.FloatValue() }); break;
                case 21: mPoints[mPoints.Count - 1] = new SFPoint() { X = mPoints[mPoints.Count - 1].X, Y = Converter.FloatValue() }; break;
                default: base.ReadProperty(); break;
            }
        }

        public DXFMLineData GetMLineData()
        {
            return new DXFMLineData() { SFPoints = mPoints.ToList(), bClosed = (mFlags & 2) != 0, bDashed = bDashed, strMLineStyleName = mStyleName };
        }
    }

    public class DXFMLineStyleData
    {
        public string strMLineStyleName;
        public List<float> Offsets;
    }

    /// <summary>
    /// A multiline style of the OBJECTS section: its name and the offset of each of its lines.
    /// </summary>
    public class DXFMLineStyle : DXFEntity
    {
        private readonly List<float> mOffsets = new List<float>();
        private string mName;

        public override void ReadProperty()
        {
            switch (Converter.nGroupCode)
            {
                case 2: mName = Converter.StringValue; break;
                case 49: mOffsets.Add(Converter.FloatValue()); break;
            }
        }

        public DXFMLineStyleData GetMLineStyleData()
        {
            return new DXFMLineStyleData() { strMLineStyleName = mName, Offsets = mOffsets.ToList() };
        }
    }
}
