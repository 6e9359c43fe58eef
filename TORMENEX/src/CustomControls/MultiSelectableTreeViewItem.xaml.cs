/*
 * Implements a WPF tree view item that adds multi-selection, in-place editing and drag-and-drop
 * reordering, working with MultiSelectableTreeView and a DataContext implementing
 * ITreeViewItemContext. A mouse press records whether the item was already selected and already
 * editing, then asks the owning tree to select it according to Ctrl or Shift. On release, that
 * recorded state either starts editing or re-selects the item. AllowDrag hooks static handlers
 * that capture the mouse and start a Move drag past the system drag threshold. AllowDrop hooks
 * handlers that place an insertion guide from the pointer height and invoke the context's
 * DropAction on drop.
 */
using TORMENEX.Core.Interface;
using TORMENEX.Utils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TORMENEX.CustomControls
{
  public class MultiSelectableTreeViewItem : TreeViewItem
  {
    #region HeaderWidth Property

    /// <summary>
    /// Set from the context's Hierarchy at 16 per level below the first, e.g. Hierarchy 3 gives (3
    /// - 1) * 16 = 32 and Hierarchy 1 gives 0.
    /// </summary>
    public static readonly DependencyProperty HeaderWidthProperty =
      DependencyProperty.Register(nameof(HeaderWidth), typeof(double), typeof(MultiSelectableTreeViewItem), new PropertyMetadata(0.0));

    private void MultiSelectableTreeViewItem_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // This DataContext is the typed property below, so it is also null when the bound object is
      // not an ITreeViewItemContext; HeaderWidth then keeps its previous value.
      if (DataContext == null)
        return;

      HeaderWidth = (DataContext.Hierarchy - 1) * 16;
    }

    public MultiSelectableTreeViewItem()
    {
      // Preview events tunnel before TreeViewItem's own mouse handling, so ItemMouseDown decides
      // selection first.
      this.PreviewMouseLeftButtonDown += MultiSelectableTreeViewItem_PreviewMouseLeftButtonDown;
      this.PreviewMouseRightButtonDown += MultiSelectableTreeViewItem_PreviewMouseRightButtonDown;
      this.MouseLeftButtonUp += MultiSelectableTreeViewItem_MouseLeftButtonUp;
      this.PreviewKeyDown += MultiSelectableTreeViewItem_PreviewKeyDown;
      this.DataContextChanged += MultiSelectableTreeViewItem_DataContextChanged;
    }

    public double HeaderWidth
    {
      get { return (double)GetValue(HeaderWidthProperty); }
      set { SetValue(HeaderWidthProperty, value); }
    }

    #endregion HeaderWidth Property

    #region Selection

    private void MultiSelectableTreeViewItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      // The release can come from a child element or a nested item, so the nearest item above the
      // original source is used to find the tree.
      var item = TreeHelper.FindAncestor<MultiSelectableTreeViewItem>(e.OriginalSource as DependencyObject);

      if (item == null)
      {
        return;
      }

      var tree = TreeHelper.FindAncestor<MultiSelectableTreeView>(item);

      if (tree == null)
      {
        return;
      }

      // A single selected item with no modifier held is a candidate for editing, which
      // SetIsEditingIfNeeded still narrows. Any other combination goes to ItemMouseUp to settle
      // the selection.
      if (tree.GetSelectedItem().Count == 1 && Keyboard.Modifiers == ModifierKeys.None)
      {
        this.SetIsEditingIfNeeded(e.ChangedButton);
      }
      else
      {
        this.ItemMouseUp(sender, e);
      }
    }

    ~MultiSelectableTreeViewItem()
    {
      this.PreviewMouseLeftButtonDown -= MultiSelectableTreeViewItem_PreviewMouseLeftButtonDown;
      this.PreviewMouseRightButtonDown -= MultiSelectableTreeViewItem_PreviewMouseRightButtonDown;
      this.MouseLeftButtonUp -= MultiSelectableTreeViewItem_MouseLeftButtonUp;
      this.PreviewKeyDown -= MultiSelectableTreeViewItem_PreviewKeyDown;
    }

    /// <summary>
    /// Hides FrameworkElement.DataContext with a typed view; a base value that is not an
    /// ITreeViewItemContext reads as null.
    /// </summary>
    public ITreeViewItemContext DataContext => base.DataContext as ITreeViewItemContext;

    private void MultiSelectableTreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      this.ItemMouseDown(sender, e);
    }

    private void MultiSelectableTreeViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      this.ItemMouseDown(sender, e);
    }

    /// <summary>
    /// Left and Right never reach TreeViewItem's keyboard handling, so its default response to
    /// those keys does not run.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
      if (e.Key == Key.Left || e.Key == Key.Right)
        return;

      base.OnKeyDown(e);
    }

    /// <summary>
    /// F2 starts editing only while IsActiveF2Button is true, which is its default.
    /// </summary>
    private void MultiSelectableTreeViewItem_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (this.IsActiveF2Button)
      {
        if (e.Key == Key.F2)
        {
          this.IsEditing = true;
        }
      }
    }

    #endregion

    #region is active Edit with F2 button

    public static readonly DependencyProperty IsActiveF2ButtonProperty =
      DependencyProperty.Register(nameof(IsActiveF2Button), typeof(bool), typeof(MultiSelectableTreeViewItem), new PropertyMetadata(true));

    public bool IsActiveF2Button
    {
      get { return (bool)GetValue(IsActiveF2ButtonProperty); }
      set { SetValue(IsActiveF2ButtonProperty, value); }
    }

    #endregion
    #region IsEditing Property

    public static readonly DependencyProperty IsEditingProperty =
      DependencyProperty.Register(nameof(IsEditing), typeof(bool), typeof(MultiSelectableTreeViewItem), new PropertyMetadata(false));

    static MultiSelectableTreeViewItem()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiSelectableTreeViewItem), new FrameworkPropertyMetadata(typeof(MultiSelectableTreeViewItem)));
    }

    /// <summary>
    /// Containers generated for child items are this same type, so nested levels get the same
    /// selection, editing and drag behaviour.
    /// </summary>
    protected override DependencyObject GetContainerForItemOverride()
    {
      return new MultiSelectableTreeViewItem();
    }

    public bool IsEditing
    {
      get { return (bool)GetValue(IsEditingProperty); }
      set { SetValue(IsEditingProperty, value); }
    }

    #endregion IsEditing Property

    #region IsSelected Property

    /// <summary>
    /// A separate IsSelected registered on this class, distinct from TreeViewItem's; the selection
    /// logic here reads this one.
    /// </summary>
    public static readonly DependencyProperty IsSelectedProperty =
      DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(MultiSelectableTreeViewItem), new PropertyMetadata(false));

    public bool IsSelected
    {
      get { return (bool)GetValue(IsSelectedProperty); }
      set { SetValue(IsSelectedProperty, value); }
    }

    #endregion IsSelected Property

    #region Private Property

    /// <summary>
    /// Static, so one lock serializes ItemMouseDown and ItemMouseUp across every item instance.
    /// </summary>
    private static object syncObject = new object();

    private void ItemMouseDown(object sender, MouseButtonEventArgs e)
    {
      lock (syncObject)
      {
        // Taken before the tree changes selection. Mouse-up and SetIsEditingIfNeeded use this
        // snapshot to tell a click on an already selected item from a first click.
        this.isEdited = this.IsEditing;
        this.hasBeenSelectedBeforeMouseDown = this.IsSelected;
        var Sender = sender as MultiSelectableTreeViewItem;
        var item = TreeHelper.FindAncestor<MultiSelectableTreeViewItem>(e.OriginalSource as DependencyObject);
        var button = TreeHelper.FindAncestor<ButtonBase>(e.OriginalSource as DependencyObject);

        // A press on a button inside the item, such as an expander, leaves selection unchanged.
        if (button != null)
          return;

        // Preview events tunnel through every ancestor item. Only the item nearest the source
        // acts, so its ancestors do not select themselves as well.
        if (Sender == null || item == null || Sender != item)
        {
          return;
        }

        var tree = TreeHelper.FindAncestor<MultiSelectableTreeView>(item);

        if (tree == null)
        {
          return;
        }

        switch (Keyboard.Modifiers)
        {
          case ModifierKeys.Control:
            if (!item.IsSelected)
            {
              // Add this item to the list of selected items
              tree.SelectItem(item, e.ChangedButton);
            }

            break;
          case ModifierKeys.Shift:
            // Shift will always clear the selection, add to the end of the current selection, and select all between.
            tree.SelectItem(item, e.ChangedButton);

            break;
          case ModifierKeys.None:
          default:
            // An already selected item is left alone on press; mouse-up then calls SelectItem
            // because it had been selected before the press.
            if (!item.IsSelected)
            {
              // Clear all other selections and just select this item
              tree.SelectItem(item, e.ChangedButton);
            }

            break;
        }
      }
    }

    private void ItemMouseUp(object sender, MouseButtonEventArgs e)
    {
      lock (syncObject)
      {
        var Sender = sender as MultiSelectableTreeViewItem;
        var item = TreeHelper.FindAncestor<MultiSelectableTreeViewItem>(e.OriginalSource as DependencyObject);
        var button = TreeHelper.FindAncestor<ButtonBase>(e.OriginalSource as DependencyObject);

        if (button != null)
          return;

        // If the item was selected at press time but no longer is, release does nothing.
        if (this.hasBeenSelectedBeforeMouseDown && IsSelected == false)
        {
          return;
        }

        if (Sender == null || item == null || Sender != item)
        {
          return;
        }

        var tree = TreeHelper.FindAncestor<MultiSelectableTreeView>(item);
        // On release only items that were selected before the press go to SelectItem. Shift does
        // nothing here because the press already called SelectItem.
        switch (Keyboard.Modifiers)
        {
          case ModifierKeys.Control:
            if (this.hasBeenSelectedBeforeMouseDown)
            {
              tree.SelectItem(item, e.ChangedButton);
            }

            break;

          case ModifierKeys.None:
          case ModifierKeys.Alt:
          default:
            if (this.hasBeenSelectedBeforeMouseDown)
            {
              tree.SelectItem(item, e.ChangedButton);
            }

            break;

          case ModifierKeys.Shift:
            break;
        }
      }
    }

    private bool hasBeenSelectedBeforeMouseDown;

    /// <summary>
    /// All five conditions must hold: selected before the press, still selected, not editing at
    /// press time, left button, and no modifiers. A first click fails the first test, so a second
    /// click on a selected item is what starts editing. Returns whether editing began.
    /// </summary>
    private bool SetIsEditingIfNeeded(MouseButton mouseButton)
    {
      if (this.hasBeenSelectedBeforeMouseDown && this.IsSelected && !this.isEdited
        && mouseButton == MouseButton.Left && Keyboard.Modifiers == ModifierKeys.None)
      {
        this.IsEditing = true;
        return true;
      }

      return false;
    }
    #endregion Private Property

    private bool isEdited;

    #region AllowDrag Property

    public static readonly DependencyProperty AllowDragProperty =
      DependencyProperty.Register(nameof(AllowDrag), typeof(bool), typeof(MultiSelectableTreeViewItem), new PropertyMetadata(false)
      {
        PropertyChangedCallback = new PropertyChangedCallback(AllowDragPropertyChanged)
      });

    public bool AllowDrag
    {
      get { return (bool)GetValue(AllowDragProperty); }
      set { SetValue(AllowDragProperty, value); }
    }

    /// <summary>
    /// Attaches or detaches the static drag handlers on the element. Any target that is not a
    /// FrameworkElement throws ArgumentException.
    /// </summary>
    private static void AllowDragPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (!(d is FrameworkElement element))
      {
        throw new ArgumentException();
      }

      if ((bool)e.NewValue)
      {
        element.PreviewMouseLeftButtonDown += FrameworkElement_PreviewMouseLeftButtonDown;
        element.PreviewMouseMove += FrameworkElement_PreviewMouseMove;
        element.PreviewMouseUp += FrameworkElement_PreviewMouseUp;
      }
      else
      {
        element.PreviewMouseLeftButtonDown -= FrameworkElement_PreviewMouseLeftButtonDown;
        element.PreviewMouseMove -= FrameworkElement_PreviewMouseMove;
        element.PreviewMouseUp -= FrameworkElement_PreviewMouseUp;
      }
    }

    /// <summary>
    /// Releases the capture taken in the left-button press handler.
    /// </summary>
    private static void FrameworkElement_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
      (sender as FrameworkElement).ReleaseMouseCapture();
    }

    /// <summary>
    /// Static, so a single press position is shared by all items; it stays null until the first
    /// qualifying press.
    /// </summary>
    private static Point? startPoint;

    private static void FrameworkElement_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Presses in a text box or a button set no start point and take no capture, so text editing
      // and button clicks keep their own mouse handling.
      if (TreeHelper.FindAncestor<TextBox>(e.OriginalSource as DependencyObject) != null
        || TreeHelper.FindAncestor<ButtonBase>(e.OriginalSource as DependencyObject) != null)
      {
        return;
      }

      // Passing null measures relative to the window root, matching the coordinates read during
      // mouse move.
      startPoint = e.GetPosition(null);
      (sender as FrameworkElement).CaptureMouse();
    }

    private static void FrameworkElement_PreviewMouseMove(object sender, MouseEventArgs e)
    {
      // The original source item is the one dragged and is also the data payload.
      if (!(e.OriginalSource is MultiSelectableTreeViewItem) || !(sender is MultiSelectableTreeViewItem))
      {
        return;
      }

      var data = e.OriginalSource as MultiSelectableTreeViewItem;
      var mousePos = e.GetPosition(null);
      // With no recorded press the lifted subtraction yields null, so diff becomes a zero vector
      // and no drag starts.
      var diff = startPoint - mousePos ?? default(Vector);

      if (e.LeftButton == MouseButtonState.Pressed)
      {
        if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance
        ||  Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
        {
          // DoDragDrop runs until the drop completes; targets read this item back through
          // GetOrgItem.
          DragDrop.DoDragDrop(data, data, DragDropEffects.Move);
        }
      }
    }

    #endregion AllowDrag Property

    #region AllowDrop Property

    public static readonly DependencyProperty AllowDropProperty =
      DependencyProperty.Register(nameof(AllowDrop), typeof(bool), typeof(MultiSelectableTreeViewItem), new PropertyMetadata(false)
      {
        PropertyChangedCallback = new PropertyChangedCallback(AllowDropPropertyChanged)
      });

    public bool AllowDrop
    {
      get { return (bool)GetValue(AllowDropProperty); }
      set { SetValue(AllowDropProperty, value); }
    }

    /// <summary>
    /// Sets UIElement.AllowDrop, which WPF needs before it raises drag events, and attaches or
    /// detaches the static drop handlers. Non-UIElement targets throw ArgumentException.
    /// </summary>
    private static void AllowDropPropertyChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
    {
      if (!(s is UIElement element))
      {
        throw new ArgumentException();
      }

      if ((bool)e.NewValue)
      {
        element.AllowDrop = true;
        element.DragOver += UiElement_DragOver;
        element.DragEnter += UiElement_DragEnter;
        element.DragLeave += UiElement_DragLeave;
        element.Drop += UiElement_Drop;
      }
      else
      {
        element.AllowDrop = false;
        element.DragOver -= UiElement_DragOver;
        element.DragEnter -= UiElement_DragEnter;
        element.DragLeave -= UiElement_DragLeave;
        element.Drop -= UiElement_Drop;
      }
    }

    /// <summary>
    /// Clears the insertion position and guide, then restores ItemGrid hit testing turned off in
    /// DragEnter.
    /// </summary>
    private static void UiElement_DragLeave(object sender, DragEventArgs e)
    {
      var dstItem = GetDstItem(e);

      if (dstItem != null)
      {
        dstItem.DataContext.InsertionPosition = InsertionPosition.None;
        InsertionGuide.Clear();
      }

      TemplateFind(dstItem, "ItemGrid").IsHitTestVisible = true;
      e.Handled = true;
    }

    private static void UiElement_DragEnter(object sender, DragEventArgs e)
    {
      var dstItem = GetDstItem(e);
      dstItem.BringIntoView();
      // ItemGrid stops hit testing while a drag is over the item; DragLeave and Drop turn it back
      // on.
      TemplateFind(dstItem, "ItemGrid").IsHitTestVisible = false;
      e.Handled = true;
    }

    private static MultiSelectableTreeViewItem GetOrgItem(DragEventArgs e)
    {
      return e.Data.GetData<MultiSelectableTreeViewItem>();
    }

    private static MultiSelectableTreeViewItem GetDstItem(DragEventArgs e)
    {
      return TreeHelper.FindAncestor<MultiSelectableTreeViewItem>(e.OriginalSource as DependencyObject);
    }

    /// <summary>
    /// Looks up a named part of the item's control template; the result is null if the name is
    /// absent or the part is not a FrameworkElement.
    /// </summary>
    private static FrameworkElement TemplateFind(MultiSelectableTreeViewItem item, string name)
    {
      return item.Template.FindName(name, item) as FrameworkElement;
    }

    private static void UiElement_DragOver(object sender, DragEventArgs e)
    {
      // Only Move drags whose data holds a tree item are accepted; everything else shows no drop
      // effect.
      if (e.AllowedEffects.HasFlag(DragDropEffects.Move) && e.Data.GetDataPresent(typeof(MultiSelectableTreeViewItem)))
      {
        var org = GetOrgItem(e);
        var dst = GetDstItem(e);


        // The position is written to dst's context first, because UpdateInsertionGuide reads it to
        // choose where to draw the guide.
        dst.PreviewInsertionGuide(e.GetPosition(dst));

        if (dst.DataContext.ShouldShowInsertionGuide(org.DataContext))
        {
          e.Effects = DragDropEffects.Move;
          dst.UpdateInsertionGuide();
        }
        else
        {
          e.Effects = DragDropEffects.None;
          InsertionGuide.Clear();
        }
      }
      else
      {
        e.Effects = DragDropEffects.None;
      }

      e.Handled = true;
    }

    /// <summary>
    /// A leaf uses halves of its own height, e.g. height 20 with y 8 gives 0.4, so Top. Items with
    /// children measure against the Bd part's height, since the item's own height includes expanded
    /// children. That height splits into thirds: for 30, y 5 gives Top, y 15 Inside, and y 25 gives
    /// Middle if expanded, else Bottom.
    /// </summary>
    private void PreviewInsertionGuide(Point position)
    {
      if (this.DataContext.Children.Count == 0)
      {
        if (position.Y / ActualHeight <= 0.5)
        {
          this.DataContext.InsertionPosition = InsertionPosition.Top;
        }
        else
        {
          this.DataContext.InsertionPosition = InsertionPosition.Bottom;
        }

        return;
      }

      var templateItem = TemplateFind(this, "Bd");
      if (position.Y / templateItem.ActualHeight <= 1.0 / 3.0)
      {
        this.DataContext.InsertionPosition = InsertionPosition.Top;
      }
      else if (position.Y / templateItem.ActualHeight < 2.0 / 3.0)
      {
        this.DataContext.InsertionPosition = InsertionPosition.Inside;
      }
      else
      {
        if (DataContext.IsExpanded)
        {
          this.DataContext.InsertionPosition = InsertionPosition.Middle;
        }
        else
        {
          this.DataContext.InsertionPosition = InsertionPosition.Bottom;
        }
      }
    }

    /// <summary>
    /// Anchors the guide to ItemGrid for leaves, Top and Bottom, to Bd for Inside, and for Middle
    /// to the first child's ItemGrid.
    /// </summary>
    private void UpdateInsertionGuide()
    {
      var parent = TreeHelper.FindAncestor<MultiSelectableTreeView>(this);

      if (this.DataContext.Children.Count == 0 || this.DataContext.InsertionPosition == InsertionPosition.Top
        || this.DataContext.InsertionPosition == InsertionPosition.Bottom)
      {
        InsertionGuide.Show(parent, TemplateFind(this, "ItemGrid"), DataContext);
      }
      else if (this.DataContext.InsertionPosition == InsertionPosition.Inside)
      {
        InsertionGuide.Show(parent, TemplateFind(this, "Bd"), DataContext);
      }
      else
      {
        // Middle is only set for expanded items with children, so the first child has a generated
        // container here.
        var firstItem = this.ItemContainerGenerator.ContainerFromItem(this.DataContext.Children.First()) as MultiSelectableTreeViewItem;
        InsertionGuide.Show(parent, TemplateFind(firstItem, "ItemGrid"), DataContext);
      }
    }

    private static void UiElement_Drop(object sender, DragEventArgs e)
    {
      var orgItem = GetOrgItem(e);
      if (orgItem == null)
      {
        return;
      }

      // The target is the nearest item above the drop point.
      var dstItem = GetDstItem(e).DataContext as ITreeViewItemContext;

      if (dstItem.CanDrop(orgItem.DataContext as IInsertableItemContext))
      {
        dstItem.DropAction.Invoke(orgItem.DataContext, dstItem);
      }

      // Reset happens whether or not CanDrop accepted the drop, so no guide or disabled hit
      // testing is left behind.
      dstItem.InsertionPosition = InsertionPosition.None;
      InsertionGuide.Clear();
      TemplateFind(GetDstItem(e), "ItemGrid").IsHitTestVisible = true;
      e.Handled = true;
    }

    #endregion AllowDrop Property
  }

}
