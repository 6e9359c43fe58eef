/*
 * Shows the proxy settings dialog modally, records the view in analytics first, and parents it to
 * the application's active window.
 */
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Wpf.Views;
using System.Linq;
using System.Windows;

namespace RenveLor.Wpf.Services
{
	/// <summary>
	/// プロキシダイアログに関するサービス
	/// </summary>
	internal class ProxyDialogService : IProxyDialogService
	{
		/// <summary>
		/// プロキシダイアログ
		/// </summary>
		/// <returns></returns>
		public bool ShowProxyDialog()
		{
			var view = new ProxyDialogView();
			var gas = CDI.Resolve<IGoogleAnalyticsService>();
			// The view's full type name is the name recorded for analytics.
			gas.TrackView(view.GetType().ToString());

			// SingleOrDefault yields null when no window is active, leaving the dialog unowned,
			// and throws if more than one window reports IsActive.
			var window = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
			view.Owner = window;
			// A dialog closed without a result counts as false.
			return view.ShowDialog().GetValueOrDefault();
		}
	}
}
