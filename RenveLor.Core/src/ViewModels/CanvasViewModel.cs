/*
 * Connects the first ScanCanvas manager from the drawable base to the rest of the app. When the
 * manager is initialized, it builds the layer tree and context menu, hooks history changes, and
 * passes the manager to the file and canvas setting managers. Canvas messages that arrive through
 * a CanvasDrawMessageReceiver become plain events, property-change notifications, analytics events
 * or tool switches. It also registers the zoom tool and the cursor for each tool mode. It opens
 * the context menu only for some tools, and it exposes undo and redo commands whose enabled state
 * follows the history manager.
 */
using TORMENEX.Core.Interface;
using TORMENEX.Core.Model;
using static TORMENEX.Core.Utils.ViewUpdateTimingManager;
using RenveLor.Core.CanvasDrawMessages;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Models;
using RenveLor.Core.Models.Canvas.Tool;
using RenveLor.Core.Services;
using MvvmCross.ViewModels;
using ScanCanvas;
using ScanCanvas.Figure;
using static ScanCanvas.Geometry.UnitConverter;
using ScanCanvas.InputDevices;
using ScanCanvas.Messages;
using ScanCanvas.Rhinestone;
using ScanCanvas.Tool;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Error = RenveLor.Core.Models.CanvasWorkspaceError;

namespace RenveLor.Core.ViewModels
{
  public class CanvasViewModel : DrawableViewModel
  {
    /// <summary>
    /// Resolved once in the constructor; used for the text, path and freehand analytics events.
    /// </summary>
    private IGoogleAnalyticsService gaService;
    // 単位
    public static readonly ScanCanvas.Geometry.UnitConverter.Unit BaseUnit = ScanCanvas.Geometry.UnitConverter.Unit.Millimeters;
    /// <summary>
    /// Created in SetMessageReceiver and disposed by the finalizer; it stays null if
    /// SetMessageReceiver never ran.
    /// </summary>
    private CanvasDrawMessageReceiver canvasDrawMessageReceiver;

    // デザインビューの下にあるレイヤービューの処理を分離
    public LayerTreeViewModel LayerTreeViewModel { get; private set; }

    /// <summary>
    /// Null until the manager-initialized handler creates the layer tree view model.
    /// </summary>
    public RenveLor.Core.Models.LayerTreeCollection<LayerDisplayObject> LayerTreeCollection => this.LayerTreeViewModel?.TreeViewRouteList;

    // ScanCanvasのマネージャを取得
    public ScanCanvas.Manager CanvasManager => ManagerList.FirstOrDefault();

    #region 独自定義のイベント

    // そのデリゲートを定義する
    public event System.Action SelectionElementChanged = default;

    /// <summary>
    /// Raised by TextMessageReceiver for each text message, after the text analytics event is sent.
    /// </summary>
    public event System.Action TextEditModeChanged = default;

    public event System.Action ElementModeChanged = default;

    public event System.Action ZoomScaleChanged = default;

    /// <summary>
    /// Raised by ToolModeChangedReceiver after the tool state properties have announced their
    /// changes.
    /// </summary>
    public event System.Action ToolModeChanged = default;

    #endregion

    #region ConstructorDestructor

    /// <summary>
    /// The manager does not exist yet here, so all setup that needs it is deferred to the
    /// OnManagerInitialized handler.
    /// </summary>
    public CanvasViewModel() : base(15)
    {
      OnManagerInitialized += CanvasViewModel_OnManagerInitialized;

      gaService = CDI.Resolve<RenveLor.Core.Services.IGoogleAnalyticsService>();
    }

    /// <summary>
    /// Any history change can change whether undo or redo is possible, so both commands are told to
    /// query CanExecute again.
    /// </summary>
    private void HistoryManager_Changed(object sender, ScanCanvas.Structures.HistoryChangedEventArgs e)
    {
      UndoCommand.RaiseCanExecuteChanged();
      RedoCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// The finalizer skips the receiver and manager when they were never created, as when the view
    /// model is collected before the manager was initialized.
    /// </summary>
    ~CanvasViewModel()
    {
      OnManagerInitialized -= CanvasViewModel_OnManagerInitialized;
      canvasDrawMessageReceiver?.Dispose();

      var historyManager = CanvasManager?.HistoryManager;
      if (historyManager != null)
      {
        historyManager.Changed -= HistoryManager_Changed;
      }

    }

    /// <summary>
    /// The layer tree has to be created before its context menu items are read, because the
    /// ContextMenuItemCollection setter also raises UngroupTitle, which reads from the new layer
    /// tree.
    /// </summary>
    private void CanvasViewModel_OnManagerInitialized()
    {
      LayerTreeViewModel = new LayerTreeViewModel(this);
      this.ContextMenuItemCollection = LayerTreeViewModel.GetContextMenuItemCollection();

      // Keeps the undo and redo commands in step with history; the finalizer removes this handler.
      CanvasManager.HistoryManager.Changed += HistoryManager_Changed;

      FileStateManager.Instance.SetManager(CanvasManager);

      // Applies the default view settings to this canvas's manager.
      CanvasSettingManager.Instance.SetCanvasViewDefaultSetting(CanvasManager);
    }

    #endregion

    #region PropertyModel

    // ズーム倍率の最大値、最小値の取得
    public double ZoomMinValue => 10;

    /// <summary>
    /// Evaluates to 1000; together with ZoomMinValue it sets the limits given to ToolZoomEx in
    /// RegisterTool.
    /// </summary>
    public double ZoomMaxValue => 100 * 10; // 10倍

    #endregion
    #region Method

    #region 状態取得

    /// <summary>
    /// Each of these three is false when the manager or its tool manager is null;
    /// ToolModeChangedReceiver raises change notifications for all of them.
    /// </summary>
    public bool ToolIsSelect => CanvasManager?.ToolManager?.Current is ToolSelect;

    public bool ToolIsMove => CanvasManager?.ToolManager?.Current is ToolMove;

    public bool ToolIsZoom => CanvasManager?.ToolManager?.Current is ToolZoomEx;

    #endregion

    #region MessageReceiver
    /// <summary>
    /// Registers one handler for each message type or group. The generic overloads pass the handler
    /// the typed message, and the others pass the base SCMessageBase.
    /// </summary>
    protected override void SetMessageReceiver()
    {
      // The receiver is built from the current CanvasManager and this view model, so a manager
      // must exist when this runs.
      canvasDrawMessageReceiver = new CanvasDrawMessageReceiver(CanvasManager, this);

      // 右ボタン押下
      canvasDrawMessageReceiver.AddReceiverWithoutValidation(RightButtonDownReceiver, new int[] { (int)SCMessageType.Canvas_MouseRightButtonDown, (int)SCMessageType.SCObject_MouseRightButtonDown, (int)SCMessageType.Selection_MouseRightButtonDown });

      // 右ボタン押放
      canvasDrawMessageReceiver.AddReceiverWithoutValidation(RightButtonUpReceiver, new int[] { (int)SCMessageType.SCObject_MouseRightButtonUp, (int)SCMessageType.Canvas_MouseRightButtonUp, (int)SCMessageType.Selection_MouseRightButtonUp });

      // 選択
      canvasDrawMessageReceiver.AddReceiverWithValidation<SelectionMessage_ElementChanged>(SelectionChangedReceiver, (int)SCMessageType.Selection_ElementChanged);

      // テキスト
      canvasDrawMessageReceiver.AddReceiverWithoutValidation(TextMessageReceiver, TextMessage.All);

      // 要素操作モード
      canvasDrawMessageReceiver.AddReceiverWithoutValidation(ElementModeMessageReceiver, ElementModeMessage.All);

      // ズーム倍率
      canvasDrawMessageReceiver.AddReceiverWithValidation<CanvasMessage_ScaleChanged>(ScaleChangeReceiver, (int)SCMessageType.Canvas_ScaleChanged);

      // ドラッグ中のズーム操作
      canvasDrawMessageReceiver.AddReceiverWithValidation<CanvasMessage_ZoomEnd>(EndDragZoomReceiver, (int)SCMessageType.Canvas_ZoomEnd);

      // テキスト編集モードへの移行
      canvasDrawMessageReceiver.AddReceiverWithValidation<TextMessage_BeginTextEdit>(BeginTextEditReceiver, (int)SCMessageType.Text_BeginTextEdit);

      // ツールが切り替わる
      canvasDrawMessageReceiver.AddReceiverWithValidation<ToolMessage_Changed>(ToolModeChangedReceiver, (int)SCMessageType.Tool_Changed);

      // パスの入力完了時
      canvasDrawMessageReceiver.AddReceiverWithValidation<InputPathMessage_EndInput>(EndPathInputReceiver, (int)SCMessageType.InputPath_EndInput);

      // フリーハンドの入力完了時
      canvasDrawMessageReceiver.AddReceiverWithValidation<InputFreeHandMessage_EndInput>(EndFreeHandInputReceiver, (int)SCMessageType.InputFreeHand_EndInput);

      // 機械的なエラー
      canvasDrawMessageReceiver.AddReceiverWithValidation<ErrorMessage_Perforating>(PerforatingErrorReceiver, (int)SCMessageType.Error_Perforating);
    }

    #region ToCalculateCanvasSizeWhenZooming

    public double CanvasScrollableHeight { get; set; }

    public double CanvasScrollableWidth { get; set; }

    #endregion

    #region TheReceiverOfScanCanvasMessage

    /// <summary>
    /// アイテムが選択された場合のイベントを受け取る
    /// </summary>
    private void SelectionChangedReceiver(SelectionMessage_ElementChanged msg)
    {
      // Only forwards the notification; listeners read the selection from the manager themselves.
      this.SelectionElementChanged?.Invoke();
    }

    /// <summary>
    /// テキスト操作に関連するメッセージを受け取る
    /// </summary>
    private void TextMessageReceiver(SCMessageBase msg)
    {
      gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_TextPut);
      this.TextEditModeChanged?.Invoke();
    }

    /// <summary>
    /// <see cref="ElementModeMessage"/> を受け付ける
    /// </summary>
    private void ElementModeMessageReceiver(SCMessageBase msg)
    {
      this.ElementModeChanged?.Invoke();
    }

    /// <summary>
    /// キャンバスの拡大縮小の割合
    /// </summary>
    private void ScaleChangeReceiver(CanvasMessage_ScaleChanged msg)
    {
      this.ZoomScaleChanged?.Invoke();
    }

    /// <summary>
    /// ズームドラッグの終了
    /// </summary>
    private void EndDragZoomReceiver(CanvasMessage_ZoomEnd msg)
    {
      return;
    }

    /// <summary>
    /// テキスト編集モード開始メッセージ
    /// </summary>
    private void BeginTextEditReceiver(TextMessage_BeginTextEdit msg)
    {
      // 選択ツールに切り替える
      this.CanvasManager?.ToolManager?.ChangeTool<ToolSelect>();
    }

    /// <summary>
    /// ツール切り替えのメッセージ取得
    /// </summary>
    private void ToolModeChangedReceiver(ToolMessage_Changed msg)
    {
      // CanvasManager is announced along with the tool flags, so bindings that read the manager
      // through this property refresh after a tool switch.
      RaisePropertyChanged(() => CanvasManager);
      RaisePropertyChanged(() => ToolIsSelect);
      RaisePropertyChanged(() => ToolIsMove);
      RaisePropertyChanged(() => ToolIsZoom);

      ToolModeChanged?.Invoke();
    }

    /// <summary>
    /// パスの入力完了時
    /// </summary>
    private void EndPathInputReceiver(InputPathMessage_EndInput msg)
    {
      gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_PathPut);
      // The switch back to the select tool is queued on the manager's UI context rather than made
      // inside the message handler.
      this.CanvasManager.UIContext.BeginInvoke(() =>
      {
        this.CanvasManager?.ToolManager?.ChangeTool<ToolSelect>();
      });
    }

    /// <summary>
    /// フリーハンドの入力完了時
    /// </summary>
    private void EndFreeHandInputReceiver(InputFreeHandMessage_EndInput msg)
    {
      gaService.TrackEvent(GoogleAnalyticsConsts.GACategory_PC_Main, GoogleAnalyticsConsts.GAAction_FreehandPathPut);
    }

    private void PerforatingErrorReceiver(ErrorMessage_Perforating msg)
    {
      // The error dialog is queued on the UI context, while the forced selection update below runs
      // at once without waiting for the queued dialog.
      this.CanvasManager.UIContext.BeginInvoke(() => {
        // The message parameter is mapped to an error code, which the dialog service shows under
        // the main analytics category.
        ErrorCode errorCode = CanvasWorkspaceError.GetError(msg.Param);
        
        CDI.Resolve<IMessageDialogService>().ShowError(errorCode, GoogleAnalyticsConsts.GACategory_PC_Main);
      });

      // 選択状態を強制的に更新する
      CanvasManager.SelectionImpl.ForceUpdateSelection();
    }
    #endregion

    #endregion

    #region ToolRegister

    /// <summary>
    /// Only the zoom tool is registered here; note that the constructor takes the maximum before
    /// the minimum.
    /// </summary>
    protected override void RegisterTool()
    {
      // ズームツールの登録
      CanvasManager.ToolManager.RegistTool(new ToolZoomEx(CanvasManager, ZoomMaxValue, ZoomMinValue));
    }

    #endregion

    #region CursorRegister

    /// <summary>
    /// ツールモードごとのカーソルを登録
    /// </summary>
    protected override void SetToolModeCursor()
    {
      // Maps each tool mode to a cursor kind through the cursor service; all tools are looked up
      // on the current manager's tool manager.
      var cursorService = MvvmCross.Mvx.IoCProvider.Resolve<ICursorService>();

      // ツール選択
      cursorService.RegisterToolModeCursor(CanvasManager.ToolManager.GetTool<ToolSelect>(), 0, CursorKind.Select);

      // ツール移動・D&D
      cursorService.RegisterToolModeCursor(CanvasManager.ToolManager.GetTool<ToolMove>(), ToolMove.ToolMode.Idle, CursorKind.HandOpen);
      // The move tool shows an open hand while idle and a closed hand while moving.
      cursorService.RegisterToolModeCursor(CanvasManager.ToolManager.GetTool<ToolMove>(), ToolMove.ToolMode.Moving, CursorKind.HandClose);

      // ツールズーム
      cursorService.RegisterToolModeCursor(CanvasManager.ToolManager.GetTool<ToolZoomEx>(), ToolZoom.ToolMode.CursorInRegionPlus, CursorKind.ZoomPlus);
      // Of the zoom modes registered here, only CursorInRegionPlus gets the plus cursor; Drag,
      // DragZoomIn, ALLZoomMode and TooSmallZoomMode all get the minus cursor.
      cursorService.RegisterToolModeCursor(CanvasManager.ToolManager.GetTool<ToolZoomEx>(), ToolZoom.ToolMode.Drag, CursorKind.ZoomMinus);
      cursorService.RegisterToolModeCursor(CanvasManager.ToolManager.GetTool<ToolZoomEx>(), ToolZoom.ToolMode.DragZoomIn, CursorKind.ZoomMinus);
      cursorService.RegisterToolModeCursor(CanvasManager.ToolManager.GetTool<ToolZoomEx>(), ToolZoom.ToolMode.ALLZoomMode, CursorKind.ZoomMinus);
      cursorService.RegisterToolModeCursor(CanvasManager.ToolManager.GetTool<ToolZoomEx>(), ToolZoom.ToolMode.TooSmallZoomMode, CursorKind.ZoomMinus);

      // ツールテキスト
      cursorService.RegisterToolModeCursor(CanvasManager.ToolManager.GetTool<ToolInputText>(), ToolInputText.ToolMode.Input, CursorKind.InputText);

      // ツールパス
      cursorService.RegisterToolModeCursor(CanvasManager.ToolManager.GetTool<ToolInputPath>(), ToolInputPath.ToolMode.Input, CursorKind.InputPath);

      // ツールフリーハンド
      cursorService.RegisterToolModeCursor(CanvasManager.ToolManager.GetTool<ToolInputFreeHand>(), ToolInputFreeHand.ToolMode.Input, CursorKind.InputFreehand);

      // ツールラインストーン
      cursorService.RegisterToolModeCursor(CanvasManager.ToolManager.GetTool<ToolInputRhinestone>(), ToolInputRhinestone.ToolMode.Input, CursorKind.InputRhinestone);

      // ユーザーカーソル　（ユーザーカーソルといえ、大きさが16x16と決まってるので、実際にOutlineCursorで描画する必要がないため、DrawableViewModelにOtlineCursorではなくDrawableCursorを使って、個別のカーソルを登録することにする。）
      cursorService.RegisterUserCursor<CursorTypes>(CursorTypes.Size, CursorKind.Move);
      // User cursors are keyed by CursorTypes values, and each one is paired with a CursorKind.
      cursorService.RegisterUserCursor<CursorTypes>(CursorTypes.MovePoint, CursorKind.MovePoint);
      cursorService.RegisterUserCursor<CursorTypes>(CursorTypes.AddPoint, CursorKind.AddPoint);
      cursorService.RegisterUserCursor<CursorTypes>(CursorTypes.SizeNESW, CursorKind.SizeNESW);
      cursorService.RegisterUserCursor<CursorTypes>(CursorTypes.SizeNS, CursorKind.SizeNS);
      cursorService.RegisterUserCursor<CursorTypes>(CursorTypes.SizeNWSE, CursorKind.SizeNWSE);
      cursorService.RegisterUserCursor<CursorTypes>(CursorTypes.SizeWE, CursorKind.SizeWE);
      cursorService.RegisterUserCursor<CursorTypes>(CursorTypes.Wait, CursorKind.Wait);
      // Rotation is the one user cursor keyed by a string instead of a CursorTypes value.
      cursorService.RegisterUserCursor<string>("rotate_cursor", CursorKind.Rotate);
    }

    #endregion
    /// <summary>
    /// True only when the select tool is active and at least one element is selected; a null
    /// SelectionManager gives null &gt; 0, which is false.
    /// </summary>
    public override bool ExistSelectedObject()
    {
      return this.ToolIsSelect && this.CanvasManager.SelectionManager?.Count > 0;
    }

    #endregion

    #region ContextMenu

    /// <summary>
    /// Set by the manager-initialized handler; every set also announces UngroupTitle, because that
    /// title comes from the layer tree.
    /// </summary>
    public ObservableCollection<IContextMenuItemContext> ContextMenuItemCollection
    {
      get { return contextMenuItemCollection; }
      set
      {
        contextMenuItemCollection = value;
        RaisePropertyChanged(() => ContextMenuItemCollection);
        RaisePropertyChanged(() => UngroupTitle);
      }
    }

    /// <summary>
    /// Null until the layer tree view model exists.
    /// </summary>
    public string UngroupTitle => LayerTreeViewModel?.UngroupTitle;

    #region コンテキストメニュー表示処理
    // 右ボタンクリック
    void RightButtonUpReceiver(SCMessageBase msg)
    {
      // Goes through the property setter, which refuses to open the menu unless the select, move
      // or zoom tool is active.
      this.ContextMenuIsOpen = true;
    }

    private ObservableCollection<IContextMenuItemContext> contextMenuItemCollection;

    private bool contextMenuIsOpen;

    /// <summary>
    ///     コンテキストメニューを開くか
    /// </summary>
    public bool ContextMenuIsOpen
    {
      get
      {
        return contextMenuIsOpen;
      }
      set
      {
        // Setting the current value does nothing and raises no notification.
        if (contextMenuIsOpen != value)
        {
          // Closing is always allowed and only opening is filtered. For example, with the text
          // tool active, setting true returns without storing the value or raising a notification.
          if (value && !ToolIsSelect && !ToolIsMove && !ToolIsZoom)
          {
            // 選択・移動・ズームツール以外ではコンテキストメニューを開かない
            return;
          }
          contextMenuIsOpen = value;
          RaisePropertyChanged(() => ContextMenuIsOpen);
        }
      }
    }
    #endregion

    #endregion

    #region undoCommand/redoCommand

    /// <summary>
    /// 1つ前の操作を戻す
    /// </summary>
    private PropertyBindableCommand undoCommand;
    public PropertyBindableCommand UndoCommand
    {
      get
      {
        // Undo runs inside an ExpandedKeeper on the layer tree collection and a
        // ViewUpdateTimingRangeManager scope, and both are disposed after Undo returns. The
        // command is enabled only when CanUndo is true; a null manager or history manager disables
        // it.
        return undoCommand ?? (undoCommand = new PropertyBindableCommand(
          () =>
          {
            using (new ExpandedKeeper(LayerTreeCollection, true))
            {
              using (new ViewUpdateTimingRangeManager())
              {
                CanvasManager.HistoryManager.Undo();
              }
            }
          }, () => CanvasManager?.HistoryManager?.CanUndo == true));
      }
    }

    /// <summary>
    /// 1つ前の操作をやり直す
    /// </summary>
    private PropertyBindableCommand redoCommand;
    public PropertyBindableCommand RedoCommand
    {
      get
      {
        // Mirrors UndoCommand, using Redo and CanRedo with the same two scopes around the call.
        return redoCommand ?? (redoCommand = new PropertyBindableCommand(
          () =>
          {
            using (new ExpandedKeeper(LayerTreeCollection, true))
            {
              using (new ViewUpdateTimingRangeManager())
              {
                CanvasManager.HistoryManager.Redo();
              }
            }
          }, () => CanvasManager?.HistoryManager?.CanRedo == true));
      }
    }
    #endregion

    #region DocumentOpenCloseMethod

    // 右ボタン押し
    void RightButtonDownReceiver(SCMessageBase msg)
    {
    }

    /// <summary>
    /// Requires CanvasManager to be set, since there is no null check before calling into the text
    /// object.
    /// </summary>
    public void EnterTextEditMode()
    {
      CanvasManager.TextObjectImpl.BeginTextEditMode();
    }

    public bool IsPathEditMode()
    {
      // Comparing with true turns a null manager or element manager into false.
      return CanvasManager?.ElementManager?.IsActive() == true;
    }

    public bool IsTextEditMode()
    {
      // A null manager or text object canvas manager gives false rather than null.
      return CanvasManager?.TextObjectCanvasManager?.IsEditMode == true;
    }


    #endregion
  }
}
