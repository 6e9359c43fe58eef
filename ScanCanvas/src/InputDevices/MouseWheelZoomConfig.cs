/*
 * Turns a wheel turn into a new zoom percentage: the held modifier combination picks a registered
 * step, the step scales the current percentage, and the result is clamped to the owning manager's
 * canvas limits. Combinations without an entry leave the percentage as it was.
 */
using System.Collections.Generic;

namespace ScanCanvas.InputDevices
{
    /// <summary>
    /// マウスホイールによるズーム機能を定義するクラスです。Each key combination held during the
    /// wheel turn can be given its own zoom step.
    /// </summary>
    public class MouseWheelZoomConfig
    {
        private readonly IManager mManager;
        private readonly Dictionary<ModifierKeyCombination, MouseWheelZoomScale> mActions = new Dictionary<ModifierKeyCombination, MouseWheelZoomScale>();

        /// <param name="manager">所属するManager</param>
        public MouseWheelZoomConfig(IManager manager)
        {
            mManager = manager;
        }

        /// <summary>
        /// ズームの中心を取得または設定します。
        /// </summary>
        public ZoomOrigin ZoomOrigin { get; set; } = ZoomOrigin.ScreenCenter;

        /// <summary>
        /// 修飾キーの組み合わせにズームを割り当てます。同じ組み合わせは置き換えます。
        /// </summary>
        public void Register(ModifierKeyCombination keys, MouseWheelZoomScale action)
        {
            mActions[keys] = action;
        }

        /// <summary>
        /// 修飾キーの組み合わせの割り当てを解除します。
        /// </summary>
        public void Unregister(ModifierKeyCombination keys)
        {
            mActions.Remove(keys);
        }

        /// <summary>
        /// 修飾キーの組み合わせにズームが割り当てられているかを確認します。
        /// </summary>
        public bool Contains(ModifierKeyCombination keys)
        {
            // The null check comes first because Dictionary.ContainsKey throws on a null key, so a
            // null combination counts as unregistered and Invoke returns the percentage unchanged.
            return keys != null && mActions.ContainsKey(keys);
        }

        /// <summary>
        /// ホイールの回転量から新しい倍率(%)を求めます。倍率はキャンバスの最小値と最大値の間に収めます。
        /// </summary>
        public double Invoke(ModifierKeyCombination keys, int delta, double scalePercent)
        {
            if (!Contains(keys))
            {
                return scalePercent;
            }
            double value = mActions[keys].Calc(delta, scalePercent);
            // With no manager or no canvas manager the value is returned unclamped.
            var canvas = mManager?.CanvasManager;
            if (canvas != null)
            {
                // Clamps to the range MinScalePercent to MaxScalePercent. For example, 100% with
                // rate 0.15 and delta 240 gives 132.25%, which a maximum of 120 cuts to 120.
                value = System.Math.Max(canvas.MinScalePercent, System.Math.Min(canvas.MaxScalePercent, value));
            }
            return value;
        }
    }
}
