/*
 * Holds one settable text value for a view, which defaults to an empty string.
 */
using MvvmCross.ViewModels;

namespace RenveLor.Core.ViewModels
{
  public class ContentViewModel : MvxViewModel
  {
    /// <summary>
    /// プロパティの初期化時にテキストを保持できる
    /// </summary>
    public ContentViewModel(string text = "")
    {
      Text = text;
    }


    public string Text { get; set; }
  }
}
