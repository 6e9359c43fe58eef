/*
 * PathFigure pairs an ordered list of free-form segments with a closed flag, and PathGeometry
 * groups figures. Cloning a figure goes through its explicit conversion to PathSegmentCollection
 * and that collection's Clone. Setting Transform rewrites each segment's Polygon in place, while
 * Convert builds a new geometry. Region splitting and winding changes are handed to
 * PathSegmentCollections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Figure;
using ScanCanvas.Structures;

namespace ScanCanvas.Geometry
{
    public class PathFigure
    {
        public List<IFreeFormSegment> Segments { get; } = new List<IFreeFormSegment>();

        public bool IsClosed { get; set; }

        public PathFigure()
        {

        }

        /// <summary>
        /// Builds from the clone's Items rather than from the passed collection's own items.
        /// </summary>
        public PathFigure(PathSegmentCollection figure)
            : this(figure.Clone().Items, figure.Closed)
        {
        }

        public PathFigure(IEnumerable<IFreeFormSegment> segments, bool closed)
        {
            // Added to the list the property already holds, so segments enumerates once.
            Segments.AddRange(segments);
            IsClosed = closed;
        }

        public Rect GetBounds()
        {
            // Bounds are read at call time, so they reflect any transform applied to the segments.
            return Segments.Select(seg => seg.Bounds).Union();
        }

        public PathFigure Clone()
        {
            // Converts to a PathSegmentCollection, which the collection constructor then clones.
            return new PathFigure((PathSegmentCollection)this);
        }

        public static explicit operator PathSegmentCollection(PathFigure @this)
        {
            return new PathSegmentCollection(@this.Segments, @this.IsClosed);
        }
    }

    public class PathGeometry
    {
        public List<PathFigure> Figures { get; } = new List<PathFigure>();

        public Transform Transform
        {
            // Write-only: no transform is stored, and every assignment is applied on top of the
            // current polygons.
            set
            {
                setTransform(value);
            }
        }

        public PathGeometry()
        {
        }

        public PathGeometry(IEnumerable<PathFigure> figures)
        {
            Figures.AddRange(figures);
        }

        public PathGeometry(IEnumerable<PathSegmentCollection> figures)
        {
            Figures.AddRange(figures.Select(fig => new PathFigure(fig)));
        }

        public PathGeometry Clone()
        {
            return new PathGeometry(Figures.Select(fig => fig.Clone()));
        }

        private void setTransform(Transform transform)
        {
            foreach (var fig in Figures)
            {
                foreach (var seg in fig.Segments)
                {
                    seg.Polygon = transform.Convert(seg.Polygon);
                }
            }
        }

        /// <summary>
        /// Leaves this geometry unchanged and keeps each figure's IsClosed flag.
        /// </summary>
        public PathGeometry Convert(Func<DoublePoint, DoublePoint> convert)
        {
            return new PathGeometry(
                Figures.Select(fig => new PathFigure(fig.Segments.Select(seg => seg.Convert(convert)), fig.IsClosed))
            );
        }

        public Rect GetBounds()
        {
            return Figures.Select(fig => fig.GetBounds()).Union();
        }

        /// <summary>
        /// Splits the figures into outlines with their holes (see PathSegmentCollections.GetRegions).
        /// </summary>
        public List<PathSegmentCollections> GetRegions() => ((PathSegmentCollections)this).GetRegions();

        /// <summary>
        /// Turns outlines and holes to opposite windings (see PathSegmentCollections.AdjustRegions).
        /// </summary>
        public PathSegmentCollections AdjustRegions() => ((PathSegmentCollections)this).AdjustRegions();

        /// <summary>
        /// Each figure passes its own Segments list and IsClosed flag through its explicit
        /// operator.
        /// </summary>
        public static explicit operator PathSegmentCollections(PathGeometry @this)
        {
            return new PathSegmentCollections(@this.Figures.Select(fig => (PathSegmentCollection)fig));
        }
    }
}
