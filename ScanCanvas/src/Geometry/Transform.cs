using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Structures;

namespace ScanCanvas.Geometry
{
    /// <summary>
    /// A 2D affine transform that maps points and polygons through its matrix.
    /// </summary>
    public abstract class Transform
    {
        /// <summary>
        /// Gets the 3x3 matrix of the transform (see <see cref="Geometry.Matrix"/>).
        /// </summary>
        public abstract Matrix<double> Matrix { get; }

        /// <summary>
        /// The matrix that undoes this transform.
        /// </summary>
        public Matrix<double> Inverse => Matrix.Inverse();

        /// <summary>
        /// Returns the point mapped by the transform.
        /// </summary>
        public DoublePoint Convert(DoublePoint p)
        {
            return p.TransformBy(Matrix);
        }

        /// <summary>
        /// Returns a new polygon whose vertices are mapped by the transform.
        /// </summary>
        public Polygon2D Convert(Polygon2D polygon)
        {
            var m = Matrix;
            return new Polygon2D(polygon.Select(p => p.TransformBy(m)));
        }
    }

    /// <summary>
    /// Transform given directly by its matrix.
    /// </summary>
    public class MatrixTransform : Transform
    {
        private readonly Matrix<double> mMatrix;

        /// <summary>
        /// Creates the transform from a 3x3 matrix.
        /// </summary>
        public MatrixTransform(Matrix<double> matrix)
        {
            mMatrix = matrix;
        }

        /// <inheritdoc/>
        public override Matrix<double> Matrix => mMatrix;
    }

    /// <summary>
    /// Translation by (X, Y).
    /// </summary>
    public class TranslateTransform : Transform
    {
        /// <summary>Gets the x offset.</summary>
        public double X { get; }

        /// <summary>Gets the y offset.</summary>
        public double Y { get; }

        /// <summary>
        /// Creates a translation.
        /// </summary>
        public TranslateTransform(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <inheritdoc/>
        public override Matrix<double> Matrix => Geometry.Matrix.Translate(X, Y);
    }

    /// <summary>
    /// Scale about a centre point.
    /// </summary>
    public class ScaleTransform : Transform
    {
        private readonly double mScaleX, mScaleY, mCenterX, mCenterY;

        /// <summary>
        /// Creates a scale about (centerX, centerY).
        /// </summary>
        public ScaleTransform(double scaleX, double scaleY, double centerX = 0, double centerY = 0)
        {
            mScaleX = scaleX;
            mScaleY = scaleY;
            mCenterX = centerX;
            mCenterY = centerY;
        }

        /// <inheritdoc/>
        public override Matrix<double> Matrix =>
            Geometry.Matrix.Create(mScaleX, 0, 0, mScaleY, mCenterX - mScaleX * mCenterX, mCenterY - mScaleY * mCenterY);
    }

    /// <summary>
    /// Rotation in degrees about a centre point; positive angles turn +X towards +Y.
    /// </summary>
    public class RotateTransform : Transform
    {
        private readonly double mAngle, mCenterX, mCenterY;

        /// <summary>
        /// Creates a rotation by angle degrees about (centerX, centerY).
        /// </summary>
        public RotateTransform(double angle, double centerX = 0, double centerY = 0)
        {
            mAngle = angle;
            mCenterX = centerX;
            mCenterY = centerY;
        }

        /// <inheritdoc/>
        public override Matrix<double> Matrix => Geometry.Matrix.Rotate(Angle.FromDegrees(mAngle), mCenterX, mCenterY);
    }

    /// <summary>
    /// Transforms applied one after another, the first child first.
    /// </summary>
    public class TransformGroup : Transform
    {
        private readonly List<Transform> mChildren;

        /// <summary>
        /// Creates the group from its children in order of application.
        /// </summary>
        public TransformGroup(IEnumerable<Transform> children)
        {
            mChildren = children.ToList();
        }

        /// <summary>
        /// Appends a transform, applied after the present ones.
        /// </summary>
        public void Add(Transform transform)
        {
            mChildren.Add(transform);
        }

        /// <inheritdoc/>
        public override Matrix<double> Matrix
        {
            get
            {
                // Column vectors: a later child multiplies from the left.
                var m = Geometry.Matrix.Create();
                foreach (var child in mChildren)
                {
                    m = child.Matrix * m;
                }
                return m;
            }
        }
    }
}
