/*
 * Zoom tool that scales the canvas by a factor of two per step. Each step is clamped so the
 * resulting scale lands within the configured limits, and each step is logged as an analytics
 * event.
 */
using System;
using ScanCanvas;
using ScanCanvas.Tool;
using RenveLor.Core.Services;
using MvvmCross;

namespace RenveLor.Core.Models.Canvas.Tool
{
    public class ToolZoomEx : ToolZoom
    {
        private IGoogleAnalyticsService gaService;
        double zoomMaxValue;
        double zoomMinValue;
        IManager manager;

        public ToolZoomEx(IManager manager, double zoomMaxValue, double zoomMinValue)
            : base(manager.ToolManager)
        {
            // The analytics service is resolved once at construction, so it must already be
            // registered at that point.
            gaService = CDI.Resolve<IGoogleAnalyticsService>();
            this.zoomMaxValue = zoomMaxValue;
            this.zoomMinValue = zoomMinValue;
            this.manager = manager;
        }

        protected override void DoMouseLUp()
        {
            base.DoMouseLUp();
        }

        /// <summary>
        /// The step factor is 2 to zoom in and 0.5 to zoom out, before clamping.
        /// </summary>
        double defaultZoomScale = 2;

        /// <summary>
        /// A left click zooms in and a right click zooms out, within the zoom limits.
        /// </summary>
        protected override double ZoomDelta => base.ZoomDelta > 1 ? GetZoomInScale() : GetZoomOutScale();


        /// <summary>
        /// If doubling would push ScalePercent past zoomMaxValue, the multiplier shrinks so the
        /// scale lands exactly on the maximum. For example, with scale 300 and max 400, 300*2=600
        /// exceeds 400, so 400/300≈1.33 is returned. The analytics event is sent every time this
        /// method runs.
        /// </summary>
        public double GetZoomInScale()
        {
            gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_ZoomIn, "", 1);
            
            double result = defaultZoomScale;

            if (zoomMaxValue < manager.CanvasManager.ScalePercent * result)
            {
                result = zoomMaxValue / manager.CanvasManager.ScalePercent;
            }

            return result;
        }

        /// <summary>
        /// Mirrors zoom in. For example, with scale 40 and min 25, 40*0.5=20 falls below 25, so
        /// 25/40=0.625 is returned and the scale lands on the minimum.
        /// </summary>
        public double GetZoomOutScale()
        {
            gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_ZoomOut, "", 1);
            
            double result = 1 / defaultZoomScale;

            if (zoomMinValue > manager.CanvasManager.ScalePercent * result)
            {
                result = zoomMinValue / manager.CanvasManager.ScalePercent;
            }

            return result;
        }
    }
}
