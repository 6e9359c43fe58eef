using System;
using ScanCanvas.Figure.Svg.BasicShapes;
using System.Collections.Generic;
using System.Linq;
using LinearAlgebra = MathNet.Numerics.LinearAlgebra;
using FCMMatrix = ScanCanvas.Geometry.Matrix;
using ScanCanvas.Geometry;
using ScanCanvas.Figure.Svg.Pathing;
using ScanCanvas.Figure.Svg.DataTypes;

namespace ScanCanvas.Figure.Svg.Transforms
{
    /// <summary>
    /// Stores a set of shape transform.
    /// </summary>
    public class SvgTransformCollection : List<ISvgTransform>, ISvgTransform
    {
        /// <summary>
        /// Returns a matrix tat combines all contained trasform.
        /// </summary>
        /// <value>
        /// The matrix.
        /// </value>
        public LinearAlgebra.Matrix<double> Matrix
        {
            get
            {
                // An empty collection yields the identity, so Apply returns the point unchanged.
                var m = LinearAlgebra.Matrix<Double>.Build.DenseIdentity(3);
                foreach (var d in this)
                {
                    // Each later item is multiplied on the right, so for the column vector used in
                    // Apply it acts on the point first. The first listed transform is applied
                    // last.
                    m *= d.Matrix;
                }
                return m;
            }
        }

        /// <summary>
        /// Applies all transforms to given point.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>ScanCanvas.Geometry.Point2D.</returns>
        public Point2D Apply(Double x, Double y)
        {
            // Homogeneous column vector (x, y, 1). The third row of the result is dropped.
            var p = LinearAlgebra.Matrix<Double>.Build.Dense(3, 1, new Double[] { x, y, 1 });
            // Matrix recomputes the whole product on each call.
            var mp = Matrix.Multiply(p);
            return new Point2D(mp[0, 0], mp[1, 0]);
        }

        /// <summary>
        /// Clones this collection.
        /// </summary>
        /// <returns>SvgTransformCollection.</returns>
        public SvgTransformCollection Clone()
        {
            SvgTransformCollection clone = new SvgTransformCollection();
            // Each item is cloned, so editing the copy never changes this collection's transforms.
            clone.AddRange(this.Select(t => t.Clone()));
            return clone;
        }

        /// <summary>
        /// Returns the same deep copy through the interface.
        /// </summary>
        ISvgTransform ISvgTransform.Clone()
        {
            return this.Clone();
        }

        internal void Assign(SvgTransformCollection t)
        {
            this.Clear();
            // Adds the same item references as t. The items are not cloned, so both collections
            // share them.
            this.AddRange(t);
        }

        internal PathSegmentCollections Apply(PathSegmentCollections collections)
        {
            return collections.TransformBy(Matrix);
        }

        internal void AddToFirst(SvgTransformCollection collection)
        {
            if (collection != null)
            {
                // Inserted at the front, so these transforms wrap the existing ones and act on
                // points after them. A null argument is ignored.
                InsertRange(0, collection);
            }
        }

        /// <summary>
        /// Returns a string that contains the set of transform.
        /// </summary>
        /// <returns>System.String.</returns>
        public override string ToString()
        {
            // Joins each item's own ToString with single spaces. An empty collection gives an
            // empty string.
            return string.Join(" ", this);
        }
    }
}
