using System;

namespace ScanCanvas.InputDevices
{
    /// <summary>
    /// マウスホイール1目盛りごとに倍率を一定の割合で変えるズームです。
    /// </summary>
    public class MouseWheelZoomScale
    {
        /// <summary>
        /// ホイール1目盛りの回転量です。
        /// </summary>
        public const int WHEEL_DELTA = 120;

        /// <param name="rate">1目盛りで倍率を変える割合(0.15で15%)</param>
        public MouseWheelZoomScale(double rate)
        {
            Rate = rate;
        }

        /// <summary>
        /// 1目盛りで倍率を変える割合を取得します。
        /// </summary>
        public double Rate { get; }

        /// <summary>
        /// Turning away from the user zooms in: each notch multiplies the percentage by
        /// 1 + rate, each notch back divides it by the same; e.g. 100% with rate 0.15 gives 115%
        /// after one notch forward.
        /// </summary>
        public double Calc(int delta, double scalePercent)
        {
            return scalePercent * Math.Pow(1 + Rate, (double)delta / WHEEL_DELTA);
        }
    }
}
