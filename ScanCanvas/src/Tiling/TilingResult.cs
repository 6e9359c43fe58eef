/*
 * Carries the pieces produced for one tile together with the objects that could not be cut and
 * their errors; Success is true only when no error was recorded.
 */
using ScanCanvas.Figure;
using System.Collections.Generic;

namespace ScanCanvas.Tiling
{
	public class TilingResult
	{
		public bool Success { get; }
		public List<FreeFormCombinerError> Errors { get; }
        public List<IFreeForm> ErrorFreeForms { get; }
		public IEnumerable<IFreeForm> Target { get; }

		public TilingResult(IEnumerable<IFreeForm> target, List<IFreeForm> errorForms, List<FreeFormCombinerError> errors)
		{
			Success = errors.Count == 0;
			Target = target;
			Errors = errors;
            ErrorFreeForms = errorForms;
		}
	}
}
