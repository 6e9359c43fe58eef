/*
 * Lays UserControl pages side by side on a canvas and slides between them one canvas width at a
 * time, by horizontal drag or by the prev and next buttons. Every page change goes through the
 * ActiveItemIndex setter. It updates button visibility, syncs the buttonList selection and
 * animates itemStack's Canvas.Left to minus index times the width. While dragging, the strip
 * follows the captured mouse. On release the window either changes page or animates back.
 * ItemsSource must be set before Loaded, which sizes the strip from its count.
 */
using TORMENEX.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace TORMENEX.CustomControls
{
    /// <summary>
    /// GuidanceWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class GuidanceWindow : Window
    {
        private Point _startPoint;
        private Point _endPoint;
        /// <summary>
        /// This is the page width, and every offset is a multiple of it. ActualWidth is only
        /// meaningful after layout.
        /// </summary>
        private double _width { get => canvas.ActualWidth; }
        /// <summary>
        /// It is true only between DragStart and DragEnd, and DragMove ignores mouse moves while it
        /// is false.
        /// </summary>
        private bool isDragging = false;

        private int activeItemIndex = 0;
        public int ActiveItemIndex
        {
            get => activeItemIndex;
            // The setter does not clamp the value. The drag handler keeps it in range with bounds
            // checks, and the buttons keep it in range by being hidden at the ends.
            set
            {
                activeItemIndex = value;
                SetButtonStatus();
                SetActiveItem();
            }
        }

        public ICollection<UserControl> ItemsSource
        {
            get => itemStack.ItemsSource as ICollection<UserControl>;
            set
            {
                itemStack.ItemsSource = value;
                buttonList.ItemsSource = value;
            }
        }

        /// <summary>
        /// A new read-only list in prev, next, close order is built on each access.
        /// </summary>
        public ReadOnlyCollection<Button> ButtonList
        {
            get => new List<Button>
            {
                this.prevButton,
                this.nextButton,
                this.closeButton,
            }.AsReadOnly();
        }

        public GuidanceWindow()
        {
            InitializeComponent(); // 画面を初期化
        }

        /// <summary>
        /// アクティブなインデックスをもとにButtonListの状態とNextBackButtonを更新
        /// </summary>
        private void SetActiveItem()
        {
            SetButtonStatus();
            buttonList.SelectedIndex = ActiveItemIndex;
            if (ItemsSource.Count > 0)
            {
                MoveAnimation(ActiveItemIndex);
            }
        }

        private void SetButtonStatus()
        {
            int lastIndex = ItemsSource.Count - 1;
            // With one page, lastIndex is 0, so prev and next are both hidden and only close
            // shows. Close appears only on the last page.
            prevButton.Visibility = activeItemIndex == default ? Visibility.Hidden : Visibility.Visible;
            nextButton.Visibility = activeItemIndex == lastIndex ? Visibility.Hidden : Visibility.Visible;
            closeButton.Visibility = activeItemIndex == lastIndex ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// 画面読み込み時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GuidanceWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if(itemStack != null)
            {
                // The strip is as wide as all pages together. For example, 3 pages on a 400-wide
                // canvas give 1200.
                itemStack.Width = _width * ItemsSource.Count;
                Canvas.SetLeft(itemStack, 0);
                // Assigning 0 runs the setter, so the buttons and list selection are set up even
                // though the field already holds 0.
                ActiveItemIndex = 0;
            }         
        }

        /// <summary>
        /// ドラック時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void itemStack_DragStart(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _startPoint = e.GetPosition(this);
            itemStack.CaptureMouse();
            isDragging = true;
            e.Handled = true;
        }

        /// <summary>
        /// ドラック中処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void itemStack_DragMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (isDragging)
            {
                Point currentPoint = e.GetPosition(this);
                double diff = _startPoint.X - currentPoint.X;

                // Dragging past the first page damps the offset toward minus half a page. With
                // width 400, diff -200 becomes -200 / (1 + 1) = -100.
                if (ActiveItemIndex == 0 && diff < 0)
                {
                    diff = diff / (1 - 2 * diff / _width);
                }

                // The same damping applies at the last page toward plus half a page: diff 200 with
                // width 400 becomes 100.
                if (ActiveItemIndex == ItemsSource.Count - 1 && diff > 0)
                {
                    diff = diff / (1 + 2 * diff / _width);
                }

                var currentOffsetX = _width * ActiveItemIndex + diff;
                // A running MoveAnimation would override the local value, so it is removed before
                // SetLeft.
                itemStack.BeginAnimation(Canvas.LeftProperty, null);
                Canvas.SetLeft(itemStack, -currentOffsetX);
                e.Handled = true;
            }
        }

        /// <summary>
        /// ドラック終了時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void itemStack_DragEnd(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (isDragging)
            {
                _endPoint = e.GetPosition(this);
                var diff = _startPoint.X - _endPoint.X;

                // A release more than 100 pixels left of the start goes to the next page, and more
                // than 100 pixels right goes to the previous one. A shorter drag, or one past
                // either end, animates back.
                if (diff > 100 && ActiveItemIndex < ItemsSource.Count - 1)
                {
                    ActiveItemIndex++;
                }
                else if (diff < -100 && ActiveItemIndex > 0)
                {
                    ActiveItemIndex--;
                }
                else
                {
                    MoveAnimation(ActiveItemIndex);
                }

                isDragging = false;
                e.Handled = true;
            }
            itemStack.ReleaseMouseCapture();
        }

        /// <summary>
        /// 表示要素を移動するアニメーション
        /// </summary>
        /// <param name="index"></param>
        private void MoveAnimation(int index)
        {
            // Animates from the current Left to the page position over 300 ms, easing 20% at each
            // end. For example, index 2 at width 400 targets -800.
            DoubleAnimation animation = new DoubleAnimation(
                Canvas.GetLeft(itemStack), // 今の座標
                -(index * _width), // 目指す座標
                new Duration(TimeSpan.FromMilliseconds(300))); // アニメーションに必要な時間
            animation.DecelerationRatio = 0.2;
            animation.AccelerationRatio = 0.2;
            itemStack.BeginAnimation(Canvas.LeftProperty, animation);
        }

        /// <summary>
        /// Backボタン押下時のアクション
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void prevButton_Click(object sender, RoutedEventArgs e)
        {
            ActiveItemIndex--;
        }

        /// <summary>
        /// Nextボタン押下時のアクション
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void nextButton_Click(object sender, RoutedEventArgs e)
        {
            ActiveItemIndex++;
        }

        /// <summary>
        /// Closeボタン押下時のアクション 
        /// </summary> 
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
