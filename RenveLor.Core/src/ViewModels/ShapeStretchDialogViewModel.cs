/*
 * Stretches the current selection by a percentage of its original width and height and previews
 * each edit live on the canvas. Setting either percentage calls stretchPercentObject, which scales
 * the stored original sizes and passes them to StretchBySizeForGroup anchored at the top-left.
 * When the aspect lock applies, the other axis is copied first. The OK button sets isResized; the
 * closing command then either restores 100% and runs the cancel callback, or publishes
 * StretchExecutedMessage after OK.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Models;
using RenveLor.Core.MvxMessages;
using RenveLor.Core.Services;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using RenveLor.Resources.Strings;

#nullable enable

namespace RenveLor.Core.ViewModels
{
    using Resources = RenveLor.Resources.Strings.Resources;
    public class ShapeStretchDialogViewModel : BaseDialogViewModel
    {
        CanvasViewModel canvasViewModel;
        IBaseDialogService dialogService;
        EditValue lastEditValue;
        double originalWidthSC;
        double originalHeightSC;
        Action? cancelButtonPressedAction;
        bool isResized = false;

        double stretchPercentX;
        double stretchPercentY;

        List<BaseDialogButton>? commonButtonList;
        bool keepAspectRatio;

        public ShapeStretchDialogViewModel(
            CanvasViewModel canvasViewModel,
            IBaseDialogService service,
            double orgW,
            double orgH,
            Action cancelButtonPressedAction
        )
        {
            this.canvasViewModel = canvasViewModel;
            dialogService = service;
            originalWidthSC = orgW;
            originalHeightSC = orgH;

            keepAspectRatio = true;
            // When this is false, the KeepAspectRatio getter returns true whatever the field
            // holds, so both axes always move together.
            ShouldEnableForAspectRatio = this.canvasViewModel.CanvasManager.SelectionManager.SelectionFrame.XPointIsVisible;

            stretchPercentX = 100;
            stretchPercentY = 100;
            // Starts as StretchX so that turning the lock on before any edit copies X into Y.
            lastEditValue = EditValue.StretchX;

            this.cancelButtonPressedAction = cancelButtonPressedAction;

            createFooterButtons();
        }

        // バインディング用プロパティ
        public double StretchPercentX
        {
            get => stretchPercentX;
            set
            {
                stretchPercentX = value;
                lastEditValue = EditValue.StretchX;
                // Reads the property, not the field, so the forced lock from
                // ShouldEnableForAspectRatio also applies here.
                if (KeepAspectRatio)
                {
                    stretchPercentY = value;
                    RaisePropertyChanged(() => StretchPercentY);
                }
                RaisePropertyChanged(() => StretchPercentX);
                // The whole preview is reapplied on every set, so with the lock on, entering 150
                // stretches both axes to 150%.
                stretchPercentObject(stretchPercentX, stretchPercentY);
            }
        }

        // バインディング用プロパティ
        public double StretchPercentY
        {
            get => stretchPercentY;
            set
            {
                stretchPercentY = value;
                lastEditValue = EditValue.StretchY;
                if (KeepAspectRatio)
                {
                    stretchPercentX = value;
                    RaisePropertyChanged(() => StretchPercentX);
                }
                RaisePropertyChanged(() => StretchPercentY);
                stretchPercentObject(stretchPercentX, stretchPercentY);
            }
        }

        private void stretchPercentObject(double x, double y)
        {
            // Percent to factor, e.g. orgW 200 and x 150 gives 1.5, so a width of 300 is passed
            // on; 100 gives back the original size.
            x = x / 100.0;
            y = y / 100.0;
            this.canvasViewModel.CanvasManager.SCObjectImpl.StretchBySizeForGroup(originalWidthSC * x, originalHeightSC * y, PointPosition.TopLeft, UnitConverter.Unit.Percent);
        }

        void createFooterButtons()
        {
            var gaService = CDI.Resolve<IGoogleAnalyticsService>();

            commonButtonList = new List<RenveLor.Core.DisplayObjects.BaseDialogButton>
            {
                new RenveLor.Core.DisplayObjects.BaseDialogButton(
                    Resources.BUTTON_TITLE_OK,
                    () =>
                    {
                        gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Resize, GoogleAnalyticsConsts.GAAction_OK, stretchPercentX.ToString() + "-" + stretchPercentY.ToString());
                        // Read by the closing command to choose between publishing the result and
                        // restoring the original size.
                        isResized = true;
                        this.dialogService.Dismiss();
                    },
                    RenveLor.Core.DisplayObjects.BaseDialogButton.BaseDialogButtonStyleKind.Positive
                ),
                new RenveLor.Core.DisplayObjects.BaseDialogButton(
                    Resources.BUTTON_TITLE_CANCEL,
                    () =>
                    {
                        // Cancel leaves isResized false, so any later run of the closing command
                        // takes its restore branch.
                        gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Resize, GoogleAnalyticsConsts.GAAction_Cancel, "");
                        this.dialogService.Dismiss();
                    }
                ),
            };
        }

        enum EditValue
        {
            StretchX,
            StretchY
        }

        public override List<RenveLor.Core.DisplayObjects.BaseDialogButton>? CommonButtonList => commonButtonList;

        // キーバインド用プロパティ
        public bool KeepAspectRatio
        {
            // Reports true whenever the lock is forced, even if the user cleared the field.
            get => keepAspectRatio || !ShouldEnableForAspectRatio;
            set
            {
                keepAspectRatio = value;
                if (keepAspectRatio)
                {
                    // 有効になった時点で表示値を揃えておく
                    if (lastEditValue == EditValue.StretchX)
                    {
                        stretchPercentY = stretchPercentX;
                        RaisePropertyChanged(() => StretchPercentY);
                    }
                    else
                    {
                        stretchPercentX = stretchPercentY;
                        RaisePropertyChanged(() => StretchPercentX);
                    }
                    stretchPercentObject(stretchPercentX, stretchPercentY);
                }
            }
        }

        public bool ShouldEnableForAspectRatio { get; }

        PropertyBindableCommand? closingWindowCommand;
        public PropertyBindableCommand ClosingWindowCommand =>
            closingWindowCommand ??= new PropertyBindableCommand(
                () =>
                {
                    // Restores 100% on the canvas only; stretchPercentX and stretchPercentY keep
                    // their last values.
                    if (!isResized)
                    {
                        stretchPercentObject(100.0, 100.0);
                        cancelButtonPressedAction?.Invoke();
                    }
                    else
                    {
                        MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new StretchExecutedMessage(this));
                    }
                }
            );
    }
}
