/*
 * Button that takes its look from a default style keyed to its own type. It adds two string
 * dependency properties, TitleText and BodyText, for that template to show.
 */
using System.Windows;
using System.Windows.Controls;

namespace TORMENEX.CustomControls
{
    /// <summary>
    /// 吹き出しアイコンボタン（タイトル文字＆本文）
    /// </summary>
    public class ImageWithMultiTextButton : Button
    {
        static ImageWithMultiTextButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageWithMultiTextButton), new FrameworkPropertyMetadata(typeof(ImageWithMultiTextButton)));
        }

        /// <summary>
        /// 表示テキスト(タイトル)
        /// </summary>
        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }
        /// <summary>
        /// Both text properties default to an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty TitleTextProperty =
            DependencyProperty.Register("TitleText", typeof(string), typeof(ImageWithMultiTextButton), new PropertyMetadata(""));

        /// <summary>
        /// 表示テキスト(本文)
        /// </summary>
        public string BodyText
        {
            get { return (string)GetValue(BodyTextProperty); }
            set { SetValue(BodyTextProperty, value); }
        }
        public static readonly DependencyProperty BodyTextProperty =
            DependencyProperty.Register("BodyText", typeof(string), typeof(ImageWithMultiTextButton), new PropertyMetadata(""));
    }
}
