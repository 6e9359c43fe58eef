/*
 * Code-behind for the main editing view and for a small message dialog window. When the main view
 * finishes loading, it closes the splash screen through the login service and resolves the
 * analytics service into a field. The menu-bar and toolbar click handlers that have a body each
 * make one TrackEvent call on that field. Each such call passes the main-screen category, an
 * action constant for the command, a value of 1, and either an empty string or a label constant
 * for the variant chosen (flip direction, alignment side, unit, shown or hidden, locked or
 * unlocked, on or off). Because the field is set only on Loaded, those handlers depend on Loaded
 * having run first; the dialog class only builds its markup.
 */
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.ViewModels;
using RenveLor.Wpf.Services;
using System.Windows;
using System.Windows.Controls;

namespace RenveLor.Wpf.Views
{
	/// <summary>
	/// MainView.xaml の相互作用ロジック
	/// </summary>
	public partial class MainView : KeyCapturableView
	{
		/// <summary>
		/// Protected rather than private, so classes derived from MainView can read and set it as
		/// well as this class.
		/// </summary>
		protected MainViewModel mainViewModel;
		/// <summary>
		/// Analytics service shared by every tracking call in this view. It stays null from
		/// construction until MainView_Loaded assigns it, so a click handler that runs before
		/// Loaded would throw NullReferenceException at its TrackEvent call. Any new tracking code
		/// here depends on the same ordering.
		/// </summary>
		private IGoogleAnalyticsService gaService; //GA<--

		/// <summary>
		/// Builds the view only; the splash handling and the analytics field wait for the Loaded
		/// event, so nothing resolved through CDI is available yet when the constructor returns.
		/// </summary>
		public MainView() {
			// InitializeComponent is the WPF-generated method that loads this class's XAML and
			// creates its named elements, which is also how WPF connects event handlers declared
			// in that markup. It has to run before any named element is touched.
			InitializeComponent();
		}

		/// <summary>
		/// By the time WPF raises Loaded, the view is in the element tree and laid out. WPF can
		/// raise Loaded again if the view is removed from and re-added to a tree. In that case both
		/// steps repeat: CloseSplash is called again, and the field is overwritten with whatever
		/// CDI resolves at that moment.
		/// </summary>
		private void MainView_Loaded(object sender, RoutedEventArgs e) {
			// Dismissing the splash here, after the main view has loaded, keeps it on screen while
			// the view is built and first laid out. The login service is used once and no
			// reference is kept. Because this line comes before the analytics resolve, an
			// exception from Resolve<ILoginService> or CloseSplash leaves gaService null, and
			// every later TrackEvent call in this view then fails.
			CDI.Resolve<ILoginService>().CloseSplash();

			//GA Service-->
			gaService = CDI.Resolve<IGoogleAnalyticsService>();
			//ここまで<--
		}

		#region メニューバー

		#region 編集

		// 元に戻す
		private void MenuItemUndo_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main,
				GoogleAnalyticsConsts.GAAction_Undo,
				"",
				1
			);
			//ここまで<--
		}

		// やり直し
		private void MenuItemRedo_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main,
				GoogleAnalyticsConsts.GAAction_Redo,
				"",
				1
			);
			//ここまで<--
		}

		// 切り取り
		private void MenuItemCut_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main,
				GoogleAnalyticsConsts.GAAction_Cut,
				"",
				1
			);
			//ここまで<--
		}

		// コピー
		private void MenuItemCopy_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main,
				GoogleAnalyticsConsts.GAAction_Copy,
				"",
				1
			);
			//ここまで<--
		}

		// 貼り付け
		private void MenuItemPaste_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main,
				GoogleAnalyticsConsts.GAAction_Paste,
				"",
				1
			);
			//ここまで<--
		}

		// ページに合せて拡大/縮小
		private void MenuItemFillPage_Click(object sender, RoutedEventArgs e) {
			//未対応
		}

		// すべて選択
		private void MenuItemSelectAll_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main,
				GoogleAnalyticsConsts.GAAction_SelectAll,
				"",
				1
			);
			//ここまで<--
		}

		// すべて選択解除
		private void MenuItemClearSelection_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main,
				GoogleAnalyticsConsts.GAAction_ClearSelection,
				"",
				1
			);
			//ここまで<--
		}

		// サイズ
		private void MenuItemResize_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main,
				GoogleAnalyticsConsts.GAAction_Resize,
				"",
				1
			);
			//ここまで<--
		}

		// 左右反転
		private void MenuItemFlipHorizontal_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Flip,
				GoogleAnalyticsConsts.GALabel_Horizontal,
				1
			);
			//ここまで<--
		}

		// 上下反転
		private void MenuItemFlipVertical_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Flip,
				GoogleAnalyticsConsts.GALabel_Vertical,
				1
			);
			//ここまで<--
		}

		#endregion

		#region オブジェクト

		// 上に揃える
		private void MenuItemAlignTop_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Align,
				GoogleAnalyticsConsts.GALabel_Top,
				1
			);
			//ここまで<--
		}

		// 中央に揃える
		private void MenuItemAlignMiddle_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Align,
				GoogleAnalyticsConsts.GALabel_Middle,
				1
			);
			//ここまで<--
		}

		// 下に揃える
		private void MenuItemAlignBottom_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Align,
				GoogleAnalyticsConsts.GALabel_Bottom,
				1
			);
			//ここまで<--
		}

		// 左に揃える
		private void MenuItemAlignLeft_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Align,
				GoogleAnalyticsConsts.GALabel_Left,
				1
			);
			//ここまで<--
		}

		// 左右中央に揃える
		private void MenuItemAlignCenter_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Align,
				GoogleAnalyticsConsts.GALabel_Center,
				1
			);
			//ここまで<--
		}

		// 右に揃える
		private void MenuItemAlignRight_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Align,
				GoogleAnalyticsConsts.GALabel_Right,
				1
			);
			//ここまで<--
		}

		// 水平方向に整列
		private void MenuItemDistributeHorizontal_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Distribute_Objects,
				GoogleAnalyticsConsts.GALabel_Distribute_Horizontal,
				1
			);
			//ここまで<--
		}

		// 垂直方向に整列
		private void MenuItemDistributeVertical_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Distribute_Objects,
				GoogleAnalyticsConsts.GALabel_Distribute_Vertical,
				1
			);
			//ここまで<--
		}

		// オーバーラップ - 重ね合わせ
		private void MenuItemOverlapWeld_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Overlap,
				GoogleAnalyticsConsts.GALabel_Weld,
				1
			);
			//ここまで<--
		}

		// オーバーラップ - 重なり合った部分に線を引く
		private void MenuItemOverlapDivide_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Overlap,
				GoogleAnalyticsConsts.GALabel_Divide,
				1
			);
			//ここまで<--
		}

		// オーバーラップ - 最前面のオブジェクト以外を除  (図形視点)
		private void MenuItemOverlapRemove_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Overlap,
				GoogleAnalyticsConsts.GALabel_RemoveOverlapped,
				1
			);
			//ここまで<--
		}

		// オーバーラップ - 重なり合った部分を取り除く
		private void MenuItemOverlapSubtract_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Overlap,
				GoogleAnalyticsConsts.GALabel_Subtract,
				1
			);
			//ここまで<--
		}

		// オーバーラップ
		private void MenuItemOverlapCrop_Click(object sender, RoutedEventArgs e) {
			//未対応
		}

		// パスをテキストに合わせる
		private void MenuItemPathFitting_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_FitText,
				"",
				1
			);
			//ここまで<--
		}

		// 図形に変換
		private void MenuItemConvertToShape_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_ConvertToPath,
				"",
				1
			);
			//ここまで<--
		}

		// オフセットする
		private void MenuItemOffsetLine_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_OffsetLine,
				"",
				1
			);
			//ここまで<--
		}

		// 抜き枠を作る
		private void MenuItemWeedingBox_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_WeedingBox,
				"",
				1
			);
			//ここまで<--
		}

		// 複製
		private void MenuItemDuplicate_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Duplicate,
				"",
				1
			);
			//ここまで<--
		}

		// 削除
		private void MenuItemDelete_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Delete,
				"",
				1
			);
			//ここまで<--
		}

		// 表示
		private void MenuItemShow_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Eye,
				GoogleAnalyticsConsts.GALabel_Show,
				1
			);
			//ここまで<--
		}

		// 非表示
		private void MenuItemHide_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Eye,
				GoogleAnalyticsConsts.GALabel_Hide,
				1
			);
			//ここまで<--
		}

		// 錠
		private void MenuItemLock_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Lock,
				GoogleAnalyticsConsts.GALabel_Lock,
				1
			);
			//ここまで<--
		}

		// すべての錠を解除
		private void MenuItemUnlockAll_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Lock,
				GoogleAnalyticsConsts.GALabel_Unlock,
				1
			);
			//ここまで<--
		}

		// グループ化
		private void MenuItemGroup_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Group_Ungroup,
				GoogleAnalyticsConsts.GALabel_Group,
				1
			);
			//ここまで<--
		}

		// グループを解除
		private void MenuItemUngroup_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Group_Ungroup,
				GoogleAnalyticsConsts.GALabel_Ungroup,
				1
			);
			//ここまで<--
		}

		// 最前面へ
		private void MenuItemBringToFront_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Arrange,
				GoogleAnalyticsConsts.GALabel_BringToFront,
				1
			);
			//ここまで<--
		}

		// 前面へ
		private void MenuItemBringForward_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Arrange,
				GoogleAnalyticsConsts.GALabel_BringForward,
				1
			);
			//ここまで<--
		}


		// 背面へ
		private void MenuItemSendBackward_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Arrange,
				GoogleAnalyticsConsts.GALabel_SendBackward,
				1
			);
			//ここまで<--
		}

		// 最背面へ
		private void MenuItemSendToBack_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Arrange,
				GoogleAnalyticsConsts.GALabel_SendToBack,
				1
			);
			//ここまで<--
		}

		#endregion

		#region 表示

		// 用紙に合わせる
		private void MenuItemZoomFit_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_ZoomFit,
				"",
				1
			);
			//ここまで<--
		}

		// 選択項目に合わせる
		private void MenuItemZoomFitToSelection_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_ZoomFitSelection,
				"",
				1
			);
			//ここまで<--
		}

		// 内容全体に合わせる
		private void MenuItemZoomFitToAllContent_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_ZoomFitAll,
				"",
				1
			);
			//ここまで<--
		}

		// 25%
		private void MenuItemZoom25Percent_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Zoom25Percent,
				"",
				1
			);
			//ここまで<--
		}

		// 50%
		private void MenuItemZoom50Percent_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Zoom50Percent,
				"",
				1
			);
			//ここまで<--
		}

		// 100%
		private void MenuItemZoom100Percent_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Zoom100Percent,
				"",
				1
			);
			//ここまで<--
		}

		// 200%
		private void MenuItemZoom200Percent_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Zoom200Percent,
				"",
				1
			);
			//ここまで<--
		}

		// 400%
		private void MenuItemZoom400Percent_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Zoom400Percent,
				"",
				1
			);
			//ここまで<--
		}

		// 拡大
		private void MenuItemZoomIn_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_ZoomIn,
				"",
				1
			);
			//ここまで<--
		}

		// 縮小
		private void MenuItemZoomOut_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_ZoomOut,
				"",
				1
			);
			//ここまで<--
		}

		// 単位 - mm
		private void MenuItemUnitMM_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Unit,
				GoogleAnalyticsConsts.GALabel_mm,
				1
			);
			//ここまで<--
		}

		// 単位 - inch
		private void MenuItemUnitInch_Click(object sender, RoutedEventArgs e) {
			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_Unit,
				GoogleAnalyticsConsts.GALabel_inch,
				1
			);
			//ここまで<--
		}

		// グリッドに吸着
		private void MenuItemSnapToGrid_Click(object sender, RoutedEventArgs e) {
			// Unlike the other handlers, this one reads the clicked item to choose a label. The
			// cast requires the handler to be attached only to MenuItem sources; any other sender
			// throws InvalidCastException before anything is tracked. The label is the inverse of
			// IsChecked as read at this moment: true sends GALabel_OFF and false sends GALabel_ON.
			// A change to when IsChecked updates relative to Click would therefore flip which
			// label is sent.
			var item = (MenuItem)sender;

			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_SnapToGrid,
				item.IsChecked ? GoogleAnalyticsConsts.GALabel_OFF : GoogleAnalyticsConsts.GALabel_ON,
				1
			);
			//ここまで<--
		}

		#endregion

		#endregion

		#region ツールバー

		#region 用紙

		//用紙編集
		private void ContentsCatalogToggleButton_Click(object sender, RoutedEventArgs e) {

			//GA-->
			gaService.TrackEvent(
				GoogleAnalyticsConsts.GACategory_PC_Main, 
				GoogleAnalyticsConsts.GAAction_CanvasProject,
				"",
				1
			);
			//ここまで<--

		}

		#endregion

		#endregion
	}
	/// <summary>
	/// MessageDialogView.xaml の相互作用ロジック
	/// </summary>
	public partial class MessageDialogView : Window
	{
		/// <summary>
		/// A separate Window class declared in the same file. Its only logic is this constructor,
		/// and it holds no analytics or view-model field, so none of MainView's Loaded ordering
		/// applies to it.
		/// </summary>
		public MessageDialogView() {
			// Follows the same generated InitializeComponent pattern as MainView: it loads the
			// dialog's XAML and creates its named elements. It must run before the window is shown
			// or any of those elements are used.
			InitializeComponent();
		}
	}
}
