/*
 * A lazily created singleton that gathers the app's canvas setup and canvas queries in one place,
 * forwarding each call to the IManager it is given and that manager's CanvasManager. Three setup
 * methods configure the main editing canvas, a free-size mat view and an image tracing view.
 * Canvas size changes made through this class's SetCanvasType overloads always end with the mat
 * being refit to the screen. Unit-aware getters and setters convert between the canvas's own
 * values and the base unit held by UnitManager. Apart from the singleton instance, no state is
 * kept here; every setting lives on the manager passed in.
 */
using System.Collections.Generic;
using System.Linq;
using RenveLor.Core.Services;
using RenveLor.Resources.Controls;
using ScanCanvas;
using ScanCanvas.Figure.Svg;
using ScanCanvas.Geometry;
using ScanCanvas.InputDevices;
using ScanCanvas.Misc;
using ScanCanvas.Structures;
using MvvmCross;

namespace RenveLor.Core.Models
{
    /// <summary>
    /// CanvasへのアクセスをApp用に統一した設定
    /// </summary>
    public class CanvasSettingManager
    {
        #region プロパティ

        /// <summary>
        /// The instance is created on first access; because the constructor is private, this
        /// property is the only way to obtain one.
        /// </summary>
        public static CanvasSettingManager Instance
        {
            get { return instance ?? (instance = new CanvasSettingManager()); }
        }
        private static CanvasSettingManager instance; // シングルトン

        /// <summary>
        /// Applied in millimetres by SetCanvasViewDefaultSetting, so the default grid spacing is
        /// one inch.
        /// </summary>
        public const double DEFAULT_GRID_SIZE = 25.4;

        /// <summary>
        /// Assigned to the canvas's MinScalePercent and MaxScalePercent during the main setup,
        /// bounding zoom to 10% through 1000%.
        /// </summary>
        public const double Minimum_Zoom_Percent = 10.0;
        public const double Max_Zoom_Percent = 1000.0;

        #endregion


        #region コンストラクタ

        private CanvasSettingManager()
        {
        }

        #endregion


        #region アプリ制御コード全般

        /// <summary>
        /// 各アプリ初期化時のCanvas初期設定
        /// </summary>
        /// <param name="manager"></param>
        public void SetCanvasViewDefaultSetting(IManager manager)
        {
            // The service comes from the MvvmCross IoC container, so it must be registered before
            // this setup runs.
            var areaService = Mvx.IoCProvider.Resolve<ICanvasAreaService>();
            // Each mat type is registered with its image name from the area service, so that a
            // later SetCanvasType call can select any of them. The four larger types all share the
            // same third argument.
            manager.CanvasManager.AddMat(CanvasMatType.Mat12, areaService.GetCanvasMatImageName(CanvasMatType.Mat12), "Mat_12");
            manager.CanvasManager.AddMat(CanvasMatType.Mat24, areaService.GetCanvasMatImageName(CanvasMatType.Mat24), "Mat_24");
            manager.CanvasManager.AddMat(CanvasMatType.Mat280_390, areaService.GetCanvasMatImageName(CanvasMatType.Mat280_390), "Mat2");
            manager.CanvasManager.AddMat(CanvasMatType.Mat700_500, areaService.GetCanvasMatImageName(CanvasMatType.Mat700_500), "Mat2");
            manager.CanvasManager.AddMat(CanvasMatType.CanvasRollFeeder600, areaService.GetCanvasMatImageName(CanvasMatType.CanvasRollFeeder600), "Mat2");
            manager.CanvasManager.AddMat(CanvasMatType.CanvasRollFeeder305, areaService.GetCanvasMatImageName(CanvasMatType.CanvasRollFeeder305), "Mat2");
            // Colors are read from resource strings and stored as ARGB integers, as are the
            // background, border and grid colors below.
            manager.CanvasManager.PathPointCreatorFillColor = ColorTranslator.FromHtml(Colors.InputPathFillColor, 0xFFFFFFFF).ToArgb();

            // The view margin is set in inches here. The free-size and image views use millimetres
            // and points instead.
            manager.CanvasManager.SetViewMargin(6, 12, UnitConverter.Unit.inch);

            // Only a newly created file is switched to the 12 mat; an opened file keeps the canvas
            // type it already has. The wrapper call below also refits the mat to the screen.
            if (FileStateManager.Instance.IsNewCreate)
            {
                // 設定初期値
                SetCanvasType(manager, CanvasMatType.Mat12);
            }

            // 背景色
            manager.CanvasManager.BackColor = ColorTranslator.FromHtml(Colors.CanvasBackgroundColor, 0xFFFFFFFF).ToArgb();

            // 外枠線の線種
            manager.CanvasManager.BorderType = CanvasBackLineType.Solid;
            // 外枠線の色
            manager.CanvasManager.BorderColor = ColorTranslator.FromHtml(Colors.CanvasBorderColor, 0xFFFFFFFF).ToArgb();
            // 外枠線の表示状態
            manager.CanvasManager.BorderVisible = true;

            // グリッド線の線種
            manager.CanvasManager.GridType = CanvasBackLineType.Dot;
            // グリッド線の色
            manager.CanvasManager.GridColor = ColorTranslator.FromHtml(Colors.CanvasGridColor, 0xFFFFFFFF).ToArgb();
            // グリッド線の表示状態
            manager.CanvasManager.GridVisible = true;
            // グリッド間の距離
            manager.CanvasManager.SetGridSize(DEFAULT_GRID_SIZE, UnitConverter.Unit.mm);
            manager.CanvasManager.RulerVisible = false; // 定規の表示
            manager.CanvasManager.IsGridSnap = false; // グリッド位置に吸着させる
            manager.CanvasManager.CutAreaVisible = true; // カット範囲の表示
            manager.CanvasManager.MatVisible = true; // キャンバスマット画像の表示

            manager.CanvasManager.MinScalePercent = Minimum_Zoom_Percent; // 最小ズーム値
            manager.CanvasManager.MaxScalePercent = Max_Zoom_Percent; // 最大ズーム値

            // マウスホイールで拡大縮小する設定
            manager.MouseWheelZoomConfig.Register(areaService.GetModifierKeyCombination(),
                new MouseWheelZoomScale(0.15));
            // 拡大・縮小の中心点はマウスの位置
            manager.MouseWheelZoomConfig.ZoomOrigin = ZoomOrigin.Mouse;

            // ドラッグ動作変更
            manager.ModifierKeyDragConfig.Register(DragCondition.Default, false, false, true); // 選択モード時ドラッグ：範囲選択
            manager.ModifierKeyDragConfig.Register(DragCondition.EditBarHand, true, false, false); // 手のひらモード時ドラッグ：パンニング

            // 定規のスケール調整と定規単位の設定
            SetRulerScale(manager);
            // SetRulerUnit copies the base unit to the ruler and then runs SetRulerScale again,
            // because the scale choice depends on that unit.
            SetRulerUnit(manager);
            // The mat fit runs last. The ruler scale chosen above therefore comes from the
            // ScalePercent in effect before this refit.
            FitMatScaleToScreen(manager);
        }

        /// <summary>
        /// 自由サイズでのCanvas初期設定
        /// </summary>
        /// <param name="manager"></param>
        public void SetMatViewDefaultSetting(IManager manager)
        {
            // Calls CanvasManager.SetCanvasType directly rather than this class's wrapper, so no
            // FitMatScaleToScreen follows.
            manager.CanvasManager.SetCanvasType(CanvasMatType.Mat12);

            // 外枠線の表示状態
            manager.CanvasManager.BorderVisible = false;

            // グリッド線の色
            manager.CanvasManager.GridVisible = true;
            manager.CanvasManager.GridColor = ColorTranslator.FromHtml(Colors.CanvasGridColor, 0xFFFFFFFF).ToArgb();
            // Unlike the main setup, the grid size here is given in Point units rather than
            // millimetres or the base unit.
            manager.CanvasManager.SetGridSize(2540, UnitConverter.Unit.Point);
            manager.CanvasManager.CutAreaVisible = true; // カット範囲の表示
            manager.CanvasManager.MatVisible = true;

            // A wide margin in millimetres is kept around the mat in this view.
            manager.CanvasManager.SetViewMargin(120, 140, UnitConverter.Unit.mm);

            manager.CanvasManager.BackColor = ColorTranslator.FromHtml(Colors.CanvasBackgroundColor, 0xFFFFFFFF).ToArgb();
        }

        /// <summary>
        /// 画像編集画面用のCanvas初期設定
        /// </summary>
        /// <param name="manager"></param>
        public void SetImageTraceViewDefaultSetting(IManager manager)
        {
            // The mat is registered with zero width and height in points. Its real size is set by
            // the SetCanvasType call below.
            manager.CanvasManager.AddMat(CanvasMatType.Mat704_512, Mvx.IoCProvider.Resolve<ICanvasAreaService>().GetCanvasMatImageName(CanvasMatType.Mat704_512),"Mat2", 0, 0, UnitConverter.Unit.Point); // マットを一旦追加する

            // A fixed gray literal is used here, not the background color resource used by the
            // other setups.
            manager.CanvasManager.BackColor = ColorTranslator.FromHtml("#ff808080", 0xFFFFFFFF).ToArgb();
            // Goes through IManager.SetCanvasType, not this class's wrapper, so the size is 528 by
            // 528 pixels and no mat refit is triggered.
            manager.SetCanvasType(CanvasMatType.Mat704_512, 528, 528, UnitConverter.Unit.Pixel); // 画像編集用のシンプルなキャンバス
            // With no margin and every overlay hidden below, only the drawn content is shown on
            // the gray background.
            manager.CanvasManager.SetViewMargin(0, 0, UnitConverter.Unit.Point);
            manager.CanvasManager.BorderVisible = false;
            manager.CanvasManager.GridVisible = false;
            manager.CanvasManager.RulerVisible = false;
            manager.CanvasManager.IsGridSnap = false; // グリッド位置に吸着させる
            manager.CanvasManager.CutAreaVisible = false; // カット範囲の表示
            manager.CanvasManager.MatVisible = false;
        }

        /// <summary>
        /// OS内フォントのCanvas内描画時の互換性強化用データを取得する
        /// </summary>
        public Dictionary<string, string> GetOsFontCompatibilityValues()
        {
            // Delegates to the FontManager singleton; this class adds nothing to the data.
            return FontManager.Instance.GetOsFontCompatibilityValues();
        }

        /// <summary>
        /// SVG利用するフォントのCanvas内描画時の互換性強化用データを取得する
        /// </summary>
        public Dictionary<string, string> GetSvgFontCompatibilityValues()
        {
            // Delegates to the FontManager singleton. GetSvgImportConfig also relies on this
            // method.
            return FontManager.Instance.GetSvgFontCompatibilityValues();
        }

        /// <summary>
        /// SVGの取込時に除外する条件を取得する
        /// </summary>
        /// <returns></returns>
        public SvgImportConfig GetSvgImportConfig()
        {
            // Only the dictionary keys, the font names, are added to the import config; the mapped
            // values are not used. An empty dictionary yields a config with no fonts added.
            var result = new SvgImportConfig();
            result.AddFont(GetSvgFontCompatibilityValues().Select(e => e.Key));
            return result;
        }

        /// <summary>
        /// 単位を考慮したRulerスケールを設定
        /// </summary>
        /// <param name="manager"></param>
        public void SetRulerScale(IManager manager)
        {
            // With an inch base unit the ruler scale is always 1, whatever the zoom.
            if (UnitManager.Instance.BaseUnit == UnitConverter.Unit.inch)
            {
                manager.CanvasManager.RulerScale = 1;
            }
            else
            {
                // For other units the scale steps by zoom. For example, ScalePercent 30 gives 5,
                // 50 gives 2, and 60 or higher gives 1, since 60 fails both the below-40 and
                // below-60 tests.
                if (manager.CanvasManager.ScalePercent < 40)
                {
                    manager.CanvasManager.RulerScale = 5;
                }
                else if (manager.CanvasManager.ScalePercent < 60)
                {
                    manager.CanvasManager.RulerScale = 2;
                }
                else
                {
                    manager.CanvasManager.RulerScale = 1;
                }
            }
        }

        /// <summary>
        /// Managerに対して、一時的な単位設定をしていたのを戻す
        /// </summary>
        /// <param name="manager"></param>
        public void SetRulerUnit(IManager manager)
        {
            // The ruler unit is made to follow the app base unit. The scale is then recomputed
            // because SetRulerScale branches on that unit.
            manager.CanvasManager.RulerUnit = UnitManager.Instance.BaseUnit;

            SetRulerScale(manager);
        }

        /// <summary>
        /// スケール取得
        /// </summary>
        public double GetScale(IManager manager)
        {
            return manager.CanvasManager.Scale;
        }

        /// <summary>
        /// キャンバスサイズ変更
        /// 自由サイズの場合、幅高さを指定する
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="type"></param>
        public void SetCanvasType(IManager manager, CanvasMatType type)
        {
            // Fixed-size types ignore the size, so 0 is passed for width and height.
            SetCanvasType(manager, type, 0, 0);
        }

        /// <summary>
        /// キャンバスサイズ変更
        /// 自由サイズの場合、幅高さを指定する
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="type"></param>
        /// <param name="width">自由サイズの場合の幅</param>
        /// <param name="height">自由サイズの場合の高さ</param>
        public void SetCanvasType(IManager manager, CanvasMatType type, double? width, double? height)
        {
            // A null width or height becomes 0. The size is taken to be in the app base unit.
            SetCanvasType(manager, type, width ?? 0, height ?? 0, UnitManager.Instance.BaseUnit);
        }

        /// <summary>
        /// The single path every public SetCanvasType overload ends in. The type change is always
        /// followed by fitting the mat to the screen with 1-inch margins.
        /// </summary>
        private void SetCanvasType(IManager manager, CanvasMatType type, double width, double height, UnitConverter.Unit unit)
        {
            manager.SetCanvasType(type, width, height, unit);
            FitMatScaleToScreen(manager);
        }

        /// <summary>
        /// 現在のCanvasが長尺系のモードかどうか
        /// </summary>
        /// <param name="manager"></param>
        /// <returns></returns>
        public bool IsTilingSize(IManager manager)
        {
            // A null manager gives false. A null CanvasManager also gives false, because null
            // compared with Mat700_500 is not equal.
            if (manager == null) return false;

            return manager.CanvasManager?.Type == CanvasMatType.Mat700_500;
        }

        /// <summary>
        /// 現在のCanvasが自由サイズモードかどうか
        /// </summary>
        public bool IsFreeSize(IManager manager)
        {
            // The same null handling as IsTilingSize: either null yields false.
            if (manager == null) return false;

            return manager.CanvasManager?.Type == CanvasMatType.Mat280_390;
        }

        /// <summary>
        /// 現在のCanvasが自由サイズ以外のモードかどうか
        /// </summary>
        public bool IsFixedSize(IManager manager)
        {
            // Returns the exact opposite of IsFreeSize in every case. A null manager or a null
            // CanvasManager both give true here and false there.
            if (manager == null) return true;

            return manager.CanvasManager?.Type != CanvasMatType.Mat280_390;
        }

        /// <summary>
        /// 描画マットを置くかどうか
        /// </summary>
        public bool HasCanvasMat(IManager manager)
        {
            // True only when MatEnabled is explicitly false. Any null along the chain compares as
            // not equal to false and gives false.
            return manager?.CanvasManager?.CanvasBack?.MatEnabled == false;
        }

        /// <summary>
        /// True for either roll feeder type, 600 or 305. A null at any step gives false, as it does
        /// in the two single-type checks below.
        /// </summary>
        public bool IsRollFeeder(IManager manager)
        {
            return manager?.CanvasManager?.Type == CanvasMatType.CanvasRollFeeder600 || manager?.CanvasManager?.Type == CanvasMatType.CanvasRollFeeder305;
        }
        public bool IsRollFeederP(IManager manager)
        {
            return manager?.CanvasManager?.Type == CanvasMatType.CanvasRollFeeder600;
        }
        public bool IsRollFeederL(IManager manager)
        {
            return manager?.CanvasManager?.Type == CanvasMatType.CanvasRollFeeder305;
        }

        /// <summary>
        /// 現在のサイズで方向変更を行うかどうか
        /// </summary>
        /// <param name="manager"></param>
        /// <returns></returns>
        public bool IsDirectionAvailable(IManager manager)
        {
            // When the manager or CanvasManager is null, the enum's default value is passed to
            // CanvasAreaSizeManager instead of throwing.
            return CanvasAreaSizeManager.Instance.IsDirectionAvailable((manager?.CanvasManager?.Type).GetValueOrDefault());
        }

        /// <summary>
        /// 現在のサイズで印刷位置調整を行うかどうか
        /// </summary>
        public bool IsPrintMarkAvailable(IManager manager)
        {
            // Uses the same fallback to the enum default as IsDirectionAvailable.
            return CanvasAreaSizeManager.Instance.IsPrintMarkAvailable((manager?.CanvasManager?.Type).GetValueOrDefault());
        }

        /// <summary>
        /// CanvasAreaの幅を取得
        /// </summary>
        public double? GetCanvasAreaWidth(IManager manager)
        {
            // The width is null when any link in the chain is missing. It is converted with
            // ConvertUnitFromSC into the value the app reports in its base unit.
            return UnitManager.Instance.ConvertUnitFromSC(manager?.CanvasManager?.CanvasArea?.Width);
        }

        /// <summary>
        /// CanvasAreaの高さを取得
        /// </summary>
        public double? GetCanvasAreaHeight(IManager manager)
        {
            // Converted in the same way as GetCanvasAreaWidth.
            return UnitManager.Instance.ConvertUnitFromSC(manager?.CanvasManager?.CanvasArea?.Height);
        }

        /// <summary>
        /// CanvasAreaを取得
        /// </summary>
        public Rect GetCanvasArea(IManager manager)
        {
            // Unlike the width and height getters, this reads WorkArea and dereferences manager
            // without null checks, so a null manager throws a NullReferenceException.
            return manager.CanvasManager.WorkArea;
        }

        /// <summary>
        /// キャンバスのマットの表示取得
        /// </summary>
        /// <param name="manager"></param>
        /// <returns></returns>
        public bool GetMatImageVisible(IManager manager)
        {
            // The getters fall back to false when anything is null. The matching setters, such as
            // the one below, dereference manager directly and throw on null.
            return manager?.CanvasManager?.MatVisible ?? false;
        }

        /// <summary>
        /// キャンバスのマットの表示設定
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="isVisible"></param>
        public void SetMatImageVisible(IManager manager, bool isVisible)
        {
            manager.CanvasManager.MatVisible = isVisible;
        }

        /// <summary>
        /// グリッド表示状態の取得
        /// </summary>
        /// <param name="manager"></param>
        /// <returns></returns>
        public bool GetGridVisible(IManager manager)
        {
            return manager?.CanvasManager?.GridVisible ?? false;
        }

        /// <summary>
        /// グリッド表示状態の設定
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="isVisible"></param>
        public void SetGridVisible(IManager manager, bool isVisible)
        {
            manager.CanvasManager.GridVisible = isVisible;
        }

        /// <summary>
        /// グリッド間隔の取得
        /// </summary>
        /// <param name="manager"></param>
        /// <returns></returns>
        public double? GetGridSize(IManager manager)
        {
            // Converted with ConvertUnitFromSC in the same way as the canvas area width and
            // height.
            return UnitManager.Instance.ConvertUnitFromSC(manager?.CanvasManager?.GridSize);
        }

        /// <summary>
        /// グリッド間隔の設定
        /// </summary>
        public bool SetGridSize(IManager manager, double? value)
        {
            // A null value changes nothing and reports false. Otherwise the size is applied and
            // true is returned.
            if (value == null) return false;

            // The value is interpreted in the app base unit, the unit that GetGridSize reports in.
            manager.CanvasManager.SetGridSize(value.Value, UnitManager.Instance.BaseUnit);
            return true;
        }

        /// <summary>
        /// グリッドスナップの設定値を取得
        /// </summary>
        public bool GetGridSnapEnable(IManager manager)
        {
            return manager?.CanvasManager?.IsGridSnap ?? false;
        }

        /// <summary>
        /// グリッドスナップの設定値を受け取る
        /// </summary>
        public void SetGridSnapEnable(IManager manager, bool isGridSnap)
        {
            manager.CanvasManager.IsGridSnap = isGridSnap;
        }

        /// <summary>
        /// 定規表示状態の取得
        /// </summary>
        /// <param name="manager"></param>
        /// <returns></returns>
        public bool GetRulerVisible(IManager manager)
        {
            return manager?.CanvasManager?.RulerVisible ?? false;
        }

        /// <summary>
        /// 定規表示状態の設定
        /// </summary>
        /// <param name="manager"></param>
        public void SetRulerVisible(IManager manager, bool value)
        {
            manager.CanvasManager.RulerVisible = value;
        }

        /// <summary>
        /// 画材の印刷位置調整マークの表示状態を取得
        /// </summary>
        /// <param name="manager"></param>
        public bool GetPrintMarkVisible(IManager manager)
        {
            // Returns false when the manager or CanvasManager is null.
            return manager?.CanvasManager?.AlignMarkVisible ?? false;
        }

        /// <summary>
        /// 画材の印刷位置調整マークの表示状態を設定
        /// </summary>
        /// <param name="manager"></param>
        public void SetPrintMarkVisible(IManager manager, bool value)
        {
            manager.CanvasManager.AlignMarkVisible = value;
        }

        /// <summary>
        /// Scale再計算
        /// </summary>
        /// <param name="manager"></param>
        public void CalcScaleForMat(IManager manager, double marginX, double marginY, UnitConverter.Unit unit)
        {
            // The margins and their unit are passed through unchanged. The scale calculation
            // itself belongs to CanvasManager.
            manager.CanvasManager.CalcScaleForMat(marginX, marginY, unit);
        }

        /// <summary>
        /// Scale再計算
        /// </summary>
        /// <param name="manager"></param>
        public void FitMatScaleToScreen(IManager manager)
        {
            // A 1-inch margin on each axis when fitting the mat. SetCanvasType and the main setup
            // use this method.
            double marginX = 1;
            double marginY = 1;
            CalcScaleForMat(manager, marginX, marginY, UnitConverter.Unit.inch);
        }

        /// <summary>
        /// Scale再計算
        /// </summary>
        /// <param name="manager"></param>
        public void CalcScaleForArtboard(IManager manager, double marginX, double marginY, UnitConverter.Unit unit)
        {
            manager.CanvasManager.CalcScaleForArtboard(marginX, marginY, unit);
        }


        /// <summary>
        /// Scale再計算
        /// </summary>
        /// <param name="manager"></param>
        public void FitCanvasToScreen(IManager manager)
        {
            // Fits the artboard rather than the mat, with a 15 mm margin on each axis.
            double marginX = 15;
            double marginY = 15;
            CalcScaleForArtboard(manager, marginX, marginY, UnitConverter.Unit.mm);
        }

        /// <summary>
        /// すべての図形が表示される倍率に変更
        /// </summary>
        /// <param name="manager"></param>
        public void ZoomToAllShapes(IManager manager)
        {
            // Delegates entirely to CanvasManager.ZoomToDisplayAllShapes.
            manager.CanvasManager.ZoomToDisplayAllShapes();
        }

        /// <summary>
        /// 選択中の図形の倍率に変更
        /// </summary>
        /// <param name="manager"></param>
        public void ZoomToSelectedShapes(IManager manager)
        {
            // The zoom is driven by the selection manager, not the canvas manager.
            manager.SelectionManager.Zoom();
        }

        /// <summary>
        /// マットサイズから現在のキャンバスサイズを取得
        /// </summary>
        public CanvasAreaType GetCanvasAreaType(List<Manager> managerList)
        {
            // A null or empty list falls back to Inch12. Otherwise only the first manager's canvas
            // type is consulted.
            if (managerList == null || managerList.Count == 0)
            {
                return CanvasAreaType.Inch12;
            }

            return CanvasAreaSizeManager.Instance.GetAreaTypeFromCanvasType(managerList[0].CanvasManager.Type);
        }

        /// <summary>
        /// 現在のCanvasの表示スケール
        /// </summary>
        /// <param name="manager"></param>
        public double GetScalePercent(IManager manager)
        {
            // Returns 0.0 when the manager or CanvasManager is null, which is below
            // Minimum_Zoom_Percent.
            return manager?.CanvasManager?.ScalePercent ?? 0.0;
        }

        /// <summary>
        /// 現在のCanvasの表示スケール
        /// </summary>
        /// <param name="manager"></param>
        public void SetScalePercent(IManager manager, double value)
        {
            // The value is written straight to CanvasManager.ScalePercent. The ruler scale is not
            // updated here; SetRulerScale must be called to follow a new zoom.
            manager.CanvasManager.ScalePercent = value;
        }

        /// <summary>
        /// 現在のCanvasの配置調整状態
        /// </summary>
        /// <param name="manager"></param>
        public bool GetNeedAdjustPosition(IManager manager)
        {
            // Returns false when the manager or CanvasManager is null.
            return manager?.CanvasManager?.NeedAdjustPosition ?? false;
        }

        /// <summary>
        /// 現在のCanvasの配置調整状態
        /// </summary>
        /// <param name="manager"></param>
        public void SetNeedAdjustPosition(IManager manager, bool value)
        {
            // Dereferences manager directly, so a null manager throws a NullReferenceException,
            // unlike the getter above.
            manager.CanvasManager.NeedAdjustPosition = value;
        }

        #endregion
    }
}
