using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// Holds one mat config per CanvasMatType and shows the chosen mat's artwork (a XAML element
    /// of the application) on its own canvas just behind the back canvas. That canvas follows the
    /// figure canvas in size and scale, so the mat is placed in canvas coordinates around the
    /// sheet, half of each margin on either side.
    /// </summary>
    internal class CanvasMat
    {
        /// <summary>
        /// マットコントロールのコンフィグ情報
        /// </summary>
        private class CanvasMatConfig
        {
            internal Uri Source { get; }
            internal double MarginX { get; }
            internal double MarginY { get; }

            internal CanvasMatConfig(Uri source, double marginX, double marginY)
            {
                Source = source;
                MarginX = marginX;
                MarginY = marginY;
            }
        }

        private readonly Dictionary<CanvasMatType, CanvasMatConfig> mConfigs = new Dictionary<CanvasMatType, CanvasMatConfig>();
        private readonly CanvasBack mBack;
        private bool mVisible = true;

        /// <summary>
        /// 横の余白のデフォルト値(SC)
        /// </summary>
        public static double MAT_MARGIN_X => UnitConverter.MMToSC(41.5);

        /// <summary>
        /// 縦の余白のデフォルト値(SC)
        /// </summary>
        public static double MAT_MARGIN_Y => UnitConverter.MMToSC(111);

        /// <summary>
        /// マットの種類
        /// </summary>
        public CanvasMatType Type { get; private set; }

        /// <summary>
        /// マットを描くキャンバス
        /// </summary>
        public PanelWrapper Canvas { get; }

        /// <summary>
        /// 表示倍率
        /// </summary>
        public double Scale
        {
            get => Canvas.Scale;
            set => Canvas.Scale = value;
        }

        /// <summary>
        /// 表示するか。Setting rebuilds the mat for the current type.
        /// </summary>
        public bool Visible
        {
            get => mVisible;
            set
            {
                mVisible = value;
                CreateMat(Type);
            }
        }

        /// <summary>
        /// The back canvas must already sit in its parent panel.
        /// </summary>
        public CanvasMat(CanvasBack back)
        {
            mBack = back;
            var view = back.Owner.CanvasView.GetContainer<FrameworkElement>();
            var canvas = new System.Windows.Controls.Canvas
            {
                HorizontalAlignment = view.HorizontalAlignment,
                VerticalAlignment = view.VerticalAlignment,
                IsHitTestVisible = false
            };
            canvas.SetBinding(FrameworkElement.WidthProperty, new Binding(nameof(FrameworkElement.ActualWidth)) { Source = view });
            canvas.SetBinding(FrameworkElement.HeightProperty, new Binding(nameof(FrameworkElement.ActualHeight)) { Source = view });
            if (back.Container.Parent is Panel parent)
            {
                parent.Children.Insert(parent.Children.IndexOf(back.Container), canvas);
            }
            Canvas = new PanelWrapper(canvas);
            Canvas.Owner = back.Owner;
        }

        /// <summary>
        /// マット画像の追加。The default margins are used.
        /// </summary>
        public void AddMat(CanvasMatType type, string filename, string resourceName)
        {
            AddMat(type, filename, resourceName, MAT_MARGIN_X, MAT_MARGIN_Y, UnitConverter.Unit.SC, UriKind.Relative);
        }

        /// <summary>
        /// マット画像の追加。filename is the path of the artwork in the application; a second call
        /// for a type replaces its config. The resource name is not needed on this platform.
        /// </summary>
        public void AddMat(CanvasMatType type, string filename, string resourceName, double marginX, double marginY, UnitConverter.Unit unit, UriKind uriKind)
        {
            var source = uriKind == UriKind.Relative && !filename.StartsWith("/") ? new Uri("/" + filename, uriKind) : new Uri(filename, uriKind);
            mConfigs[type] = new CanvasMatConfig(source, UnitConverter.ToSC(marginX, unit), UnitConverter.ToSC(marginY, unit));
        }

        /// <summary>
        /// マット個体設定の有無
        /// </summary>
        public bool ContainsMatConfig(CanvasMatType type)
        {
            return mConfigs.ContainsKey(type);
        }

        /// <summary>
        /// 指定のマット構成時に必要な画用紙サイズ(SC)。A type without a mat size gets no margins;
        /// a type without its own config the default ones.
        /// </summary>
        public DoubleSize GetMatBackSize(CanvasMatType type, ICanvasBack back)
        {
            var size = CanvasSizeInfo.GetMatSize(type, back);
            if (size.W * size.H == 0.0)
            {
                return size;
            }
            if (mConfigs.TryGetValue(type, out var config))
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
        /// マット生成。Nothing is shown for the None type, while hidden, or when the mat type
        /// has no config.
        /// </summary>
        public void CreateMat(CanvasMatType type)
        {
            Type = type;
            var panel = Canvas.Container;
            panel.Children.Clear();

            var matType = CanvasSizeInfo.GetMatType(Type, mBack);
            if (Type == CanvasMatType.None || !mVisible
                || !mConfigs.TryGetValue(matType, out var config))
            {
                return;
            }

            if (Application.LoadComponent(config.Source) is FrameworkElement artwork)
            {
                var size = GetMatBackSize(matType, mBack);
                var box = new Viewbox { Child = artwork, Stretch = System.Windows.Media.Stretch.Fill, Width = size.W, Height = size.H };
                System.Windows.Controls.Canvas.SetLeft(box, -config.MarginX / 2);
                System.Windows.Controls.Canvas.SetTop(box, -config.MarginY / 2);
                panel.Children.Add(box);
            }
        }
    }
}
