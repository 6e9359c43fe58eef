/*
 * Acts as an in-place editor inside a MultiSelectableTreeViewItem: losing focus or pressing Enter
 * clears that item's IsEditing. Ctrl+A selects all text, and with ShouldSelectAll it focuses
 * itself and selects all whenever it becomes visible.
 */
using TORMENEX.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TORMENEX.CustomControls
{
  public class SelectableTextBox : TextBox
  {
    #region Changed Property

    protected override void OnLostFocus(RoutedEventArgs e)
    {
      this.FinishEditing();
      base.OnLostFocus(e);
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
      if (e.Key == Key.Enter)
      {
        this.FinishEditing();
        // Enter is marked handled so the key does not reach the text box or tree item as input
        // after editing ends.
        e.Handled = true;
      }
      if (e.Key == Key.A && Keyboard.Modifiers == ModifierKeys.Control)
      {
        this.SelectAll();
        e.Handled = true;
      }

      base.OnPreviewKeyDown(e);
    }

    private void FinishEditing()
    {
      // The nearest ancestor tree item owns the editing state that this text box ends.
      var item = TreeHelper.FindAncestor<MultiSelectableTreeViewItem>(this);

      item.IsEditing = false;
    }

    #endregion Changed Property

    #region ShouldSelectAll Property

    public static readonly DependencyProperty ShouldSelectAllProperty =
      DependencyProperty.Register(nameof(ShouldSelectAll), typeof(bool), typeof(SelectableTextBox), new PropertyMetadata(false)
      {
        PropertyChangedCallback = ShouldSelectAllChanged
      });

    public bool ShouldSelectAll
    {
      get { return (bool)GetValue(ShouldSelectAllProperty); }
      set { SetValue(ShouldSelectAllProperty, value); }
    }

    /// <summary>
    /// Hooks visibility changes only while ShouldSelectAll is true and unhooks them when it turns
    /// false.
    /// </summary>
    private static void ShouldSelectAllChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var textBox = d as SelectableTextBox;

      if ((bool)e.NewValue)
      {
        textBox.IsVisibleChanged += SelectableTextBox_IsVisibleChanged;
      }
      else
      {
        textBox.IsVisibleChanged -= SelectableTextBox_IsVisibleChanged;
      }
    }

    private static void SelectableTextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if ((bool)e.NewValue)
      {
        var textBox = sender as SelectableTextBox;

        // Focus comes before SelectAll, so typing immediately replaces the whole text.
        textBox.Focus();
        textBox.SelectAll();
      }
    }

    #endregion ShouldSelectAll Property
  }
}
