/*
 * Exposes one sticker template to bindable views. It reads the stored image, text-box layout and
 * font color from StickerTemplateData, and holds editable text, font family and font style. Text
 * width and baseline are measured through IFontService on every read, using the current text, font
 * and a FontSize derived from the text-box height. The offsets and stretch are computed from those
 * measurements. The setters for Text, FontFamily and FontStyle raise change notifications for each
 * computed property that depends on them, so bound views read them again.
 */
using RenveLor.Core.Models.Sticker;
using RenveLor.Resources.Strings;
using MvvmCross.ViewModels;
using System;
using System.Linq;
using CoreServices = RenveLor.Core.Services;

namespace RenveLor.Core.DisplayObjects.Sticker
{
    public class StickerTemplateDisplayObject : MvxNotifyPropertyChanged
    {
        //----- StickerTemplateConfigXml含む -----
        private StickerTemplateData Data;

        /// <param name="line">CraftDesigner形式のStickerTemplate.config文字列</param>
        public StickerTemplateDisplayObject(string line) : this(new StickerTemplateData(line))
        {
        }

        public StickerTemplateDisplayObject(StickerTemplateData data)
        {
            // Order matters: fontService must be set before the font lookup, and fontFamily must
            // be set before its typeface list is used to choose the default style. The font fields
            // are assigned directly, so no font notifications fire during construction.
            this.Data = data;
            this.Text = this.Data.Deftext;
            this.fontService = Models.CDI.Resolve<CoreServices.IFontService>();
            this.fontFamily = this.fontService.GetFontDisplayInfo(this.Data.Font);
            this.fontStyle = this.fontService.GetDefaultFontTypeface(this.FontFamily.FontTypefaceInfoList);
        }

        public StickerTemplateDisplayObject Clone()
        {
            // The copy is rebuilt from the same template data, so it starts again with the default
            // text and default font. Edits, font changes and selection on this instance are not
            // carried over.
            return new StickerTemplateDisplayObject(this.Data);
        }

        /// <summary>
        /// テンプレートの種類で比較。Filenameで判定
        /// </summary>
        public bool Equals(StickerTemplateDisplayObject template)
        {
            // This is an overload, not an override of Equals(object). Two objects match when their
            // template Filename values are equal, and GetHashCode uses the same Filename so the
            // two stay consistent.
            return this.Data.Filename == template.Data.Filename;
        }

        public override int GetHashCode()
        {
            return this.Data.Filename.GetHashCode();
        }

        //----- 画像データ -----
        public string ImageData
        {
            get { return this.Data.ImageData; }
        }
        public string FontColor
        {
            get { return this.Data.Fontcolor; }
        }

        //----- カテゴリ -----
        public StickerCategory Category
        {
            get { return this.Data.Image_category; }
        }

        /// <summary>
        /// 画像の幅[mm]
        /// </summary>
        public double ImageWidth {
            get { return this.Data.Image_width; }
        }
        /// <summary>
        /// 画像の高さ[mm]
        /// </summary>
        public double ImageHeight
        {
            get { return this.Data.Image_height; }
        }
        /// <summary>
        /// テキスト枠のX位置[mm]
        /// </summary>
        public double TextX {
            get { return this.Data.Text_x; }
        }
        /// <summary>
        /// テキスト枠のY位置[mm]　※テキスト枠上端
        /// </summary>
        public double TextY
        {
            get { return this.Data.Text_y; }
        }
        /// <summary>
        /// テキストの傾斜[度]
        /// </summary>
        public double TextAngle
        {
            get { return this.Data.Text_rotate; }
        }
        /// <summary>
        /// テキスト枠の幅[mm]
        /// </summary>
        public double TextWidth
        {
            get { return this.Data.Text_width; }
        }
        /// <summary>
        /// テキスト枠の高さ[mm]
        /// </summary>
        public double TextHeight
        {
            get { return this.Data.Text_height; }
        }

        public string OutputData
        {
            // A plain settable value that nothing in this class assigns or reads.
            get; set;
        }

        //----- テキスト関連 -----
        /// <summary>
        /// Canvas上でのテキスト描画位置X[mm]
        /// </summary>
        public double TextOffsetX
        {
            get
            {
                // Half the measured width, negated, so the text is centred on its anchor. For
                // example, a measured width of 40 gives -20.
                return -this.TextActualWidth / 2.0;
            }
        }
        /// <summary>
        /// Canvas上でのテキスト描画位置Y[mm]
        /// </summary>
        public double TextOffsetY
        {
            get
            {
                // The negated baseline, so a baseline of 6 gives an offset of -6.
                return -this.TextBaseline;
            }
        }

        /// <summary>
        /// 現在設定されているフォント情報時のテキスト幅[mm]
        /// </summary>
        public double TextActualWidth
        {
            get { return this.getTextActualWidth(); }
        }
        /// <summary>
        /// 現在設定されているフォント情報時のテキストのベースライン[mm]
        /// </summary>
        public double TextBaseline
        {
            get { return this.getTextBaseline(); }
        }

        /// <summary>
        /// Box width divided by the larger of the box width and the measured width. With a box
        /// width of 30, a measured width of 20 gives 1, so narrower text is never widened. A
        /// measured width of 40 gives 0.75.
        /// </summary>
        public double TextStretch { get { return this.TextWidth / Math.Max(this.TextWidth, this.TextActualWidth); } }

        CoreServices.IFontService fontService;
        private double getTextActualWidth()
        {
            // Calls the font service on every read with the current Text, FontFamily, FontStyle
            // and FontSize. Nothing is cached.
            return this.fontService.GetTextActualWidth(text: this.Text, fontFamily: this.FontFamily, fontStyle: this.FontStyle, fontSize: this.FontSize);
        }
        private double getTextBaseline()
        {
            // The baseline depends only on font family and size, not on the text or the style.
            return this.fontService.GetTextBaseline(this.FontFamily, this.FontSize);
        }

        /// <summary>
        /// フォントサイズ[mm]
        /// </summary>
        public double FontSize
        {
            // Derived from the text-box height, so a TextHeight of 9 gives a FontSize of 12.
            get { return this.TextHeight * 4.0 / 3.0; }
        }

        private string text;
        /// <summary>
        /// テキスト文字列
        /// </summary>
        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                // There is no equality check, so every assignment raises notifications.
                // TextOffsetY is left out because the baseline does not depend on the text.
                this.text = value;
                this.RaisePropertyChanged(() => this.Text);
                this.RaisePropertyChanged(() => this.TextActualWidth);
                this.RaisePropertyChanged(() => this.TextOffsetX);
                this.RaisePropertyChanged(() => this.TextStretch);
            }
        }

        private CoreServices.FontDisplayInfo fontFamily;
        /// <summary>
        /// フォント情報
        /// </summary>
        public CoreServices.FontDisplayInfo FontFamily
        {
            get { return this.fontFamily; }
            set
            {
                this.fontFamily = value;
                this.RaisePropertyChanged(() => this.FontFamily);
                this.RaisePropertyChanged(() => this.TextActualWidth);
                this.RaisePropertyChanged(() => this.TextOffsetX);
                // Unlike the Text and FontStyle setters, this one also notifies TextOffsetY,
                // because the baseline is measured from the font family.
                this.RaisePropertyChanged(() => this.TextOffsetY);
                this.RaisePropertyChanged(() => this.TextStretch);
            }
        }

        private CoreServices.FontTypefaceInfo fontStyle;
        /// <summary>
        /// フォントのスタイル（太字など）
        /// </summary>
        public CoreServices.FontTypefaceInfo FontStyle {
            get { return this.fontStyle; }
            set {
                // FontStyle is not passed to GetTextBaseline, so TextOffsetY is not notified here.
                this.fontStyle = value;
                this.RaisePropertyChanged(() => this.FontStyle);
                this.RaisePropertyChanged(() => this.TextActualWidth);
                this.RaisePropertyChanged(() => this.TextOffsetX);
                this.RaisePropertyChanged(() => this.TextStretch);
            }
        }

        private bool isSelected;
        /// <summary>
        /// 選択されたかどうか
        /// </summary>
        public bool IsSelected {
            get { return this.isSelected; }
            set
            {
                // Notifies only when the value actually changes.
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    this.RaisePropertyChanged(() => this.IsSelected);
                }
            }
        }

        public string GetTemplateFileName() {
            return Data.Filename;
        }
    }
}
