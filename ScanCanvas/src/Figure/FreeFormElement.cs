/*
 * Declares the mouse events raised on a free form's editing points and line segments, and lets
 * other code fire them. Each On method forwards the given sender and arguments to the matching
 * event's subscribers, and does nothing when there are none. Seven events cover presses, releases,
 * moves, hovering and right-button clicks on points, while line segments only report a press.
 */
using ScanCanvas.Structures;

namespace ScanCanvas.Figure {
	public class FreeFormElement {
		#region イベント
		public event SCElementPointMouseEventHandler ElementPointMouseDown;
		public event SCElementPointMouseEventHandler ElementPointMouseUp;
		public event SCElementPointMouseEventHandler ElementPointMouseMove;
		public event SCElementPointMouseEventHandler ElementPointMouseEnter;
		public event SCElementPointMouseEventHandler ElementPointMouseLeave;
		public event SCElementPointMouseEventHandler ElementPointMouseRightButtonDown;
		public event SCElementPointMouseEventHandler ElementPointMouseRightButtonUp;
		public event SCElementLineMouseEventHandler ElementLineMouseDown;
		#endregion

		#region イベントの発火のタイミングで呼ばれるメソッド
		/// <summary>
		/// The null check skips raising when no handler is attached, since invoking a null delegate
		/// would throw NullReferenceException.
		/// </summary>
		public void OnElementPointMouseDown(object sender, SCElementPointMouseEventArgs e) {
			if (ElementPointMouseDown != null) {
				ElementPointMouseDown(sender, e);
			}
		}
		public void OnElementPointMouseUp(object sender, SCElementPointMouseEventArgs e) {
			if (ElementPointMouseUp != null) {
				ElementPointMouseUp(sender, e);
			}
		}
		public void OnElementPointMouseMove(object sender, SCElementPointMouseEventArgs e) {
			if (ElementPointMouseMove != null) {
				ElementPointMouseMove(sender, e);
			}
		}
		public void OnElementPointMouseEnter(object sender, SCElementPointMouseEventArgs e) {
			if (ElementPointMouseEnter != null) {
				ElementPointMouseEnter(sender, e);
			}
		}
		public void OnElementPointMouseLeave(object sender, SCElementPointMouseEventArgs e) {
			if (ElementPointMouseLeave != null) {
				ElementPointMouseLeave(sender, e);
			}
		}
		public void OnElementPointMouseRightButtonDown(object sender, SCElementPointMouseEventArgs e) {
			if (ElementPointMouseRightButtonDown != null) {
				ElementPointMouseRightButtonDown(sender, e);
			}
		}
		public void OnElementPointMouseRightButtonUp(object sender, SCElementPointMouseEventArgs e) {
			if (ElementPointMouseRightButtonUp != null) {
				ElementPointMouseRightButtonUp(sender, e);
			}
		}
		/// <summary>
		/// Line segments use their own event argument type, unlike every point event above.
		/// </summary>
		public void OnElementLineMouseDown(object sender, SCElementLineMouseEventArgs e) {
			if (ElementLineMouseDown != null) {
				ElementLineMouseDown(sender, e);
			}
		}
		#endregion
	}
}
