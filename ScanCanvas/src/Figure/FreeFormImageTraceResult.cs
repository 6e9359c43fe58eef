/*
 * The immutable outcome of an image trace. The two-argument constructor marks success with Error
 * None and records the source and produced shapes. The error constructor sets Success false and
 * leaves Source and Target null, so callers check Success before reading them.
 */
using ScanCanvas.Geometry;
using System.Collections.Generic;

namespace ScanCanvas.Figure {
	public class FreeFormImageTraceResult {
		public bool Success { get; }

		public FreeFormImageTraceError Error { get; }

		public IEnumerable<IFreeForm> Source { get; }

		public IEnumerable<IFreeForm> Target { get; }

		public FreeFormImageTraceResult(IEnumerable<IFreeForm> source, IEnumerable<IFreeForm> target) : this(true, FreeFormImageTraceError.None) {
			Source = source;
			Target = target;
		}

		public FreeFormImageTraceResult(FreeFormImageTraceError error) : this(false, error) { }

		private FreeFormImageTraceResult(bool success, FreeFormImageTraceError error) {
			Success = success;
			Error = error;
		}
	}
}
