using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TORMENEX.CustomControls;

/// <summary>
/// A number box with up and down buttons. A null Value shows an empty box (e.g. a mixed selection).
/// Typed text is applied on Enter or when focus leaves, and only if ShouldUpdateValueOnLostFocus
/// accepts it; otherwise the box shows Value again.
/// </summary>
public class NumericUpDown : UserControl
{
	private readonly TextBox mTextBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };

	/// <summary>
	/// Builds the box and its two buttons.
	/// </summary>
	public NumericUpDown()
	{
		var up = new RepeatButton { Content = "▲", FontSize = 7 };
		var down = new RepeatButton { Content = "▼", FontSize = 7 };
		up.Click += (s, e) => Spin(Increment);
		down.Click += (s, e) => Spin(-Increment);
		var buttons = new UniformGrid { Columns = 1 };
		buttons.Children.Add(up);
		buttons.Children.Add(down);
		DockPanel.SetDock(buttons, Dock.Right);
		var panel = new DockPanel { MinWidth = 60 };
		panel.Children.Add(buttons);
		panel.Children.Add(mTextBox);
		Content = panel;

		mTextBox.LostKeyboardFocus += (s, e) => Commit();
		mTextBox.KeyDown += (s, e) =>
		{
			if (e.Key == Key.Enter)
			{
				Commit();
			}
		};
	}

	/// <summary>
	/// The value; binds two-way by default.
	/// </summary>
	public double? Value
	{
		get { return (double?)GetValue(ValueProperty); }
		set { SetValue(ValueProperty, value); }
	}

	public static readonly DependencyProperty ValueProperty =
		DependencyProperty.Register(nameof(Value), typeof(double?), typeof(NumericUpDown),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((NumericUpDown)d).ShowValue()));

	/// <summary>
	/// The smallest value the buttons reach.
	/// </summary>
	public double Minimum
	{
		get { return (double)GetValue(MinimumProperty); }
		set { SetValue(MinimumProperty, value); }
	}

	public static readonly DependencyProperty MinimumProperty =
		DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MinValue));

	/// <summary>
	/// The largest value the buttons reach.
	/// </summary>
	public double Maximum
	{
		get { return (double)GetValue(MaximumProperty); }
		set { SetValue(MaximumProperty, value); }
	}

	public static readonly DependencyProperty MaximumProperty =
		DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MaxValue));

	/// <summary>
	/// The step of one button press.
	/// </summary>
	public double Increment
	{
		get { return (double)GetValue(IncrementProperty); }
		set { SetValue(IncrementProperty, value); }
	}

	public static readonly DependencyProperty IncrementProperty =
		DependencyProperty.Register(nameof(Increment), typeof(double), typeof(NumericUpDown), new PropertyMetadata(1.0));

	/// <summary>
	/// The number of decimals shown.
	/// </summary>
	public int DecimalPlaces
	{
		get { return (int)GetValue(DecimalPlacesProperty); }
		set { SetValue(DecimalPlacesProperty, value); }
	}

	public static readonly DependencyProperty DecimalPlacesProperty =
		DependencyProperty.Register(nameof(DecimalPlaces), typeof(int), typeof(NumericUpDown), new PropertyMetadata(0, (d, e) => ((NumericUpDown)d).ShowValue()));

	/// <summary>
	/// Decides whether a typed value is applied; null accepts every number.
	/// </summary>
	public Func<double, bool> ShouldUpdateValueOnLostFocus
	{
		get { return (Func<double, bool>)GetValue(ShouldUpdateValueOnLostFocusProperty); }
		set { SetValue(ShouldUpdateValueOnLostFocusProperty, value); }
	}

	public static readonly DependencyProperty ShouldUpdateValueOnLostFocusProperty =
		DependencyProperty.Register(nameof(ShouldUpdateValueOnLostFocus), typeof(Func<double, bool>), typeof(NumericUpDown), new PropertyMetadata(null));

	private void Spin(double step)
	{
		Value = Math.Max(Minimum, Math.Min(Maximum, Math.Round((Value ?? 0) + step, DecimalPlaces)));
	}

	private void Commit()
	{
		if (double.TryParse(mTextBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out var typed)
			&& typed != Value
			&& ShouldUpdateValueOnLostFocus?.Invoke(typed) != false)
		{
			Value = typed;
		}
		// The bound source may clamp or refuse the value, so the box always shows what Value holds.
		ShowValue();
	}

	private void ShowValue()
	{
		mTextBox.Text = Value?.ToString("F" + DecimalPlaces, CultureInfo.CurrentCulture) ?? "";
	}
}
