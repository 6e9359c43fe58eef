/*
 * Drives an image-trace screen on a manager's canvas: it disables canvas selection, draws a
 * background image centered and scaled on the canvas, and places a free-form selection frame over
 * it. LoadImage computes StretchRate and ImageRect, which ResetFrame and every coordinate getter
 * then reuse, so an image must be loaded first. Selection-change and lock messages from the
 * message center surface as the OnChangeSelection event.
 */
using ScanCanvas.Messages;
using ScanCanvas.Structures;
using System;

namespace ScanCanvas.ImageTrace
{
    public class ImageTraceView
    {
        #region EITCursor Name

        public static class EITCursorNames
        {
            public static string AddCursor => "add_cursor";
            public static string DeleteCursor => "delete_cursor";
            public static string EraserCursor => "eraser_cursor";
        }

        #endregion

        IManager manager;
        IBackgroundImage backgroundImage;

        public Rect ImageRect { get; private set; }
        public double StretchRate { get; private set; }

        public event EventHandler OnChangeSelection;

        public double MinPixelInSelection { get; private set; }

        public ImageTraceView(IManager manager, double minPixelInSelection = 14.0)
        {
            this.manager = manager;
            MinPixelInSelection = minPixelInSelection;

            // Only SelectionGroup_ChangeProperty messages reach the receiver, which then filters
            // them by operation.
            this.manager.MessageCenter.AddReceiver(SelectionGroupMessageReceiver,
                (int)SCMessageType.SelectionGroup_ChangeProperty);


            this.manager.CanvasManager.CanvasSelect.EnableSelection = false; // 选区禁用
            this.manager.CanvasManager.CanvasBack.BackColor = 0;
        }

        private void SelectionGroupMessageReceiver(SCMessageBase msg)
        {
            ChangePropOperation op = (msg as SelectionGroupMessage_ChangeProperty).Param;

            // Only selection and lock changes raise OnChangeSelection, and every other property
            // operation is ignored.
            switch (op)
            {
                case ChangePropOperation.SelectionChanged:  //选择对象变更
                case ChangePropOperation.SelectionLocked:
                    OnChangeSelection?.Invoke(this, EventArgs.Empty);
                    break;
            }
        }

        public void Initialize()
        {
            this.manager.CanvasManager.CanvasBack.ClearImage();
        }

        public void LoadImage(IBackgroundImage backgroundImage, bool createInkCanvas)
        {
            Initialize();

            this.backgroundImage = backgroundImage;

            LoadImage();

            // The ink canvas is rebuilt over the image rectangle just computed, after the current
            // selection is removed.
            if (createInkCanvas)
            {
                manager.SelectionManager.Remove();
                // 画布再设置
                ImageTraceUtils.CreateInkCanvas(manager, ImageRect.Left, ImageRect.Top, ImageRect.Width, ImageRect.Height);
            }

            // A default selection is created only when none exists, so an existing selection
            // survives a reload without createInkCanvas.
            if (manager.SelectionManager.Count == 0)
            {
                ImageTraceUtils.CreateFreeFormForSelection(manager, ImageRect);

                // 取最小选区边框
                DoubleSize minSelectionFrameRect = ImageTraceUtils.GetMinRectInSelection(backgroundImage.Size, StretchRate, MinPixelInSelection);

                // The frame is kept within ImageRect and no smaller than the minimum derived from
                // image size, stretch rate and MinPixelInSelection.
                ImageTraceUtils.SetSelectionFrameForImageTrace(manager.SelectionManager.SelectionFrame, ImageRect, minSelectionFrameRect);
            }
        }

        public void ResetFrame()
        {
            // Always discards and rebuilds the selection, and reads backgroundImage.Size, so
            // LoadImage must have set an image first.
            manager.SelectionManager.Remove();
            // 重新创建选区
            ImageTraceUtils.CreateFreeFormForSelection(manager, ImageRect);

            // 取最小选区边框
            DoubleSize minSelectionFrameRect = ImageTraceUtils.GetMinRectInSelection(backgroundImage.Size, StretchRate, MinPixelInSelection);

            ImageTraceUtils.SetSelectionFrameForImageTrace(manager.SelectionManager.SelectionFrame, ImageRect, minSelectionFrameRect);
        }

        public void LoadImage()
        {
            // Without an image, ImageRect and StretchRate keep their earlier values.
            if (backgroundImage == null)
            {
                return;
            }

            // The stretch rate comes first because the centered rectangle and later coordinate
            // conversions depend on it.
            this.StretchRate = ImageTraceUtils.GetStrechRate(manager, backgroundImage);

            this.ImageRect = ImageTraceUtils.GetImagePosInCenterOfCanvas(manager, backgroundImage, StretchRate);
            ImageTraceUtils.DrawImage(manager, backgroundImage, ImageRect.Left, ImageRect.Top, ImageRect.Width, ImageRect.Height);
        }
        public Rect GetSelectionFrameCoordinateOnCanvas() => ImageTraceUtils.GetSelectionFrameCoordinateOnCanvas (manager);
        public Rect GetSelectionFrameCoordinateOnImage() => ImageTraceUtils.GetSelectionFrameCoordinateOnImage (manager, ImageRect);
        /// <summary>
        /// Conversions use ImageRect and StretchRate, so results reflect the last successful image
        /// load.
        /// </summary>
        public Rect GetSelectionFrameCoordinateOnOriginalImage() => ImageTraceUtils.GetSelectionFrameCoordinateOnOriginalImage (manager, ImageRect, StretchRate);
        public System.Collections.Generic.IList<DoublePoint> GetSelectionFrameElementPoints() 
        {
            return ImageTraceUtils.GetSelectionFrameElementPoints(manager, ImageRect, StretchRate);
        }

    }
}
