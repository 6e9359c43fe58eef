/*
 * Hit-tests free-form objects on macOS: invisible objects never match, text objects are tested
 * through their rotated bounds, and all other objects defer to their figure's own point test.
 */
using System;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using ScanCanvas.Group;
using Matrix = ScanCanvas.Geometry.Matrix;

namespace ScanCanvas.Canvas
{
    public class MacFreeFormFinder : FreeFormFinder
    {
        public MacFreeFormFinder(IManager manager) : base(manager)
        {
        }

        protected override bool Contains(double x, double y, IFreeForm freeForm, MathNet.Numerics.LinearAlgebra.Matrix<double> m)
        {
			if (!freeForm.Visible) {
				return false;
			}

            if (freeForm.IsTextObject)
            {
                return this.ContainsInTextObject(x, y, freeForm, m);
            }
            else
            {
                return ((SCUIElements.SCUIElement)(object)freeForm.Figure).ContainsPoint(x, y);
            }
        }

        /// <summary>
        /// Builds one transform from the selection group's rotation, added before the caller's
        /// matrix m and only when the object is selected, then asks whether the transformed rotated
        /// bounds contain (x, y).
        /// </summary>
        private bool ContainsInTextObject(double x, double y, IFreeForm freeForm, MathNet.Numerics.LinearAlgebra.Matrix<double> m)
        {
            var rotatedRect = freeForm.ObjFrame.RotatedBounds;
            var mg = new MatrixGroup();
            if (this.Manager.SelectionManager.IsSelected(freeForm))
            {
                var mRotationGroup = GetGroupRotationMatrix(this.Manager.SelectionManager.SelectionGroup);
                mg.Add(mRotationGroup);
            }
            mg.Add(m);

            return Matrix.TransformBy(rotatedRect, mg.Value).Contains(x, y);
        }
    }
}
