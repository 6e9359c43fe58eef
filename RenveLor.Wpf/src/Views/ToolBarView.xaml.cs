/*
 * Fits the font and font-style combo boxes to the toolbar's free width and logs analytics events
 * for several toolbar controls. A size change, or a new selection in either combo box, calls
 * changeComboBoxMaxWidth. That method measures the selected names with measureComboBoxSize and
 * sets each box's MaxWidth, either to its measured width or to a share of the spare width.
 * viewMinWidth is worked out once, on the first SizeChanged, and every later resize reuses it.
 * selectLinePattern is true only while the line-pattern drop-down is open, so only choices made in
 * the open list log an event.
 */
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using RenveLor.Core.ViewModels;
using MvvmCross.Platforms.Wpf.Views;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using View = System.Windows.Controls.Control;

namespace RenveLor.Wpf.Views
{
    /// <summary>ToolBarView.xaml の相互作用ロジック</summary>
    public partial class ToolBarView
    {
        /// <summary>
        /// Built from the font-style combo box's own FontFamily, so style names are measured in the
        /// face they are shown in, not in the font they describe.
        /// </summary>
        private Typeface fontStyleFont;
        private IGoogleAnalyticsService gaService;
        /// <summary>フォント最大初期サイズ</summary>
        private const double fontMaxWidthDefault = 96;
        /// <summary>フォントスタイル最大初期サイズ</summary>
        private const double fontStyleMaxWidthDefault = 64;
        /// <summary>ビュー最小幅</summary>
        private double viewMinWidth;
        /// <summary>オブジェクト作成ツールサイズ</summary>
        private const double shapeObjectsAreaWidth = 403d;
        /// <summary>トグルボタン幅</summary>
        private const double toggleButtonWidth = 20d;
        /// <summary>コンボボックスで選択項目のマージン</summary>
        private const double textMargin = 18d;
        /// <summary>ラインパターンコンボボックスで下段項目を選択したかどうか</summary>
        private bool selectLinePattern = false;

        /// <summary>コンストラクタ</summary>
        public ToolBarView()
        {
            this.InitializeComponent();
            this.fontStyleFont = new Typeface(this.comboBoxFontStyle.FontFamily.Source);
            // Resolved once here and shared by all the click handlers below.
            this.gaService = CDI.Resolve<IGoogleAnalyticsService>();
        }

        /// <summary>サイズ変更時</summary>
        private void ToolBarView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // ビュー最小幅
            if (this.viewMinWidth == 0)
            {
                // Runs only while the value is still zero, so it is fixed at the first layout.
                // Example: main window 1280 wide and view 1200 wide gives 1024 - 80 / 2 = 984.
                this.viewMinWidth = 1024d - (Application.Current.MainWindow.Width - ActualWidth) / 2;
            }
            this.changeComboBoxMaxWidth();
        }

        /// <summary>
        /// コンボボックスのサイズ調整
        /// </summary>
        private void changeComboBoxMaxWidth()
        {
            // 使用できる幅
            double useableWidth = 0;
            // The width the rest of the toolbar needs. If imageFill is collapsed, the shape-object
            // tools are not counted, for example 984 - 403 = 581.
            var remainingWidth = this.viewMinWidth;
            if (this.imageFill.Visibility == Visibility.Collapsed)
            {
                remainingWidth -= shapeObjectsAreaWidth;
            }
            // Useable width is the overflow past that need, for example 700 - 581 = 119. If the
            // view is narrower, it stays 0 and the boxes get only their default shares.
            if (this.ActualWidth > remainingWidth)
            {
                useableWidth = this.ActualWidth - remainingWidth;
            }

            var fontMaxWidth = fontMaxWidthDefault;
            var fontStyleMaxWidth = fontStyleMaxWidthDefault;
            // If either selection is missing or of another type, the defaults of 96 and 64 stand
            // in for the measured widths.
            if (this.comboBoxFont.SelectedItem is FontDisplayInfo &&
                this.comboBoxFontStyle.SelectedItem is FontTypefaceInfo) {
                var font = (FontDisplayInfo)this.comboBoxFont.SelectedItem;
                var fontStyle = (FontTypefaceInfo)this.comboBoxFontStyle.SelectedItem;

                // 選択中のフォントの最大サイズ取得
                var selectTypehFace = new Typeface((FontFamily)font.FontFamily, (FontStyle)fontStyle.FontStyle, (FontWeight)fontStyle.FontWeight, FontStretches.Normal);
                // The font name is measured in the selected font's own family, style and weight,
                // so wide or bold faces get a wider box.
                fontMaxWidth = this.measureComboBoxSize(font.DisplayName, selectTypehFace);

                // 選択中のフォントスタイルの最大サイズ取得
                fontStyleMaxWidth = this.measureComboBoxSize(fontStyle.DisplayName, this.fontStyleFont);
            }

            // 表示に必要なサイズが使用できる幅に収まってる場合
            if (fontMaxWidth + fontStyleMaxWidth <= useableWidth + fontMaxWidthDefault + fontStyleMaxWidthDefault)
            {
                // Reached when both measured widths fit inside the default total of 96 + 64 = 160
                // plus the useable width, for example 279 when useable is 119. Each box then gets
                // exactly its measured width.
                this.comboBoxFont.MaxWidth = fontMaxWidth;
                this.comboBoxFontStyle.MaxWidth = fontStyleMaxWidth;
            }
            else
            {
                // フォントの初期値からどのくらいはみ出しているか
                var fontExcess = fontMaxWidthDefault + useableWidth / 5 * 3;
                // フォントスタイルの初期値からどのくらいはみ出しているか
                var fontStyleExcess = fontStyleMaxWidthDefault + useableWidth / 5 * 2;

                // フォントが幅の制限内だった場合
                if (fontMaxWidth < fontExcess)
                {
                    // フォントスタイル制限額を調整
                    this.comboBoxFont.MaxWidth = fontMaxWidth;
                    // In the overflow case the spare width is split 3/5 to the font box and 2/5 to
                    // the style box. Example: with useable 100, the shares are 96 + 60 = 156 and
                    // 64 + 40 = 104. A font measuring 130 keeps 130, and the style box gets 104 +
                    // 26 = 130.
                    this.comboBoxFontStyle.MaxWidth = fontStyleExcess + (fontExcess - fontMaxWidth);
                }
                // フォントスタイルが幅の制限内だった場合
                else if (fontStyleMaxWidth < fontStyleExcess)
                {
                    // フォント制限額を調整
                    this.comboBoxFont.MaxWidth = fontExcess + (fontStyleExcess - fontStyleMaxWidth);
                    // The mirror case: the style name fits its share, so its unused share goes to
                    // the font box.
                    this.comboBoxFontStyle.MaxWidth = fontStyleMaxWidth;
                }
                else
                {
                    // Neither name fits its share, so both boxes are capped at their shares and
                    // the text is cut short.
                    this.comboBoxFont.MaxWidth = fontExcess;
                    this.comboBoxFontStyle.MaxWidth = fontStyleExcess;
                }
            }
        }

        /// <summary>
        /// コンボボックスの選択アイテムの横幅を計測する
        /// </summary>
        /// <param name="target">ターゲット</param>
        /// <param name="typeface">計測する文字の情報</param>
        private double measureComboBoxSize(string target,Typeface typeface)
        {
            // The text is laid out at an em size of textMargin (18) with pixelsPerDip 1.
            var formattedText = new FormattedText(target, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                typeface, textMargin, Brushes.Black, 1);

            // Adds room for the drop-down toggle and the item margin. Example: text 60 wide gives
            // 60 + 20 + 18 = 98.
            return formattedText.WidthIncludingTrailingWhitespace + toggleButtonWidth + textMargin;
        }

        /// <summary>
        /// A new font changes the measured width, so the MaxWidths are recomputed.
        /// </summary>
        private void comboBoxFont_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.changeComboBoxMaxWidth();
        }

        /// <summary>
        /// A new style changes both the typeface and the style name, so the MaxWidths are
        /// recomputed.
        /// </summary>
        private void comboBoxFontStyle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.changeComboBoxMaxWidth();
        }

        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            // Only logs an analytics event; this handler does nothing else.
            this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_Undo, "", 1);
        }

        private void ButtonRedo_Click(object sender, RoutedEventArgs e)
        {
            this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_Redo, "", 1);
        }

        private void RadioButtonSelect_Click(object sender, RoutedEventArgs e)
        {
            this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_Select, "", 1);
        }

        private void RadioButtonHand_Click(object sender, RoutedEventArgs e)
        {
            this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_HandTool, "", 1);
        }

        private void ComboBoxLinePattern_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only changes made while the drop-down is open are logged, so selections set while it
            // is closed, for example by binding, are not counted.
            if (this.selectLinePattern) 
            { 
                this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_LineDashPattern, "", 1);
            }
        }

        private void ComboBoxLinePattern_DropDownOpened(object sender, EventArgs e)
        {
            // Set on open and cleared on close, so that the SelectionChanged raised between the
            // two is logged.
            this.selectLinePattern = true;
        }

        private void ComboBoxLinePattern_DropDownClosed(object sender, EventArgs e)
        {
            this.selectLinePattern = false;
        }

        private void ButtonExport_Click(object sender, RoutedEventArgs e)
        {
            // Only logs the export event; this handler does nothing else.
            this.gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_Export, "", 1);
        }

        /// <summary>
        /// Any value other than the current OutlineStatus runs the action it names, so None does.
        /// </summary>
        private void ButtonOutline_Click(object sender, RoutedEventArgs e)
        {
            ((ToolBarViewModel)this.DataContext).OutlineStatus = ToolBarViewModel.functionShouldExecute.None;
        }
    }
}
