/*
 * Base for mat layouts. Arrange clears Faileds, runs ArrangeInit and then ArrangeExec, and
 * succeeds only if no shape failed. Subclasses report placed forms through CallHandler, which
 * raises ProgressedForm.
 */
using ScanCanvas.Misc;
using ScanCanvas.Structures;
using System.Collections.Generic;

namespace ScanCanvas.Arrange
{
	public abstract class Arranger
	{
		public Arranger(IManager manager, IMat target, int cellSize, TaskHelper task)
		{
			Manager = manager;
			Target = target;
			CellSize = cellSize;
			Faileds = new List<FreeFormInfoOnMatList>();
			ExecuteTask = task;
		}

		public IManager Manager { get; private set; }
		public IMat Target { get; private set; }
		public int CellSize { get; private set; }
		public TaskHelper ExecuteTask { get; private set; }

		public IList<FreeFormInfoOnMatList> Faileds { get; private set; }

		public event ArrangeProcessedFormEventHandler ProgressedForm;

		public bool Arrange()
		{
			// Failures from a previous call are cleared first, so the result reflects only this
			// pass.
			Faileds.Clear();
			ArrangeInit();
			ArrangeExec();

			return Faileds.Count == 0;
		}

		protected void CallHandler(int count)
		{
			ProgressedForm?.Invoke(this, new ArrangeProcessedFormEventArgs(count));
		}

		protected abstract void ArrangeExec();

		protected virtual void ArrangeInit()
		{
		}
	}
}
