using System.Windows;
using System.Windows.Media;

namespace RenveLor.Wpf.Views
{
    /// <summary>
    /// Picks a colour with red, green, blue and alpha sliders; ColorPickerService shows it and reads
    /// SelectedColorValue when it closes with OK.
    /// </summary>
    public partial class ColorPickerWindow : Window
    {
        /// <param name="initialARGB">The colour shown first, as 0xAARRGGBB.</param>
        public ColorPickerWindow(uint initialARGB)
        {
            InitializeComponent();
            sliderAlpha.Value = (initialARGB >> 24) & 0xFF;
            sliderRed.Value = (initialARGB >> 16) & 0xFF;
            sliderGreen.Value = (initialARGB >> 8) & 0xFF;
            sliderBlue.Value = initialARGB & 0xFF;
        }

        /// <summary>
        /// The colour of the sliders, as 0xAARRGGBB.
        /// </summary>
        public uint SelectedColorValue =>
            ((uint)sliderAlpha.Value << 24) | ((uint)sliderRed.Value << 16) | ((uint)sliderGreen.Value << 8) | (uint)sliderBlue.Value;

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var argb = SelectedColorValue;
            preview.Background = new SolidColorBrush(Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb));
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
