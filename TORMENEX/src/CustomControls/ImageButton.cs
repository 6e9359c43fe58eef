/*
 * Button subclass whose static constructor points DefaultStyleKey at its own type, so its look
 * comes from the style keyed to ImageButton.
 */
using System.Windows;
using System.Windows.Controls;

namespace TORMENEX.CustomControls
{
    /// <summary>
    /// <para>IconButtonStyleを継承したボタン</para>
    /// ※StyleでImage用の<see cref="AttachedProperty"/>propertyを指定した場合のみ表示されます。
    /// </summary>
    public class ImageButton : Button
    {
        static ImageButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }
    }
}
