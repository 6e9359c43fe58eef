/*
 * Base for path segments that builds transform and split logic on a few abstract hooks. Every
 * move, scale, rotate and matrix transform is expressed as a point mapping passed to the
 * subclass's Convert, which returns the mapped segment. Multi-point splitting is built recursively
 * on the subclass's single-point DivideBy.
 */
using MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Collections;
using ScanCanvas.Structures;
using System;
using System.Collections.Generic;
using System.Linq;
using Matrix = MathNet.Numerics.LinearAlgebra.Matrix<double>;

namespace ScanCanvas.Figure
{
    public abstract class SegmentBase : CollectableBase, IPathSegment
    {
        #region プロパティ

        public DoublePoint StartPoint { get; set; }
        public DoublePoint EndPoint { get; set; }

        /// <summary>
        /// 経路要素の長さを取得します。
        /// </summary>
        public abstract double Length { get; }

        #endregion

        #region 変更メソッド

        /// <summary>
        /// Subclasses apply the mapping to their defining points and return the resulting segment;
        /// Rotate, ChangeScale, MoveBy, TransformBy and the affine overload all do their work
        /// through it.
        /// </summary>
        public abstract IFreeFormSegment Convert(Func<DoublePoint, DoublePoint> func);

        /// <summary>
        /// 経路要素を回転します。
        /// </summary>
        /// <param name="centerPoint">回転中心</param>
        /// <param name="angle">回転角度</param>
        /// <returns>回転した経路要素</returns>
        public IFreeFormSegment Rotate(DoublePoint centerPoint, double angle) =>
            Convert(p => p.RotateAround(angle, centerPoint));

        /// <summary>
        /// 経路要素の拡大率を変更します。
        /// </summary>
        /// <param name="scale">拡大率</param>
        /// <returns>拡大率を変更した経路要素</returns>
        public IFreeFormSegment ChangeScale(double scale) => Convert(p => p.Scale(scale));

        /// <summary>
        /// 経路要素を平行移動します。
        /// </summary>
        /// <param name="x">X方向への平行移動量</param>
        /// <param name="y">Y方向への平行移動量</param>
        /// <returns>平行移動した経路要素</returns>
        public IFreeFormSegment MoveBy(double x, double y) => Convert(p => new DoublePoint(p.X + x, p.Y + y));

        /// <summary>
        /// 経路要素を指定行列で変換します。
        /// </summary>
        /// <param name="m">変換行列</param>
        /// <returns>変換した経路要素</returns>
        public IFreeFormSegment TransformBy(Matrix m) => Convert(p => Geometry.Matrix.TransformBy(p, m));
        /// <summary>
        /// Passes the transform's Convert method as the point mapping, so an affine transform takes
        /// the same route as the helpers above.
        /// </summary>
        public IFreeFormSegment Convert(AffineTransform affineTransform) => Convert(affineTransform.Convert);

        #endregion

        #region 他経路要素分割 - 交差判定

        /// <summary>
        /// 指定した点に最も近い、経路要素上の位置を取得します。
        /// </summary>
        /// <param name="p">対象の点</param>
        /// <returns>経路要素上の位置</returns>
        public abstract (double t, double u) GetPosition(DoublePoint p);

        protected abstract IEnumerable<IFreeFormSegment> DivideBy(DoublePoint point);

        /// <summary>
        /// Splits at the first point, then splits each resulting piece by the remaining points;
        /// pieces that are not SegmentBase are yielded unchanged. With points [a, b], the segment
        /// is cut at a, and each piece is then cut at b. With no points, the segment itself is
        /// yielded. The result is lazy and enumerates points again at each level of recursion.
        /// </summary>
        public IEnumerable<IFreeFormSegment> DivideBy(IEnumerable<DoublePoint> points)
        {
            if(points.Any())
            {
                var target = points.First();
                var divs = DivideBy(target);
                foreach(var d in divs.SelectMany(div => div is SegmentBase s ? s.DivideBy(points.Skip(1)) : new[] { div }))
                    yield return d;
            } else
            {
                yield return this as IFreeFormSegment;
            }
        }

        public bool IntersectsWith(IFreeFormSegment seg) => GetIntersectionWith(seg).Any();

        public abstract IEnumerable<IFreeFormSegment> Divide(double u);

        public abstract IEnumerable<DoublePoint> GetIntersectionWith(IFreeFormSegment seg);

        #endregion
    }
}
