/*
 * Holds the options for one thumbnail and applies them to the canvas temporarily. ApplySetting
 * returns a disposable whose constructor prohibits history, disables the message center, snapshots
 * the current canvas options into a fresh ThumbnailSetting and writes this one's. Its Dispose
 * writes the snapshot back, re-enables messages, then either cancels or unprohibits history.
 * Callers should dispose it as soon as rendering is done, as CreateFCMXThumbnail does with a using
 * block.
 */
using System;
using System.Linq;

namespace ScanCanvas.Fcmx
{
    using ScanCanvas.Figure;
    using ScanCanvas.Geometry;
    using ScanCanvas.Structures;
    using UnitConverter = ScanCanvas.Geometry.UnitConverter;

    public class ThumbnailSetting
    {
        public enum ThumbnailArea
        {
            /// <summary>
            /// アートボード
            /// </summary>
            Artboard,
            /// <summary>
            /// 紙
            /// </summary>
            Mat,
            /// <summary>
            /// マット
            /// </summary>
            MatBack,
            /// <summary>
            /// 矩形指定
            /// </summary>
            Custom,
        }
        /// <summary>
        /// The snapshot is a new ThumbnailSetting whose hide and mono flags are false, so restoring
        /// it leaves object visibility and colours untouched. Those object changes are left to the
        /// history handling chosen by NeedCancelHistory.
        /// </summary>
        class ThumbnailSettingApplier : IDisposable
        {
            IManager Manager;
            ThumbnailSetting Setting;
            ThumbnailSetting Original;
            internal ThumbnailSettingApplier(IManager manager, ThumbnailSetting setting)
            {
                Manager = manager;
                Setting = setting;
                Original = new ThumbnailSetting();
                Manager.HistoryManager.Prohibit(true);
                Manager.MessageCenter.Enabled = false;
                // Raised for as long as the applier lives; Dispose sets it to 1000, not back to
                // the value found here.
                Manager.CanvasManager.MaxScalePercent = 25000.0 / 9;
                // The current state must be read before the new one is written, or the snapshot
                // would capture the thumbnail options.
                Original.ReadSetting(Manager);
                Setting.WriteSetting(Manager);
            }
            public void Dispose()
            {
                Original.WriteSetting(Manager);
                Manager.CanvasManager.CanvasBack.CustomStrokeThickness = null;
                Manager.CanvasManager.MaxScalePercent = 1000;
                Manager.MessageCenter.Enabled = true;
                if (Setting.NeedCancelHistory)
                    Manager.HistoryManager.Cancel();
                else
                    Manager.HistoryManager.Unprohibit(true);
            }
        }
        public const long DEFAULT_BORDER_COLOR = 0xFF_47_4D_59;
        public Rect ThumbnailRect;
        public ThumbnailArea Area;
        public int MaxWidth = 256;
        public int MaxHeight = 256;
        /// <summary>
        /// Reading gives the larger bound; writing sets both, so a MaxSize of 0 zeroes both bounds.
        /// </summary>
        public int MaxSize
        {
            get { return Math.Max(MaxWidth, MaxHeight); }
            set { MaxWidth = MaxHeight = value; }
        }
        public bool MatVisible;
        public long BackColor;
        public long BorderColor = DEFAULT_BORDER_COLOR;
        /// <summary>
        /// Only ReadSetting changes this, so a setting built by a caller writes a scale of 1.
        /// </summary>
        private double Scale = 1;
        public bool CutAreaVisible;
        public bool GridVisible;
        public bool BorderVisible;
        /// <summary>
        /// Null leaves the canvas value as it is when the setting is written.
        /// </summary>
        public bool? AlignMarkVisible;
        public bool HidePath;
        public bool HideImage;
        public bool HideGuideLine;
        public bool MonoImage;
        /// <summary>
        /// Stroke width in output pixels for mono images; CreateFCMXThumbnail converts it to canvas
        /// units.
        /// </summary>
        public double? StrokeThickness;
        /// <summary>
        /// サムネール作成を「履歴」から取り消します
        /// </summary>
        public bool NeedCancelHistory = true;
        public IDisposable ApplySetting(IManager manager)
        {
            return new ThumbnailSettingApplier(manager, this);
        }
        /// <summary>
        /// Copies only the scale, colour and visibility options; the hide, mono and area options
        /// are not read back.
        /// </summary>
        void ReadSetting(IManager manager)
        {
            var cm = manager.CanvasManager;
            Scale = cm.Scale;
            MatVisible = cm.MatVisible;
            BackColor = cm.BackColor;
            AlignMarkVisible = cm.AlignMarkVisible;
            CutAreaVisible = cm.CutAreaVisible;
            GridVisible = cm.GridVisible;
            BorderVisible = cm.BorderVisible;
        }
        void WriteSetting(IManager manager)
        {
            var cm = manager.CanvasManager;
            cm.Scale = Scale;
            cm.MatVisible = MatVisible;
            cm.BackColor = BackColor;
            if (AlignMarkVisible.HasValue)
                cm.AlignMarkVisible = AlignMarkVisible.Value;
            cm.CutAreaVisible = CutAreaVisible;
            cm.GridVisible = GridVisible;
            cm.BorderVisible = BorderVisible;
            // The object loop runs only when at least one object option is set. Each check is
            // independent, so one form can match several, and mono applies to every form on the
            // layer, images included.
            if (HidePath || HideImage || MonoImage || HideGuideLine)
            {
                foreach (var ff in manager.GetAllObjectsOnLayer<IFreeForm>())
                {
                    if (ff.IsImage && HideImage)
                        ff.Visible = false;
                    if (MonoImage)
                    {
                        ff.FillColor = 0;
                        ff.StrokeColor = 0xFF_00_00_00;
                        ff.SetStrokeThickness(Pen.CreateByDefaultSetting().StrokeThickness, UnitConverter.Unit.sc);
                    }
                    if (!ff.IsImage && HidePath)
                        ff.Visible = false;
                    if (ff.IsGuideLine && HideGuideLine)
                        ff.Visible = false;
                }
            }
        }
    }
}
