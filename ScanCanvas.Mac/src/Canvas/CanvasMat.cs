/*
 * Keeps a per-type table of mat image files and margins and applies the chosen entry to the back
 * view of a canvas. AddMat fills the table and converts margins to SC units on entry.
 * GetMatBackSize adds a type's margins to the mat size from CanvasSizeInfo, or adds the defaults
 * when the type has no entry. CreateMat looks up the resolved type, falling back to the
 * Mat_A4_Print entry, pushes the margins into the SCLBackView and rebuilds its PDF document with
 * or without the mat file. Setting Visible reruns CreateMat with the current Type, so a visibility
 * change rebuilds the document at once.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using CoreImage;
using Foundation;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// Holds no view of its own; it reaches the view only through mBack.Container, which must be an
    /// SCLBackView for CreateMat to have any effect.
    /// </summary>
    public class CanvasMat
    {
        /// <summary>
        /// mat位置
        /// </summary>
        public CanvasMatType Type { get; private set; }

        /// <summary>
        /// Starts true in the constructor; CreateMat reads it to choose between the mat file and no
        /// file.
        /// </summary>
        private bool mVisible;
        public bool Visible
        {
            get
            {
                return mVisible;
            }
            set
            {
                mVisible = value;
                // Rebuilds even when the value is unchanged, so assigning the same value still
                // recreates the PDF document.
                CreateMat(Type);
            }
        }

        /// <summary>
        /// Supplies the container view, the owner and the colour target used by CreateMat.
        /// </summary>
        private CanvasBack mBack;

        /// <summary>
        /// マットコントロールのコンフィグ情報
        /// </summary>
        private class CanvasMatConfig
        {
            /// <summary>
            /// マット画像のファイル名
            /// </summary>
            internal string Filename { get; }

            /// <summary>
            /// 横の余白
            /// </summary>
            internal double MarginX { get; }

            /// <summary>
            /// 縦の余白
            /// </summary>
            internal double MarginY { get; }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="filename"></param>
            /// <param name="marginX"></param>
            /// <param name="marginY"></param>
            internal CanvasMatConfig(string filename, double marginX, double marginY)
            {
                Filename = filename;
                MarginX = marginX;
                MarginY = marginY;
            }
        }

        /// <summary>
        /// マットコントロールのコンフィグ情報を取得する
        /// </summary>
        private Dictionary<CanvasMatType, CanvasMatConfig> canvasMatConfig = new Dictionary<CanvasMatType, CanvasMatConfig>();

        /// <summary>
        /// 横の余白のデフォルト値を返す
        /// </summary>
        public static double MAT_MARGIN_X
        {
            get
            {
                // Recomputed on every read by converting 41.5 mm through UnitConverter, so the
                // result is already in SC units.
                return UnitConverter.MMToSC(41.5);
            }
        }

        /// <summary>
        /// 縦の余白のデフォルト値を返す
        /// </summary>
        public static double MAT_MARGIN_Y
        {
            get
            {
                // Same as MAT_MARGIN_X: 111 mm converted to SC units on each read.
                return UnitConverter.MMToSC(111);
            }
        }

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="back"></param>
        public CanvasMat(CanvasBack back)
        {
            mBack = back;
            mVisible = true;
        }

        /// <summary>
        /// マット画像の追加
        /// </summary>
        /// <param name="type">マットタイプ</param>
        /// <param name="filename">マット画像のファイル名</param>
        /// <param name="resourceName">リソースアセンブリ名</param>
        public void AddMat(CanvasMatType type, string filename, string resourceName)
        {
            // The default margins are already SC values, so they are passed with Unit.SC.
            AddMat(type, filename, resourceName, MAT_MARGIN_X, MAT_MARGIN_Y, UnitConverter.Unit.SC);
        }

        /// <summary>
        /// マット画像の追加
        /// </summary>
        /// <param name="type">マットタイプ</param>
        /// <param name="filename">マット画像のファイル名</param>
        /// <param name="resourceName">リソースアセンブリ名</param>
        /// <param name="marginX">横の余白</param>
        /// <param name="marginY">縦の余白</param>
        /// <param name="unit">余白指定時の単位</param>
        /// <param name="uriKind">ファイルディレクトリ</param>
        public void AddMat(CanvasMatType type, string filename, string resourceName, double marginX, double marginY, UnitConverter.Unit unit, UriKind uriKind= UriKind.Relative)
        {
            // A second AddMat for the same type replaces the earlier entry, where a plain
            // Dictionary.Add would throw.
            if (canvasMatConfig.ContainsKey(type))
            {
                canvasMatConfig.Remove(type);
            }
            // Margins are stored in SC units, converted here from the caller's unit, so every
            // later reader works in SC.
            canvasMatConfig.Add(type, new CanvasMatConfig(filename, UnitConverter.ToSC(marginX, unit), UnitConverter.ToSC(marginY, unit)));
        }

        /// <summary>
        /// マット個体設定の有無
        /// </summary>
        /// <param name="type">マットタイプ</param>
        public bool ContainsMatConfig(CanvasMatType type)
        {
            return canvasMatConfig.ContainsKey(type);
        }

        /// <summary>
        /// 指定のマット構成時に必要な画用紙サイズをSC単位で取得
        /// </summary>
        /// <returns>紙サイズ（SC単位）</returns>
        public DoubleSize GetMatBackSize(CanvasMatType type, ICanvasBack back)
        {
            DoubleSize size = CanvasSizeInfo.GetMatSize(type, back);
            // A zero width or height is returned unchanged and gets no margins; the product test
            // catches either side being zero.
            if (size.W * size.H == 0.0)
                return size;

            CanvasMatConfig config;
            // A type with no AddMat entry gets the default margins. For example, a 100 × 200 SC
            // mat with configured margins 10 and 20 becomes 110 × 220.
            if (canvasMatConfig.TryGetValue(type, out config))
            {
                size.W += config.MarginX;
                size.H += config.MarginY;
            }
            else
            {
                size.W += MAT_MARGIN_X;
                size.H += MAT_MARGIN_Y;
            }
            return size;
        }

        /// <summary>
        /// マット生成
        /// </summary>
        public void CreateMat(CanvasMatType type)
        {
            // Type is stored before the container check, so a later Visible change reuses it even
            // when this call returns early.
            Type = type;
            SCLBackView back = mBack.Container as SCLBackView;
            if (back == null)
                return;

            // The lookup key comes from CanvasSizeInfo and may differ from Type. An unknown key
            // falls back to the Mat_A4_Print entry, and the dictionary indexer throws
            // KeyNotFoundException if that entry was never added.
            var matType = CanvasSizeInfo.GetMatType(Type, mBack);
            CanvasMatConfig config;
            if (!canvasMatConfig.TryGetValue(matType, out config))
                config = canvasMatConfig[CanvasMatType.Mat_A4_Print];

            // Margins are applied even when no mat image will be shown.
            back.MatMargin = new DoubleSize(config.MarginX, config.MarginY);

            // マットパターンのパス取得
            if (Type == CanvasMatType.None || !mVisible)
            {
                // A null file name builds the document without a mat image; this happens for type
                // None or while hidden.
                back.CreatePDFDocument(null, mBack.Owner);
            }
            else
            {
                back.CreatePDFDocument(config.Filename, mBack.Owner);
            }
            // For a Color mat the back takes the colour of the owner's canvas root; that root must
            // implement IPanelWrapper or the cast throws.
            if (type == CanvasMatType.Color)
            {
                mBack.Color = ((IPanelWrapper)mBack.Owner.CanvasRoot).Color;
            }
        }
    }
}
