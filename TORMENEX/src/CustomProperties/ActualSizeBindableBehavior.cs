/*
 * Publishes the rendered width and height of the element it is attached to as bindable dependency
 * properties. Subscribing to SizeChanged on attach and unsubscribing on detach keeps the handler
 * alive only while the behaviour is attached. Each layout pass that changes the size overwrites
 * both values, so bindings read from these properties rather than writing into them.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;

namespace TORMENEX.CustomProperties;

public class ActualSizeBindableBehavior : Behavior<FrameworkElement>
{
	// BindableActualWidth の依存関係プロパティ
	public static readonly DependencyProperty BindableActualWidthProperty =
		DependencyProperty.Register(
			nameof(BindableActualWidth),
			typeof(double),
			typeof(ActualSizeBindableBehavior),
			new PropertyMetadata(0.0));

	// BindableActualHeight の依存関係プロパティ
	public static readonly DependencyProperty BindableActualHeightProperty =
		DependencyProperty.Register(
			nameof(BindableActualHeight),
			typeof(double),
			typeof(ActualSizeBindableBehavior),
			new PropertyMetadata(0.0));

	// BindableActualWidth プロパティ
	public double BindableActualWidth
	{
		get => (double)GetValue(BindableActualWidthProperty);
		set => SetValue(BindableActualWidthProperty, value);
	}

	// BindableActualHeight プロパティ
	public double BindableActualHeight
	{
		get => (double)GetValue(BindableActualHeightProperty);
		set => SetValue(BindableActualHeightProperty, value);
	}

	// ビヘイビアがアタッチされたときに呼び出される
	protected override void OnAttached()
	{
		// The base call sets AssociatedObject, so it must come before the subscription that
		// dereferences it.
		base.OnAttached();
		AssociatedObject.SizeChanged += OnSizeChanged;
	}

	// ビヘイビアがデタッチされるときに呼び出される
	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject.SizeChanged -= OnSizeChanged;
	}

	// サイズが変更されたときに呼び出される
	private void OnSizeChanged(object sender, SizeChangedEventArgs e)
	{
		// Until the first SizeChanged both values stay at their 0.0 default. After that each event
		// copies the element's rendered size, for example 120 by 40 after a layout that produced
		// that size.
		if (AssociatedObject is not null)
		{
			BindableActualWidth = AssociatedObject.ActualWidth;
			BindableActualHeight = AssociatedObject.ActualHeight;
		}
	}
}
