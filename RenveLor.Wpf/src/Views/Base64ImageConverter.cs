using System;
using System.Globalization;
using System.Windows.Data;
using TORMENEX.Utils;

namespace RenveLor.Wpf.Views
{
    /// <summary>
    /// Shows an image kept as Base64 text (a sticker template, a tiling thumbnail); empty text
    /// shows nothing.
    /// </summary>
    public class Base64ImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string base64 && base64.Length > 0 ? ImageUtil.Base64ToBitmapImage(base64) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
