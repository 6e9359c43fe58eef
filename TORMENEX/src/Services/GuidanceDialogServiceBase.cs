/*
 * Builds and shows a modal guidance window from data that subclasses supply through three abstract
 * setters. Each view gets its paired view model as DataContext. Button captions and styles are
 * copied onto the window's buttons in order. The window is stored so Dismiss can close it later.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TORMENEX.CustomControls;
using TORMENEX.Utils;

namespace TORMENEX.Services;

public abstract class GuidanceDialogServiceBase : Core.Services.IGuidanceDialogService
{
	protected Window? window;
	protected Dictionary<UserControl, object> ViewAndViewModelList;
	protected Dictionary<string, Style> ButtonTitleAndStyleList;
	protected string? Title;
	public abstract void SetViewAndViewModelList();
	public abstract void SetButtonTitlesAndStyles();
	public abstract void SetTitle();
	public void Dismiss()
	{
		window?.Close();
	}
	protected void ShowWindow(Window window)
	{
		this.window = window;
		window.Topmost = false;
		// The owner is the single active application window, or null when none is active.
		window.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
		window.ShowInTaskbar = false;
		window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
		window.ResizeMode = ResizeMode.NoResize;

		// The native window handle exists only from SourceInitialized onward, and HideIcon needs
		// that handle.
		window.SourceInitialized += (obj, args) =>
		{
			var window = obj as Window;
			WindowUtil.HideIcon(window!);
		};

		// ShowDialog blocks until the window closes; Dismiss has to be called from code that runs
		// while it is open.
		window.ShowDialog();
	}
	public void ShowWindow()
	{
		// The subclass setters must fill the fields before they are read below.
		SetViewAndViewModelList();
		SetButtonTitlesAndStyles();
		SetTitle();
		foreach (var kv in ViewAndViewModelList)
			kv.Key.DataContext = kv.Value;
		var guidanceWindow = new GuidanceWindow();
		guidanceWindow.ItemsSource = ViewAndViewModelList.Keys;
		guidanceWindow.Title = Title;
		var enumerator = guidanceWindow.ButtonList.GetEnumerator();
		// Dictionary entries are paired with ButtonList in enumeration order: the first entry goes
		// to the first button, and so on.
		foreach (var buttonTitleAndStyle in ButtonTitleAndStyleList)
		{
			enumerator.MoveNext();
			enumerator.Current.Content = buttonTitleAndStyle.Key;
			enumerator.Current.Style = buttonTitleAndStyle.Value;
		}
		ShowWindow(guidanceWindow);
	}
}
