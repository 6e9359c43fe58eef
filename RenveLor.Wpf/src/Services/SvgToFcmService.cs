/*
 * Builds a standalone canvas manager for converting SVG to FCM data, unrelated to any loaded
 * project. It creates the manager on a detached Grid with fixed parameters, registers four mats
 * using image names from the canvas area service, and selects the 12-inch mat at the origin.
 */
using RenveLor.Core.Services;
using MvvmCross;
using ScanCanvas;
using ScanCanvas.Canvas;
using ScanCanvas.Misc;
using System.Windows.Controls;
using static ScanCanvas.Geometry.UnitConverter;

namespace RenveLor.Wpf.Services;

/// <summary>
/// WPF .NET 環境下での SVG to FCM 実装。
/// </summary>
public class SvgToFcmService : ISvgToFcmService
{
    /// <inheritdoc />
    public IManager CreateManager()
    {
        //プロジェクトのロードとは関係のないダミーのパラメータを生成
        IDependencyInjectionService imageRectangleService = new DependencyInjectionService();
        // The Grid is never placed in a window, so the canvases it hosts are not shown.
        var manager = new Manager(
            CollectionOrder.PrintForBuild,
            new CanvasCreator(new Grid()),
            imageRectangleService,
            new UnitVec2(6, 12, Unit.Milimeter), 15, 0.036);

        // The canvas area service is resolved from the MvvmCross container, which must already be
        // set up.
        var canvasAreaService = Mvx.IoCProvider.Resolve<ICanvasAreaService>();

        //他ダミー値
        manager.CanvasManager.AddMat(CanvasMatType.Mat_12, canvasAreaService.GetCanvasMatImageName(CanvasMatType.Mat_12), "Mat_12");
        manager.CanvasManager.AddMat(CanvasMatType.Mat_24, canvasAreaService.GetCanvasMatImageName(CanvasMatType.Mat_24), "Mat_24");
        // Both Mat2 variants are registered under the same name "Mat2".
        manager.CanvasManager.AddMat(CanvasMatType.Mat2_12, canvasAreaService.GetCanvasMatImageName(CanvasMatType.Mat2_12), "Mat2");
        manager.CanvasManager.AddMat(CanvasMatType.Mat2_24, canvasAreaService.GetCanvasMatImageName(CanvasMatType.Mat2_24), "Mat2");

        // A mat has to be selected before the manager is returned; Mat_12 is placed at 0, 0 in
        // pixels.
        manager.SetCanvasType(CanvasMatType.Mat_12, 0, 0, Unit.Pixel);

        return manager;
    }
}
