using System.Linq.Expressions;
using MvvmCross.ViewModels;

namespace RenveLor.Core.DisplayObjects
{
    /// <summary>
    /// 画像付きテキスト表示オブジェクト
    /// </summary>
    public class ImageTextDisplayObject : MvxNotifyPropertyChanged
    {
        #region Property

        /// <summary>
        /// 名称
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// アイコンパス
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// ツールチップ内容
        /// </summary>
        public string ToolTip { get; set; }

        /// <summary>
        /// バッジアイコンのパス
        /// </summary>
        public string BadgeIcon { get; set; }

        /// <summary>
        /// バッジ表示のフラグ
        /// </summary>
        public bool BadgeVisible { get; set; }

        /// <summary>
        /// ツールチップのタイトル
        /// </summary>
        public string ToolTipTitle { get; set; }

        /// <summary>
        /// 操作実行のActionを指定
        /// </summary>
        /// <remarks>
        /// コマンドいらず！
        /// </remarks>
        public Action PressedAction { get; set; }

        /// <summary>
        /// Starts enabled, so items are usable unless a caller turns them off.
        /// </summary>
        private bool isItemEnabled = true;

        /// <summary>
        /// 項目の使用可否
        /// </summary>
        public bool IsItemEnabled
        {
            get
            {
                return isItemEnabled;
            }
            set
            {
                // Raises the change only on a real change; the other properties here raise
                // nothing, so they must be set before binding.
                if (value != isItemEnabled)
                {
                    isItemEnabled = value;
                    RaisePropertyChanged(() => IsItemEnabled);
                }
            }
        }

        /// <summary>
        /// カスタマイズできるツールチップのフラグ
        /// </summary>
        public bool IsCustomizeToolTip { get; set; }

        /// <summary>
        /// 標準ツールチップのフラグ
        /// </summary>
        public bool IsStandardToolTip => !IsCustomizeToolTip;
        #endregion
    }
}
