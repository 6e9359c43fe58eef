using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace TORMENEX.CustomControls;

/// <summary>
/// Shows a vector drawing kept as a XAML file (a pack URI of an application resource or a file
/// path), scaled to fit: its Content is a Viewbox holding the loaded element.
/// </summary>
public class VectorImage : ContentControl
{
	/// <summary>
	/// The URI or path of the XAML drawing; the drawing is loaded as soon as it is set.
	/// </summary>
	public string Source
	{
		get { return (string)GetValue(SourceProperty); }
		set { SetValue(SourceProperty, value); }
	}

	public static readonly DependencyProperty SourceProperty =
		DependencyProperty.Register(nameof(Source), typeof(string), typeof(VectorImage), new PropertyMetadata(null, SourceChanged));

	private static void SourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var image = (VectorImage)d;
		var source = e.NewValue as string;
		if (string.IsNullOrEmpty(source))
		{
			image.Content = null;
			return;
		}
		var uri = new Uri(source, UriKind.RelativeOrAbsolute);
		using (var stream = uri.IsAbsoluteUri && uri.Scheme == "pack" ? Application.GetResourceStream(uri).Stream : File.OpenRead(source))
		{
			image.Content = new Viewbox { Child = (UIElement)XamlReader.Load(stream) };
		}
	}
}
