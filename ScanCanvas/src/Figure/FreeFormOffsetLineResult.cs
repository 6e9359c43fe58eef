/*
 * The immutable outcome of an offset-line build. The two-argument constructor marks success with
 * Error None, and the error constructor sets Success false and leaves Source and Target null. A
 * successful per-shape result can still carry a null Source.
 */
using ScanCanvas.Geometry;
using System.Collections.Generic;

namespace ScanCanvas.Figure {
	public class FreeFormOffsetLineResult {
		public bool Success { get; }

		public FreeFormOffsetLineError Error { get; }

		public IEnumerable<IFreeForm> Source { get; }

		public IEnumerable<IFreeForm> Target { get; }

		public FreeFormOffsetLineResult(IEnumerable<IFreeForm> source, IEnumerable<IFreeForm> target) : this(true, FreeFormOffsetLineError.None) {
			Source = source;
			Target = target;
		}

		public FreeFormOffsetLineResult(FreeFormOffsetLineError error) : this(false, error) { }

		private FreeFormOffsetLineResult(bool success, FreeFormOffsetLineError error) {
			Success = success;
			Error = error;
		}
	}
}
