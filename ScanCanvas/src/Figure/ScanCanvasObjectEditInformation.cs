/*
 * Carries the per-object permissions and metadata that govern how a canvas object may be edited:
 * identifiers, commercial and device edit rights, purchase state, flip, scaling range, aspect
 * lock, minimum version, license brand, and the combine, group, weld, effect and color-shuffle
 * flags. Init yields the default values and Clone copies every field into a fresh object.
 */
using System;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// The defaults allow every operation, mark the object free and limit scaling to 90–120, so a
    /// fresh instance restricts nothing but its scale range. Any field meant to restrict must be
    /// set explicitly.
    /// </summary>
    public class ScanCanvasObjectEditInformation
    {
        /// <summary>
        /// データのUUID
        /// </summary>
        public string DataUUID = string.Empty;

        /// <summary>
        /// データの短縮名
        /// </summary>
        public string ShortName = string.Empty;

        /// <summary>
        /// 商用利用可能である
        /// </summary>
        public bool CanUseCommercial = true;

        /// <summary>
        /// カッティングマシンで編集可能である
        /// </summary>
        public bool CanEditOnMachine = true;

        /// <summary>
        /// PCで編集可能である
        /// </summary>
        public bool CanEditOnArtspira = true;

        /// <summary>
        /// 購入したかどうか
        /// </summary>
        public AvailabilityStatus AvailabilityStatus = AvailabilityStatus.Free;

        /// <summary>
        /// 反転が可能である
        /// </summary>
        public bool CanFlip = true;

        /// <summary>
        /// キャラクターを含んでいるか
        /// </summary>
        public bool HasCharactor = false;

        /// <summary>
        /// スケール可能範囲（最大値）
        /// </summary>
        public int ScaleRateMax = 120;

        /// <summary>
        /// スケール可能範囲（最小値）
        /// </summary>
        public int ScaleRateMin = 90;

        /// <summary>
        /// 縦横比を保つ
        /// </summary>
        public bool KeepAspectRatio = false;

        /// <summary>
        /// 最小利用可能バージョン
        /// </summary>
        public string MinimumAvailableVersion = String.Empty;

        /// <summary>
        /// 柄の解説ページのurl
        /// </summary>
        public string PatternUrl = string.Empty;

        /// <summary>
        /// ライセンス対象ブランド
        /// </summary>
        public LicenseType LicenseType = LicenseType.Unknown;

        //以降DataAPIのモデルを元にした情報

        /// <summary>
        /// 組み合わせが可能か
        /// </summary>
        public bool CanCombination = true;

        /// <summary>
        /// グループ化が可能か
        /// </summary>
        public bool CanGrouping = true;

        /// <summary>
        /// 溶接が可能か
        /// </summary>
        public bool CanWelding = true;

        /// <summary>
        /// 効果が適用可能か
        /// </summary>
        public bool CanEffect = true;

        /// <summary>
        /// 配色おまかせが可能か
        /// </summary>
        public bool CanColorShuffle = true;

        /// <summary>
        /// 編集情報を初期化します。
        /// </summary>
        public static ScanCanvasObjectEditInformation Init()
        {
            // Each call returns a new instance, so callers never share one defaults object.
            return new ScanCanvasObjectEditInformation();
        }

        /// <summary>
        /// The copy goes field by field. Because every field is a string, bool, int or enum, the
        /// clone and the source can be changed independently. A field added to the class must also
        /// be added here, or clones get its default instead of the source value.
        /// </summary>
        public ScanCanvasObjectEditInformation Clone()
        {
            return new ScanCanvasObjectEditInformation()
            {
                DataUUID = DataUUID,
                ShortName = ShortName,
                CanUseCommercial = CanUseCommercial,
                CanEditOnMachine = CanEditOnMachine,
                CanEditOnArtspira = CanEditOnArtspira,
                AvailabilityStatus = AvailabilityStatus,
                CanFlip = CanFlip,
                HasCharactor = HasCharactor,
                ScaleRateMax = ScaleRateMax,
                ScaleRateMin = ScaleRateMin,
                KeepAspectRatio = KeepAspectRatio,
                MinimumAvailableVersion = MinimumAvailableVersion,
                PatternUrl = PatternUrl,
                LicenseType = LicenseType,
                CanCombination = CanCombination, 
                CanGrouping = CanGrouping, 
                CanWelding = CanWelding, 
                CanEffect = CanEffect, 
                CanColorShuffle = CanColorShuffle, 
            };
        }
    }
}
