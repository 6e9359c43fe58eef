/*
 * Holds one path's chain of outlines, together with its start point and closed flag. It converts
 * that chain to the FCMX LineSegmentSection and FCM messages, and builds it from them. Readers
 * rebuild outlines one after another, each starting where the previous one ended, and wrap the
 * result in an FcmxOutlineList.
 */
using Google.Protobuf;
using ScanCanvas.Fcmx;
using Fcmxcore;
using ScanCanvas.Structures;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ScanCanvas.Fcmx
{
    public class FcmxLineSegmentSection
    {
        /// <summary>
        /// Counts outlines in the list, not the individual segments inside them.
        /// </summary>
        public int NumberOfSegments => OutlineList.List.Count;

        public int CutStartPointLineNumber { get; }

        public double CutStartPointInteriorPointParameter { get; }

        public double StartPointCoordinatesX { get; }

        public double StartPointCoordinatesY { get; }

        public FcmxOutlineList OutlineList { get; }

        public FcmxLineSegmentSection(
            FcmxOutlineList outlineList)
        {
            OutlineList = outlineList;
            CutStartPointLineNumber = 0;
            // A closed path starts cutting halfway along its first line (0.5); an open path starts
            // at its beginning (0).
            CutStartPointInteriorPointParameter = outlineList.Closed ? 0.5 : 0;
            StartPointCoordinatesX = OutlineList.Start.X;
            StartPointCoordinatesY = OutlineList.Start.Y;
        }

        public static LineSegmentSection ToXml(FcmxOutlineList outlineList)
        {
            var lineSegment = new LineSegmentSection
            {
                Closed = outlineList.Closed,
                StartPointCoordinatesX = outlineList.Start.X,
                StartPointCoordinatesY = outlineList.Start.Y
            };

            // Each outline is written from its own SegmentList; start points are not stored per
            // outline, because readers recover them from the chain.
            lineSegment.Outline.AddRange(outlineList.List.Select(outline => FcmxOutline.ToXml(outline.SegmentList)));

            return lineSegment;
        }

        public virtual IMessage ToFcm()
        {
            var lineSegment = new Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.LineSegmentSection
            {
                Closed = this.OutlineList.Closed,
                StartPointCoordinatesX = FcmxUtil.ToInt(this.StartPointCoordinatesX),
                StartPointCoordinatesY = FcmxUtil.ToInt(this.StartPointCoordinatesY),
            };

            lineSegment.OutlineList.AddRange(this.OutlineList.ToFcm());

            return lineSegment;
        }

        public static FcmxLineSegmentSection FromXml(LineSegmentSection lineSegment, bool closed)
        {
            var start = new DoublePoint(lineSegment.StartPointCoordinatesX, lineSegment.StartPointCoordinatesY);
            List<FcmxOutline> list = new List<FcmxOutline>();

            foreach (var outline in lineSegment.Outline)
            {
                // Each outline is decoded relative to the running start point, which begins at the
                // section's stored start.
                var fc = FcmxOutline.FromXml(outline, start);

                if (fc != null)
                {
                    list.Add(fc);
                }

                // Chains the next outline onto this one's end. For outlines A then B, B starts at
                // A.End, and the point given to FcmxOutlineList below is the last outline's end.
                start = fc.End;
            }

            // The closed flag comes from the path header argument, not from the segment message.
            return new FcmxLineSegmentSection(new FcmxOutlineList(list, start, closed));
        }

        public static FcmxLineSegmentSection FromFcm(
            Fcm.FcmPathSection path,
            AffineTransform affineTransform)
        {
            if (path.LineSegment != null)
            {
                var start = new DoublePoint(path.LineSegment.X, path.LineSegment.Y);
                List<FcmxOutline> list = new List<FcmxOutline>();

                foreach (var outline in path.LineSegment.Data)
                {
                    // Outlines are decoded and chained in untransformed FCM coordinates; the
                    // affine transform is applied only to the copy added to the list.
                    var fc = FcmxOutline.FromFcm(outline, start);

                    if (fc != null)
                    {
                        list.Add(fc.Convert(affineTransform));
                    }

                    start = fc.End;
                }

                // FCM stores an open flag, so closed is its negation.
                return new FcmxLineSegmentSection(new FcmxOutlineList(list, start, !path.PathHeader.OpenOrClosePath));
            }

            // Null signals a path without line-segment data.
            return null;
        }
    }
}
