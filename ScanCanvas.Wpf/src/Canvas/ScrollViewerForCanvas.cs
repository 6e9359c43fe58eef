/*
 * A ScrollViewer that ignores the arrow keys and Space in OnKeyDown, so those keys do not scroll
 * the view; every other key goes to the base handling.
 */
using System.Windows.Controls;
using System.Windows.Input;
namespace ScanCanvas.Canvas
{
    public class ScrollViewerForCanvas : ScrollViewer
    {
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Left ||
                e.Key == Key.Right ||
                e.Key == Key.Up ||
                e.Key == Key.Down ||
                e.Key == Key.Space)
            {
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
