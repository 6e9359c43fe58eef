using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Models;
using RenveLor.Core.ViewModels;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using GoogleAnalyticsTracker.Core;
using ScanCanvas.Rhinestone;
using ScanCanvas.Figure;
using ScanCanvas.Text;
using ScanCanvas.Geometry;

namespace RenveLor.Core.Services
{
	/// <summary>
	/// Google Analytics event definition.
	/// </summary>
	public static class GoogleAnalyticsConsts
	{
		/// <summary>
		/// Tracking ID.
		/// </summary>
		/// <value>
		/// The tracking identifier.
		/// </value>
		public static string TrackingID = "UA-XXXXXXXXX-X";
		/// <summary>
		/// Dispatch interval.
		/// </summary>
		/// <value>
		/// The dispatch interval.
		/// </value>
		public static int DispatchInterval = 60;

		#region Category

		/// <summary>
		/// Begin
		/// </summary>
		/// <remarks>
		/// DO NOT USE!!
		/// </remarks>
		/// <value>
		/// The GACategory pc splash.
		/// </value>
		public static string GACategory_PC_Splash = "SplashWindow1PC";
		/// <summary>
		/// Begin
		/// </summary>
		/// <remarks>DO NOT USE!!</remarks>
		/// <value>
		/// The GACategory pc login.
		/// </value>
		public static string GACategory_PC_Login = "SplashWindow2PC";
		/// <summary>
		/// Begin
		/// </summary>
		/// <remarks>DO NOT USE!!</remarks>
		/// <value>
		/// The GACategory pc main.
		/// </value>
		public static string GACategory_PC_Main = "FirstpagePC";
		/// <summary>
		/// The GACategory pc object panel shapes.
		/// </summary>
		public static string GACategory_PC_ObjectPanel_Shapes = "ShapesPC";
		/// <summary>
		/// The GACategory pc object panel borders.
		/// </summary>
		public static string GACategory_PC_ObjectPanel_Borders = "BordersPC";
		/// <summary>
		/// The GACategory pc object panel words.
		/// </summary>
		public static string GACategory_PC_ObjectPanel_Words = "WordsPC";
		/// <summary>
		/// The GACategory pc object panel stamp.
		/// </summary>
		public static string GACategory_PC_ObjectPanel_Stamp = "StampsPC";
		/// <summary>
		/// The GACategory pc object panel rhinestone.
		/// </summary>
		public static string GACategory_PC_ObjectPanel_Rhinestone = "RhinestonesPC";
		/// <summary>
		/// The GACategory pc object panel line embossing.
		/// </summary>
		public static string GACategory_PC_ObjectPanel_LineEmbossing = "LineEmbossingsPC";
		/// <summary>
		/// The GACategory pc object panel region embossing.
		/// </summary>
		public static string GACategory_PC_ObjectPanel_RegionEmbossing = "RegionEmbossingsPC";
		/// <summary>
		/// The GACategory pc object panel foiling.
		/// </summary>
		public static string GACategory_PC_ObjectPanel_Foiling = "FoilingsPC";
		/// <summary>
		/// The GACategory pc object panel roll feeder.
		/// </summary>
		public static string GACategory_PC_ObjectPanel_RollFeeder = "RollFeedersPC";
		/// <summary>
		/// The GACategory pc object panel perforating.
		/// </summary>
		public static string GACategory_PC_ObjectPanel_Perforating = "PerforatingPC";
		/// <summary>
		/// The GACategory pc control panel properties.
		/// </summary>
		public static string GACategory_PC_ControlPanel_Properties = "PropertiesPC";
		/// <summary>
		/// The GACategory pc control panel edit.
		/// </summary>
		public static string GACategory_PC_ControlPanel_Edit = "EditPC";
		/// <summary>
		/// The GACategory pc control panel layers.
		/// </summary>
		public static string GACategory_PC_ControlPanel_Layers = "LayersPC";
		/// <summary>
		/// The GACategory pc control panel artboard.
		/// </summary>
		public static string GACategory_PC_ControlPanel_Artboard = "ArtboardPC";
		/// <summary>
		/// The GACategory pc control panel rhinestone.
		/// </summary>
		public static string GACategory_PC_ControlPanel_Rhinestone = "RhinestonePC";
		/// <summary>
		/// The GACategory pc resize.
		/// </summary>
		public static string GACategory_PC_Resize = "ResizePC";
        /// <summary>
        /// The GACategory pc offset line.
        /// </summary>
        public static string GACategory_PC_OffsetLine = "OffsetLinePC";
        /// <summary>
        /// The GACategory pc about.
        /// </summary>
        public static string GACategory_PC_About = "AboutPC";
        /// <summary>
        /// The GACategory pc account.
        /// </summary>
        public static string GACategory_PC_Account = "AccountPC";
		/// <summary>
		/// The GACategory pc proxy.
		/// </summary>
		public static string GACategory_PC_Proxy = "ProxyPC";
		/// <summary>
		/// The GACategory pc soft update.
		/// </summary>
		public static string GACategory_PC_SoftwareUpdate = "SoftwareUpdatePC";
		/// <summary>
		/// The GACategory pc license.
		/// </summary>
		public static string GACategory_PC_License = "LicensePC";
		/// <summary>
		/// The GACategory pc language.
		/// </summary>
		public static string GACategory_PC_Language = "LanguagePC";
		/// <summary>
		/// The GACategory pc save confirmation.
		/// </summary>
		public static string GACategory_PC_SaveConfirmation = "ConfirmPC";
		/// <summary>
		/// The GACategory pc no gui.
		/// </summary>
		public static string GACategory_PC_NOGUI = "NoGuiPC";
		/// <summary>
		/// The GACategory pc image trace file select.
		/// </summary>
		public static string GACategory_PC_ImageTrace_FileSelect = "ImageTrace1PC";
		/// <summary>
		/// The GACategory pc image trace exec.
		/// </summary>
		public static string GACategory_PC_ImageTrace_Exec = "ImageTrace2PC";
		/// <summary>
		/// The GACategory pc weeding box.
		/// </summary>
		public static string GACategory_PC_WeedingBox = "WeedingBoxPC";
		/// <summary>
		/// The GACategory pc sticker.
		/// </summary>
		public static string GACategory_PC_Sticker = "PrintableStickerPC";
		/// <summary>
		/// The GACategory pc tiling.
		/// </summary>
		public static string GACategory_PC_Tiling = "TilingPC";

        #endregion

        #region Action


        /// <summary>
        /// The GAA ction_ signin interval.
        /// </summary>
        public static string GAAction_SigninInterval = "SigninInterval";
		/// <summary>
		/// The GAA ction_ signin.
		/// </summary>
		public static string GAAction_Signin = "Signin";
		/// <summary>
		/// The GAA ction_ signout.
		/// </summary>
		public static string GAAction_Signout = "SignOut";
		/// <summary>
		/// The GAA ction_ new account.
		/// </summary>
		public static string GAAction_NewAccount = "NewAccount";
		/// <summary>
		/// The GAA ction_ tos.
		/// </summary>
		public static string GAAction_TOS = "Terms";
		/// <summary>
		/// The GAA ction_ forget identifier.
		/// </summary>
		public static string GAAction_ForgetID = "ForgetID";
		/// <summary>
		/// The GAA ction_ forget password.
		/// </summary>
		public static string GAAction_ForgetPassword = "ForgetPassword";
		/// <summary>
		/// The GAA ction_ SNC online.
		/// </summary>
		public static string GAAction_SNCOnline = "SNCOnline";
		/// <summary>
		/// The GAA ction_ proxy setting.
		/// </summary>
		public static string GAAction_ProxySetting = "ProxySetting";
		/// <summary>
		/// The GAA ction_ language setting.
		/// </summary>
		public static string GAAction_LanguageSetting = "LanguageSetting";
		/// <summary>
		/// The GAA ction_ version.
		/// </summary>
		public static string GAAction_Version = "Version";
		/// <summary>
		/// The GAA ction_ show update.
		/// </summary>
		public static string GAAction_ShowUpdate = "ShowUpdate";
		/// <summary>
		/// The GAA ction_ language.
		/// </summary>
		public static string GAAction_Language = "Language";
		/// <summary>
		/// The GAA action_ export.
		/// </summary>
		public static string GAAction_Export = "Export";
		/// <summary>
		/// The GAA action_ undo.
		/// </summary>
		public static string GAAction_Undo = "Undo";
		/// <summary>
		/// The GAA action_ redo.
		/// </summary>
		public static string GAAction_Redo = "Redo";
		/// <summary>
		/// The GAA ction_ select.
		/// </summary>
		public static string GAAction_Select = "Select";
		/// <summary>
		/// The GAA ction_ hand tool.
		/// </summary>
		public static string GAAction_HandTool = "HandTool";
		/// <summary>
		/// The GAA ction_ zoom up.
		/// </summary>
		public static string GAAction_Zoom_Up = "Zoom-Up";
		/// <summary>
		/// The GAA ction_ zoom down.
		/// </summary>
		public static string GAAction_Zoom_Down = "Zoom-Down";
		/// <summary>
		/// The GAA ction_ zoom.
		/// </summary>
		public static string GAAction_Zoom = "Zoom";
		/// <summary>
		/// The GAA ction_ zoom tool.
		/// </summary>
		public static string GAAction_Zoom_Tool = "ZoomButton";

		/// <summary>
		/// The GAA ction_ cut draw.
		/// </summary>
		public static string GAAction_Cut_Draw = "Cut-Draw";

		/// <summary>
		/// The GAA ction_ fill color.
		/// </summary>
		public static string GAAction_FillColor = "FillColor";
		/// <summary>
		/// The GAA ction_ line color.
		/// </summary>
		public static string GAAction_LineColor = "LineColor";
		/// <summary>
		/// The GAA ction_ line width.
		/// </summary>
		public static string GAAction_LineWidth = "LineWidth";
		/// <summary>
		/// The GAA ction_ line dash pattern.
		/// </summary>
		public static string GAAction_LineDashPattern = "LineDashPattern";
		/// <summary>
		/// The GAA ction_ pierce spacing.
		/// </summary>
		public static string GAAction_PierceSpacing = "PierceSpacing";
		/// <summary>
		/// The GAA ction_ text font.
		/// </summary>
		public static string GAAction_TextFont = "TextFont";
		/// <summary>
		/// The GAA ction_ text style.
		/// </summary>
		public static string GAAction_TextStyle = "TextStyle";
		/// <summary>
		/// The GAA ction_ character spacing.
		/// </summary>
		public static string GAAction_CharactorSpacing = "CharactorSpacing";
		/// <summary>
		/// The GAA ction_ canvas project.
		/// </summary>
		public static string GAAction_CanvasProject = "CanvasProject";
		/// <summary>
		/// The GAA ction_ text.
		/// </summary>
		public static string GAAction_Text = "Text";
		/// <summary>
		/// The GAA ction_ text put.
		/// </summary>
		public static string GAAction_TextPut = "TextPut";
		/// <summary>
		/// The GAA ction_ import image file.
		/// </summary>
		public static string GAAction_ImportImageFile = "ImportImageFile";
		/// <summary>
		/// The GAA ction_ import image file ext.
		/// </summary>
		public static string GAAction_ImportImageFile_Ext = "ImportImageFile-Ext";
		/// <summary>
		/// The GAA ction_ image trace.
		/// </summary>
		public static string GAAction_ImageTrace = "ImageTrace";
		/// <summary>
		/// The GAA ction_ path.
		/// </summary>
		public static string GAAction_Path = "Path";
		/// <summary>
		/// The GAA ction_ path put.
		/// </summary>
		public static string GAAction_PathPut = "PathPut";
		/// <summary>
		/// The GAA ction_ freehand path.
		/// </summary>
		public static string GAAction_FreehandPath = "FreehandPath";
		/// <summary>
		/// The GAA ction_ freehand path put.
		/// </summary>
		public static string GAAction_FreehandPathPut = "FreehandPathPut";
		/// <summary>
		/// The GAA ction_ place rhinestone.
		/// </summary>
		public static string GAAction_PlaceRhinestone = "PlaceRhinestone";
		/// <summary>
		/// The GAA ction_ new.
		/// </summary>
		public static string GAAction_New = "New";
		/// <summary>
		/// The GAA ction_ open.
		/// </summary>
		public static string GAAction_Open = "Open";
		/// <summary>
		/// The GAA ction_ save.
		/// </summary>
		public static string GAAction_Save = "Save";
		/// <summary>
		/// The GAA ction_ save as.
		/// </summary>
		public static string GAAction_SaveAs = "SaveAs";
		/// <summary>
		/// The GAA ction_ import image.
		/// </summary>
		public static string GAAction_ImportImage = "ImportImage";
		/// <summary>
		/// The GAA ction_ quit.
		/// </summary>
		public static string GAAction_Quit = "Quit";
		/// <summary>
		/// The GAA ction_ cut.
		/// </summary>
		public static string GAAction_Cut = "Cut";
		/// <summary>
		/// The GAA ction_ copy.
		/// </summary>
		public static string GAAction_Copy = "Copy";
		/// <summary>
		/// The GAA ction_ paste.
		/// </summary>
		public static string GAAction_Paste = "Paste";
		/// <summary>
		/// The GAA ction_ select all.
		/// </summary>
		public static string GAAction_SelectAll = "SelectAll";
		/// <summary>
		/// The GAA ction_ clear selection.
		/// </summary>
		public static string GAAction_ClearSelection = "ClearSelection";

        /// <summary>
        /// The GAA ction_ change line attribute.
        /// </summary>
        public static string GAAction_ChangeLineAttr = "ChangeLineAttr";
		/// <summary>
		/// The GAA ction_ resize.
		/// </summary>
		public static string GAAction_Resize = "Resize";
		/// <summary>
		/// The GAA ction_ flip.
		/// </summary>
		public static string GAAction_Flip = "Flip";
		/// <summary>
		/// The GAA ction_ align.
		/// </summary>
		public static string GAAction_Align = "Align";
		/// <summary>
		/// The GAA ction_ overlap.
		/// </summary>
		public static string GAAction_Overlap = "Overlap";
		/// <summary>
		/// The GAA ction_ offset line.
		/// </summary>
		public static string GAAction_OffsetLine = "OffsetLine";
		/// <summary>
		/// The GAA ction_ duplicate.
		/// </summary>
		public static string GAAction_Duplicate = "Duplicate";
		/// <summary>
		/// The GAA ction_ delete.
		/// </summary>
		public static string GAAction_Delete = "Delete";
		/// <summary>
		/// The GAA ction_ eye.
		/// </summary>
		public static string GAAction_Eye = "Eye";
		/// <summary>
		/// The GAA ction_ lock.
		/// </summary>
		public static string GAAction_Lock = "Lock";
		/// <summary>
		/// The GAA ction_ unlock all.
		/// </summary>
		public static string GAAction_UnlockAll = "UnlockAll";
		/// <summary>
		/// The GAA ction_ group ungroup.
		/// </summary>
		public static string GAAction_Group_Ungroup = "Group-Ungroup";
		/// <summary>
		/// The GAA ction_ arrange.
		/// </summary>
		public static string GAAction_Arrange = "Arrange";
		/// <summary>
		/// The GAA ction_ zoom fit.
		/// </summary>
		public static string GAAction_ZoomFit = "Zoom-Fit";
		/// <summary>
		/// The GAA ction_ zoom in.
		/// </summary>
		public static string GAAction_ZoomIn = "Zoom-In";
		/// <summary>
		/// The GAA ction_ zoom out.
		/// </summary>
		public static string GAAction_ZoomOut = "Zoom-Out";
		/// <summary>
		/// The GAA ction_ unit.
		/// </summary>
		public static string GAAction_Unit = "Unit";
		/// <summary>
		/// The GAA ction_ show hide ruler.
		/// </summary>
		public static string GAAction_ShowHideRuler = "ShowHideRuler";
		/// <summary>
		/// The GAA ction_ hide show mat image.
		/// </summary>
		public static string GAAction_HideShowMatImage = "HideShowMatImage";
		/// <summary>
		/// The GAA ction_ hide show grid.
		/// </summary>
		public static string GAAction_HideShowGrid = "HideShowGrid";
        /// <summary>
        /// The GAA ction_ snap to grid.
        /// </summary>
        public static string GAAction_SnapToGrid = "SnapToGrid";
        /// <summary>
        /// The GAA ction_ hide show print mark.
        /// </summary>
        public static string GAAction_HideShowPrintMark = "HideShowRegistrationMark";
        /// <summary>
        /// The GAA ction_ tiling.
        /// </summary>
        public static string GAAction_Tiling = "Tiling";
		/// <summary>
		/// The GAA ction_ online QRG.
		/// </summary>
		public static string GAAction_OnlineQRG = "OnlineQRG";
		/// <summary>
		/// The GAA ction_ online help rhinestone.
		/// </summary>
		public static string GAAction_OnlineHelpRhinestone = "OnlineHelpRhinestone";
		/// <summary>
		/// The GAA ction_ online help sticker.
		/// </summary>
		public static string GAAction_OnlineHelpSticker = "OnlineHelpSticker";
		/// <summary>
		/// The GAA ction_ online help EIT.
		/// </summary>
		public static string GAAction_OnlineHelpEIT = "OnlineHelpEIT";
		/// <summary>
		/// The GAA ction_ online help roll feeder.
		/// </summary>
		public static string GAAction_OnlineHelpRollFeeder = "OnlineHelpRollFeeder";
		/// <summary>
		/// The GAA ction_ online help perforating.
		/// </summary>
		public static string GAAction_OnlineHelpPerforating = "OnlineHelpPerforating";
		/// <summary>
		/// The GAA ction_ online help print2 cut.
		/// </summary>
		public static string GAAction_OnlineHelpPrint2Cut = "OnlineHelpPrint2Cut";
		/// <summary>
		/// The GAA ction_ online help vinyl blade.
		/// </summary>
		public static string GAAction_OnlineHelpVinylBlade = "OnlineHelpVinylBlade";
		/// <summary>
		/// The GAA ction_ online video.
		/// </summary>
		public static string GAAction_OnlineVideo = "OnlineVideo";
		/// <summary>
		/// The GAA ction_ support page.
		/// </summary>
		public static string GAAction_SupportPage = "SupportPage";
		/// <summary>
		/// The GAA ction_ account setting.
		/// </summary>
		public static string GAAction_AccountSetting = "AccountSetting";
		/// <summary>
		/// The GAA ction_ check version.
		/// </summary>
		public static string GAAction_CheckVersion = "CheckVersion";
		/// <summary>
		/// The GAA ction_ license.
		/// </summary>
		public static string GAAction_License = "License";
		/// <summary>
		/// The GAA ction_ about.
		/// </summary>
		public static string GAAction_About = "About";
		/// <summary>
		/// The GAA ction_ context cut.
		/// </summary>
		public static string GAAction_ContextCut = "Context-Cut";
		/// <summary>
		/// The GAA ction_ context copy.
		/// </summary>
		public static string GAAction_ContextCopy = "Context-Copy";
		/// <summary>
		/// The GAA ction_ context paste.
		/// </summary>
		public static string GAAction_ContextPaste = "Context-Paste";
		/// <summary>
		/// The GAA ction_ context duplicate.
		/// </summary>
		public static string GAAction_ContextDuplicate = "Context-Duplicate";
		/// <summary>
		/// The GAA ction_ context delete.
		/// </summary>
		public static string GAAction_ContextDelete = "Context-Delete";
		/// <summary>
		/// The GAA ction_ context group ungroup.
		/// </summary>
		public static string GAAction_ContextGroupUngroup = "Context-Group-Ungroup";
		/// <summary>
		/// The GAA ction_ context fit text.
		/// </summary>
		public static string GAAction_ContextFitText = "Context-FitText";
		/// <summary>
		/// The GAA ction_ context convert to path.
		/// </summary>
		public static string GAAction_ContextConvertToPath = "Context-ConvertToPath";
		/// <summary>
		/// The GAA ction_ context arrange.
		/// </summary>
		public static string GAAction_ContextArrange = "Context-Arrange";
		/// <summary>
		/// The GAA ction_ position x.
		/// </summary>
		public static string GAAction_PositionX = "PositionX";
		/// <summary>
		/// The GAA ction_ position y.
		/// </summary>
		public static string GAAction_PositionY = "PositionY";
		/// <summary>
		/// The GAA ction_ size width.
		/// </summary>
		public static string GAAction_SizeWidth = "SizeWidth";
		/// <summary>
		/// The GAA ction_ size height.
		/// </summary>
		public static string GAAction_SizeHeight = "SizeHeight";
		/// <summary>
		/// The GAA ction_ angle.
		/// </summary>
		public static string GAAction_Angle = "Angle";
		/// <summary>
		/// The GAA action_ select data.
		/// </summary>
		public static string GAAction_SelectData = "SelectData";
		/// <summary>
		/// The GAA ction_ float dock.
		/// </summary>
		public static string GAAction_FloatDock = "FloatDock";
		/// <summary>
		/// The GAA ction_ operation.
		/// </summary>
		public static string GAAction_Operation = "Operation";
		/// <summary>
		/// The GAA ction_ color fill.
		/// </summary>
		public static string GAAction_ColorFill = "Color-Fill";
		/// <summary>
		/// The GAA ction_ color line.
		/// </summary>
		public static string GAAction_ColorLine = "Color-Line";
		/// <summary>
		/// The GAA ction_ line up.
		/// </summary>
		public static string GAAction_LineUp = "Line-Up";
		/// <summary>
		/// The GAA ction_ line down.
		/// </summary>
		public static string GAAction_LineDown = "Line-Down";
		/// <summary>
		/// The GAA ction_ line.
		/// </summary>
		public static string GAAction_Line = "Line";
		/// <summary>
		/// The GAA ction_ dash pattern.
		/// </summary>
		public static string GAAction_DashPattern = "DashPattern";
		/// <summary>
		/// The GAA ction_ font.
		/// </summary>
		public static string GAAction_Font = "Font";
		/// <summary>
		/// The GAA ction_ style.
		/// </summary>
		public static string GAAction_Style = "Style";
		/// <summary>
		/// The GAA ction_ character spacing up.
		/// </summary>
		public static string GAAction_CharactorSpacingUp = "CharactorSpacing-Up";
		/// <summary>
		/// The GAA ction_ character spacing down.
		/// </summary>
		public static string GAAction_CharactorSpacingDown = "CharactorSpacing-Down";
		/// <summary>
		/// The GAA ction_ fit text h align.
		/// </summary>
		public static string GAAction_FitText_HAlign = "FitText-H-Align";
		/// <summary>
		/// The GAA ction_ fit text v align.
		/// </summary>
		public static string GAAction_FitText_VAlign = "FitText-V-Align";
		/// <summary>
		/// The GAA ction_ fit text path direction.
		/// </summary>
		public static string GAAction_FitText_PathDirection = "FitText-PathDirection";
		/// <summary>
		/// The GAA ction_ position x up.
		/// </summary>
		public static string GAAction_PositionXUp = "PositionX-Up";
		/// <summary>
		/// The GAA ction_ position x down.
		/// </summary>
		public static string GAAction_PositionXDown = "PositionX-Down";
		/// <summary>
		/// The GAA ction_ position y up.
		/// </summary>
		public static string GAAction_PositionYUp = "PositionY-Up";
		/// <summary>
		/// The GAA ction_ position y down.
		/// </summary>
		public static string GAAction_PositionYDown = "PositionY-Down";
		/// <summary>
		/// The GAA ction_ size width up.
		/// </summary>
		public static string GAAction_SizeWidthUp = "SizeWidth-Up";
		/// <summary>
		/// The GAA ction_ size width down.
		/// </summary>
		public static string GAAction_SizeWidthDown = "SizeWidth-Down";
		/// <summary>
		/// The GAA ction_ size height up.
		/// </summary>
		public static string GAAction_SizeHeightUp = "SizeHeight-Up";
		/// <summary>
		/// The GAA ction_ size height down.
		/// </summary>
		public static string GAAction_SizeHeightDown = "SizeHeight-Down";
		/// <summary>
		/// The GAA ction_ aspect ratio.
		/// </summary>
		public static string GAAction_AspectRatio = "AspectRatio";
		/// <summary>
		/// The GAA ction_ angle up.
		/// </summary>
		public static string GAAction_AngleUp = "Angle-Up";
		/// <summary>
		/// The GAA ction_ angle down.
		/// </summary>
		public static string GAAction_AngleDown = "Angle-Down";
		/// <summary>
		/// The GAA ction_ angle handle.
		/// </summary>
		public static string GAAction_AngleHandle = "Angle-Handle";
		/// <summary>
		/// The GAA ction_ drag drop.
		/// </summary>
		public static string GAAction_DragDrop = "DragDrop";
		/// <summary>
		/// The GAA ction_ artboard size.
		/// </summary>
		public static string GAAction_ArtboardSize = "ArtboardSize";
		/// <summary>
		/// The GAA ction_ ruler unit.
		/// </summary>
		public static string GAAction_RulerUnit = "RulerUnit";
		/// <summary>
		/// The GAA ction_ show RULER.
		/// </summary>
		public static string GAAction_ShowRuler = "ShowRuler";
		/// <summary>
		/// The GAA ction_ show mat image.
		/// </summary>
		public static string GAAction_ShowMatImage = "ShowMatImage";
		/// <summary>
		/// The GAA ction_ show grid.
		/// </summary>
		public static string GAAction_ShowGrid = "ShowGrid";
		/// <summary>
		/// The GAA ction_ spacing up.
		/// </summary>
		public static string GAAction_SpacingUp = "Spacing-Up";
		/// <summary>
		/// The GAA ction_ spacing down.
		/// </summary>
		public static string GAAction_SpacingDown = "Spacing-Down";
		/// <summary>
		/// The GAA ction_ spacing.
		/// </summary>
		public static string GAAction_Spacing = "Spacing";
		/// <summary>
		/// The GAA ction_ direction.
		/// </summary>
		public static string GAAction_Direction = "Direction";
		/// <summary>
		/// The GAA ction_ coner type.
		/// </summary>
		public static string GAAction_ConerType = "ConerType";
		/// <summary>
		/// The GAA ction_ original line.
		/// </summary>
		public static string GAAction_OriginalLine = "OriginalLine";
		/// <summary>
		/// The GAA ction_ only outer edge.
		/// </summary>
		public static string GAAction_OnlyOuterEdge = "OnlyOuterEdge";
		/// <summary>
		/// The GAA ction_ proxy.
		/// </summary>
		public static string GAAction_Proxy = "Proxy";
		/// <summary>
		/// The GAA ction_ update.
		/// </summary>
		public static string GAAction_Update = "Update";
		/// <summary>
		/// The GAA action_ check detail.
		/// </summary>
		public static string GAAction_CheckDetail = "CheckDetail";
		/// <summary>
		/// The GAA ction_ ok.
		/// </summary>
		public static string GAAction_OK = "OK";
		/// <summary>
		/// The GAA ction_ cancel.
		/// </summary>
		public static string GAAction_Cancel = "Cancel";
		/// <summary>
		/// The GAA ction_ error.
		/// </summary>
		public static string GAAction_Error = "Error";
		/// <summary>
		/// The GAA ction_ load from pc.
		/// </summary>
		public static string GAAction_LoadFromPC = "LoadFromPC";
		/// <summary>
		/// The GAA ction_ load scan data.
		/// </summary>
		public static string GAAction_LoadScanData = "LoadScanData";
		/// <summary>
		/// The GAA ction_ transfer FCM.
		/// </summary>
		public static string GAAction_TransferFCM = "TransferFCM";
		/// <summary>
		/// The GAA ction_ zoom drag.
		/// </summary>
		public static string GAAction_ZoomDrag = "Zoom-Drag";
		/// <summary>
		/// The GAA ction_ zoom fit selection.
		/// </summary>
		public static string GAAction_ZoomFitSelection = "Fit2Selection";
		/// <summary>
		/// The GAA ction_ zoom fit all.
		/// </summary>
		public static string GAAction_ZoomFitAll = "Fit2All";
		/// <summary>
		/// The GAA action_ zoom25 percent.
		/// </summary>
		public static string GAAction_Zoom25Percent = "Zoom-25percent";
		/// <summary>
		/// The GAA action_ zoom50 percent.
		/// </summary>
		public static string GAAction_Zoom50Percent = "Zoom-50percent";
		/// <summary>
		/// The GAA action_ zoom100 percent.
		/// </summary>
		public static string GAAction_Zoom100Percent = "Zoom-100percent";
		/// <summary>
		/// The GAA action_ zoom200 percent.
		/// </summary>
		public static string GAAction_Zoom200Percent = "Zoom-200percent";
		/// <summary>
		/// The GAA action_ zoom400 percent.
		/// </summary>
		public static string GAAction_Zoom400Percent = "Zoom-400percent";

		/// <summary>
		/// Action texts from here on carry no XML docs; several contain spaces, so they must be
		/// sent exactly as written for reports that group on the action text to keep matching.
		/// </summary>
		public static string GAAction_Open_Recent = "Open Recent";
		public static string GAAction_Distribute_Objects = "Distribute Objects";
		public static string GAAction_Horizontal_Distribute_Space = "Horizontal Distribute Space";
		public static string GAAction_Vertical_Distribute_Space = "Vertical Distribute Space";
		/// <summary>
		/// FitText and ConvertToPath are the toolbar forms; the context-menu forms above carry a
		/// "Context-" prefix, so the two sources stay apart in reports.
		/// </summary>
		public static string GAAction_FitText = "FitText";
		public static string GAAction_ConvertToPath = "ConvertToPath";

		/// <summary>
		/// WeedingBox and Add Weeding Box are separate action texts; keep both when renaming, since
		/// reports that split on the action text would otherwise merge them.
		/// </summary>
		public static string GAAction_WeedingBox = "WeedingBox";
		public static string GAAction_Style_of_the_Weeding_Box = "Style of the Weeding Box";
		public static string GAAction_No_Weeding_Lines_in_GroupedObjects = "No Weeding Lines in GroupedObjects";

		public static string GAAction_MaintainAspectRatio = "MaintainAspectRatio";

		public static string GAAction_PasteImageOnWorkArea = "PasteImageOnWorkArea";

		/// <summary>
		/// Pairs with the GALabel_ImageTrace_Option_* labels, which name the chosen trace mode.
		/// </summary>
		public static string  GAAction_TracingOptions = "TracingOptions";
		/// <summary>
		/// Pairs with the GALabel_EIT_OutputTracingLevel_* labels Low, Middle and High.
		/// </summary>
		public static string  GAAction_OutputTracingLevel = "OutputTracingLevel";
		public static string  GAAction_TraceOuterEdgeOnly = "TraceOuterEdgeOnly";

		public static string GAAction_TransferFCMviaUSB = "TransferFCMviaUSB";

		public static string GAAction_CheckMachineUpdate = "CheckMachineUpdate";

		public static string GAAction_PrintableSticker = "PrintableSticker";

		public static string GAAction_AddLocalImage = "AddLocalImage";

		public static string GAAction_Frames = "Frames";
		public static string GAAction_SheetSize = "SheetSize";

		public static string GAAction_StoneSize = "StoneSize";

		public static string GAAction_FillPatterns = "FillPatterns";

		/// <summary>
		/// The action text is the bare word "Count", not a rhinestone-specific text, so it is told
		/// apart only by the category it is sent with.
		/// </summary>
		public static string GAAction_RhinestoneCount = "Count";

		public static string GAAction_ViewPortalSite1 = "ViewPortalSite1";

		public static string GAAction_ImportFCMFromMachine = "ImportFcmFromMachine";

		public static string GAAction_ImportScanDataFromMachine = "ImportScanDataFromMachine";

		/// <summary>
		/// Sent with the GALabel_Tiling_Size_* labels.
		/// </summary>
		public static string GAAction_TilingSize = "Tiling Size";

		public static string GAAction_Add_Weeding_Box = "Add Weeding Box";

		#endregion

		#region Labels


		/// <summary>
		/// Labels are the third part of an event, sent after category and action; GetOnOffLabel
		/// below returns one of these two.
		/// </summary>
		public static string GALabel_ON = "ON";
		public static string GALabel_OFF = "OFF";

		/// <summary>
		/// Show/Hide, Lock/Unlock and the like are paired labels for toggle actions; keep each
		/// pair's spelling as is so reports keep matching.
		/// </summary>
		public static string GALabel_Show = "Show";
		public static string GALabel_Hide = "Hide";

		public static string GALabel_Lock = "Lock";
		public static string GALabel_Unlock = "Unlock";

		public static string GALabel_Group = "Group";
		public static string GALabel_Ungroup = "Ungroup";

		public static string GALabel_Float = "Float";
		public static string GALabel_Dock = "Dock";

		public static string GALabel_Check = "Check";
		public static string GALabel_Uncheck = "Uncheck";

		/// <summary>
		/// GetFlipDirectionKind returns these same two words as literals, so a change here must be
		/// made there too.
		/// </summary>
		public static string GALabel_Horizontal = "Horizontal";
		public static string GALabel_Vertical = "Vertical";

		/// <summary>
		/// GetGeometryPositionKind and GetAlignmentKind return these words as literals rather than
		/// reading these fields, so the two must be changed together.
		/// </summary>
		public static string GALabel_Top = "Top";
		public static string GALabel_Middle = "Middle";
		public static string GALabel_Bottom = "Bottom";

		public static string GALabel_Left = "Left";
		public static string GALabel_Center = "Center";
		public static string GALabel_Right = "Right";

		/// <summary>
		/// GetPathfinderKindString returns these four words as literals; editing only the field
		/// leaves the two apart.
		/// </summary>
		public static string GALabel_Weld = "Weld";
		public static string GALabel_Divide = "Divide";
		public static string GALabel_RemoveOverlapped = "RemoveOverlapped";
		public static string GALabel_Subtract = "Subtract";

		/// <summary>
		/// GetArrangeKindString returns its own literals, and for BringForward it sends
		/// "BrintForward", which does not match the field here.
		/// </summary>
		public static string GALabel_BringToFront = "BringToFront";
		public static string GALabel_BringForward = "BringForward";
		public static string GALabel_SendBackward = "SendBackward";
		public static string GALabel_SendToBack = "SendToBack";

		/// <summary>
		/// GetUnitKind reads GALabel_mm but returns the literal "Inch" with a capital I, so the two
		/// unit labels reported are "mm" and "Inch", never this field's "inch".
		/// </summary>
		public static string GALabel_mm = "mm";
		public static string GALabel_inch = "inch";

		/// <summary>
		/// Format labels for export events.
		/// </summary>
		public static string GALabel_SVG = "SVG";
		public static string GALabel_FCM = "FCM";
		public static string GALabel_DXF = "DXF";

		/// <summary>
		/// GetRhinestoneArrangementLabel maps each arrangement pattern to one of these; "Circular"
		/// is sent for Circle and "Hybrid" for CircleFillCenter.
		/// </summary>
		public static string GALabel_RS_Pattern_None = "None";
		public static string GALabel_RS_Pattern_Outline  = "Outline";
		public static string GALabel_RS_Pattern_Grid  = "Grid";
		public static string GALabel_RS_Pattern_Contour  = "Contour";
		public static string GALabel_RS_Pattern_Circular = "Circular";
		public static string GALabel_RS_Pattern_Hybrid = "Hybrid";

		/// <summary>
		/// The text holds the sheet size; the escaped quotes mean the 12-inch sizes go out as 12" x
		/// 12".
		/// </summary>
		public static string GALabel_Sticker_Sheet_A4 = "A4(8.3 x 11.7 inches)";
		public static string GALabel_Sticker_Sheet_Postcard = "Postcard(3.9 x 5.8 inches)";
		/// <summary>
		/// The same text as GALabel_Tiling_Size_12_12; each field can change on its own.
		/// </summary>
		public static string GALabel_Sticker_Sheet_12_12 = "12\" x 12\"";
		public static string GALabel_Sticker_Sheet_12_24 = "12\" x 24\"";
		public static string GALabel_Sticker_Sheet_Letter = "Letter(8.5 x 11 inches)";
		
		/// <summary>
		/// Two tiling labels repeat sticker sheet texts and GALabel_Artboard_Size_Roll; each field
		/// is still separate.
		/// </summary>
		public static string GALabel_Tiling_Size_12_12 = "12\" x 12\"";
		public static string GALabel_Tiling_Size_12_24 = "12\" x 24\"";
		public static string GALabel_Tiling_Size_A4 = "A4";
		public static string GALabel_Tiling_Size_Letter = "Letter";
		public static string GALabel_Tiling_Size_A3 = "A3";
		public static string GALabel_Tiling_Size_Ledger = "Ledger";
		public static string GALabel_Tiling_Size_RollFeeder = "Rolled material";

		/// <summary>
		/// Labels for the chosen image trace mode, sent with GAAction_TracingOptions.
		/// </summary>
		public static string GALabel_ImageTrace_Option_Outline = "TraceOutline";
		public static string GALabel_ImageTrace_Option_Color = "TraceByColor";
		public static string GALabel_ImageTrace_Option_EIT = "EIT";

		public static string GALabel_EIT_OutputTracingLevel_Low = "Low";
		public static string GALabel_EIT_OutputTracingLevel_Middle = "Middle";
		public static string GALabel_EIT_OutputTracingLevel_High = "High";


		/// <summary>
		/// GetWeedingBoxLabel maps WeedBoxType to these; any type that is not Spacing or Rectangle
		/// gets the Recursive label.
		/// </summary>
		public static string GALabel_WeedingBox_Style_Rectangle = "Specify the Rectangle Size";
		public static string GALabel_WeedingBox_Style_Spacing = "Specify the Spacing from the Selected Object";
		public static string GALabel_WeedingBox_Style_Recursive = "Optimize the Weeding Lines";

		public static string GALabel_Artboard_Size_12_12 = "12 x 12";
		/// <summary>
		/// This text ends with a trailing space, unlike the 12 x 12 label, and is sent exactly as
		/// written.
		/// </summary>
		public static string GALabel_Artboard_Size_12_24 = "12 x 24 ";
		public static string GALabel_Artboard_Size_Roll = "Rolled material";
		public static string GALabel_Artboard_Direction_Land = "Landscape";
		public static string GALabel_Artboard_Direction_Port = "Portrait";

		/// <summary>
		/// GetAlignmentKind returns these for the distribute positions, so alignment and distribute
		/// events share one label set.
		/// </summary>
		public static string GALabel_Distribute_Horizontal = "Horizontal Distribute Center";
		public static string GALabel_Distribute_Vertical = "Vertical Distribute Center";

        #endregion
		/// <summary>
		/// Sits outside the Labels region and is not used by the methods shown.
		/// </summary>
		public static string GALabel_ = "";
		
	}

	/// <summary>
	/// Extensions of Google Analytics.
	/// </summary>
	public static class GoogleAnalyticsExtension
	{
		/// <summary>
		/// Gets the proxy kind.
		/// </summary>
		/// <returns>The proxy kind.</returns>
		/// <param name="pm">Pm.</param>
		public static  string GetProxyKind(this ProxyMode pm)
		{
			// Any ProxyMode that is not matched, including values added later, is reported as "No
			// Proxy", the same as PM_NONE.
			switch (pm){
			case ProxyMode.PM_AUTO: return "Auto Proxy";
			case ProxyMode.PM_MANUAL: return "Manual Proxy";
			case ProxyMode.PM_NONE: return "No Proxy";
			default: return "No Proxy";
			}
		}

		/// <summary>
		/// Gets the kind of the original line.
		/// </summary>
		/// <returns>The original line kind.</returns>
		/// <param name="originalLine">Original line.</param>
		public static string GetOriginalLineKind(this OffsetSelectedOriginalLine originalLine)
		{
			// Every value that is neither Delete nor AsDrawingLine is reported as "LeaveAsIs".
			switch (originalLine)
			{
				case OffsetSelectedOriginalLine.Del: return "Delete";
                case OffsetSelectedOriginalLine.Draw: return "SetToDrawingLine";
				default: return "LeaveAsIs";
			}
		}

		/// <summary>
		/// Gets the flip direction kind.
		/// </summary>
		/// <returns>The flip direction kind.</returns>
		/// <param name="direction">Direction.</param>
		public static string GetFlipDirectionKind(FlipDirection direction)
		{
			// Anything but Horizontal reports "Vertical", so a new flip direction would be counted
			// as vertical.
			switch (direction)
			{
				case FlipDirection.Horizontal: return "Horizontal";
				default: return "Vertical";
			}
		}

		/// <summary>
		/// Gets the kind of the line property.
		/// </summary>
		/// <returns>The line property kind.</returns>
		/// <param name="type">Type.</param>
		public static string GetLinePropertyKind(this ScanCanvas.Figure.LineProperty.CutDrawType type)
		{
			// The label is the enum member name, so renaming a CutDrawType member changes the text
			// sent with no change here.
			return type.ToString();
		}

		/// <summary>
		/// Gets the kind of the text align.
		/// </summary>
		/// <returns>The text align kind.</returns>
		/// <param name="pos">Position.</param>
		public static string GetAlignPositionKind(this ScanCanvas.Text.AlignPosition pos)
		{
			// The label follows the AlignPosition member names, as with GetLinePropertyKind.
			return pos.ToString();
		}

		/// <summary>
		/// Gets the kind of the path direction.
		/// </summary>
		/// <returns>The path direction kind.</returns>
		/// <param name="dir">Dir.</param>
		public static string GetPathDirectionKind(this ScanCanvas.Text.FittingDirection dir)
		{
			// The label follows the FittingDirection member names; renaming a member changes the
			// reported text.
			return dir.ToString();
		}

		/// <summary>
		/// Gets the kind of the geometry position.
		/// </summary>
		/// <returns>The geometry position kind.</returns>
		/// <param name="pos">Position.</param>
		public static string GetGeometryPositionKind(this ScanCanvas.Text.GeometryPosition pos)
		{
			// Any position that is neither Top nor Center, including a new one, is reported as
			// "Bottom".
			switch(pos)
			{
				case ScanCanvas.Text.GeometryPosition.Top: return "Top";
				case ScanCanvas.Text.GeometryPosition.Center: return "Center";
				default: return "Bottom";
			}
		}

		/// <summary>
		/// Gets the alignment kind.
		/// </summary>
		/// <returns>The alignment kind.</returns>
		/// <param name="ap">Position.</param>
		public static string GetAlignmentKind(AlignmentPosition ap)
		{
			// CenterX means a horizontal centre and is reported as "Center"; CenterY is reported
			// as "Middle", matching the label fields. Any unmatched position falls through to
			// "Top".
			switch(ap)
			{
				case AlignmentPosition.Bottom: return "Bottom";
				case AlignmentPosition.CenterX: return "Center";
				case AlignmentPosition.CenterY: return "Middle";
				case AlignmentPosition.Left: return "Left";
				case AlignmentPosition.Right: return "Right";
				case AlignmentPosition.Horizontal: return GoogleAnalyticsConsts.GALabel_Distribute_Horizontal;
				case AlignmentPosition.Vertical: return GoogleAnalyticsConsts.GALabel_Distribute_Vertical;
				default: return "Top";
			}
		}

		/// <summary>
		/// Gets the kind of the unit.
		/// </summary>
		/// <returns>The unit kind.</returns>
		/// <param name="unit">Unit.</param>
		public static string GetUnitKind(ScanCanvas.Geometry.UnitConverter.Unit unit)
		{
			// Only mm is checked; every other unit is reported as "Inch".
			if (unit == ScanCanvas.Geometry.UnitConverter.Unit.mm)
				return GoogleAnalyticsConsts.GALabel_mm;
			else
				return "Inch";
		}

		/// <summary>
		/// Gets the arrange kind string.
		/// </summary>
		/// <returns>The arrange kind string.</returns>
		/// <param name="ak">Ak.</param>
		public static string GetArrangeKindString(LayerTreeViewModel.ArrangeKind ak)
		{
			// Unmatched kinds fall to "SendToBack"; the BringForward text is sent with the
			// spelling shown here.
			switch (ak)
			{
				case LayerTreeViewModel.ArrangeKind.BringForward: return "BrintForward";
				case LayerTreeViewModel.ArrangeKind.BringToFront: return "BringToFront";
				case LayerTreeViewModel.ArrangeKind.SendBackward: return "SendBackward";
			    default:
                    return "SendToBack";
			}
		}

		/// <summary>
		/// Gets the pathfinder kind string.
		/// </summary>
		/// <returns>The pathfinder kind string.</returns>
		/// <param name="pk">Pk.</param>
		public static string GetPathfinderKindString(PathfinderKind pk)
		{
			// Only Divide, OverlapRemove and Subtract are matched; everything else, including
			// Weld, is reported as "Weld".
			switch (pk)
			{
				case PathfinderKind.Divide: return "Divide";
				case PathfinderKind.OverlapRemove: return "RemoveOverlapped";
				case PathfinderKind.Subtract: return "Subtract";
				default: return "Weld";
			}
		}

		/// <summary>
		/// Gets the selected object category.
		/// </summary>
		/// <returns>The selected object category.</returns>
		/// <param name="type">Type.</param>
		public static string GetSelectedObjectCategory(this MajorShapeTypes type)
		{
			// Maps the object panel's shape type to the event category; Shapes and any type not
			// listed share the Shapes category.
			switch (type)
			{
				case MajorShapeTypes.Border: return GoogleAnalyticsConsts.GACategory_PC_ObjectPanel_Borders;
				case MajorShapeTypes.Logo: return GoogleAnalyticsConsts.GACategory_PC_ObjectPanel_Words;
				case MajorShapeTypes.Stamp: return GoogleAnalyticsConsts.GACategory_PC_ObjectPanel_Stamp;
				case MajorShapeTypes.Rhinestone: return GoogleAnalyticsConsts.GACategory_PC_ObjectPanel_Rhinestone;
				case MajorShapeTypes.LineEmbossing: return GoogleAnalyticsConsts.GACategory_PC_ObjectPanel_LineEmbossing;
				case MajorShapeTypes.RegionEmbossing: return GoogleAnalyticsConsts.GACategory_PC_ObjectPanel_RegionEmbossing;
				case MajorShapeTypes.Foiling: return GoogleAnalyticsConsts.GACategory_PC_ObjectPanel_Foiling;
				case MajorShapeTypes.RollFeeder: return GoogleAnalyticsConsts.GACategory_PC_ObjectPanel_RollFeeder;
				case MajorShapeTypes.Perforating: return GoogleAnalyticsConsts.GACategory_PC_ObjectPanel_Perforating;
				default: return GoogleAnalyticsConsts.GACategory_PC_ObjectPanel_Shapes;	//MajorShapeTypes.Shapes
			}
		}

		/// <summary>
		/// Gets the selected control category.
		/// </summary>
		/// <returns>The selected control category.</returns>
		/// <param name="type">Type.</param>
		public static string GetSelectedControlCategory(ControlModeTypes type)
		{
			// Properties and any unlisted control mode both report the Properties category.
			switch (type)
			{
				case ControlModeTypes.Edit: return GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Edit;
				case ControlModeTypes.EditArea: return GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Artboard;
				case ControlModeTypes.Layer: return GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Layers;
				case ControlModeTypes.Rhinestone: return GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Rhinestone;
                default: return GoogleAnalyticsConsts.GACategory_PC_ControlPanel_Properties;	//ControlModeTypes.Properties
			}
		}

		/// <summary>
		/// Gets the rhinestone arrangement label.
		/// </summary>
		/// <returns>The rhinestone arrangement label.</returns>
        /// <param name="pattern">Pattern.</param>
		public static string GetRhinestoneArrangementLabel(RhinestoneManager.ArrangementPatterns pattern){
			// A pattern not matched here falls out of the switch and is reported as "None", the
			// same as an explicit None.
			switch (pattern) {
				case RhinestoneManager.ArrangementPatterns.None: return GoogleAnalyticsConsts.GALabel_RS_Pattern_None;
				case RhinestoneManager.ArrangementPatterns.AlongLine: return GoogleAnalyticsConsts.GALabel_RS_Pattern_Outline;
				case RhinestoneManager.ArrangementPatterns.ContourFill: return GoogleAnalyticsConsts.GALabel_RS_Pattern_Contour;
				case RhinestoneManager.ArrangementPatterns.CircularFill: return GoogleAnalyticsConsts.GALabel_RS_Pattern_Circular;
				case RhinestoneManager.ArrangementPatterns.FitFill: return GoogleAnalyticsConsts.GALabel_RS_Pattern_Hybrid;
				case RhinestoneManager.ArrangementPatterns.LatticeFill: return GoogleAnalyticsConsts.GALabel_RS_Pattern_Grid;
			}
			return GoogleAnalyticsConsts.GALabel_RS_Pattern_None;
		}

		/// <summary>
		/// Gets the weeding box label.
		/// </summary>
		/// <returns>The weeding box label.</returns>
		/// <param name="type">Type.</param>
		public static string GetWeedingBoxLabel(WeedBoxType type)
		{
			// Recursive and any unlisted type get the "Optimize the Weeding Lines" label.
			switch (type)
			{
				case WeedBoxType.EXTERNAL_OFFSET: return GoogleAnalyticsConsts.GALabel_WeedingBox_Style_Spacing;
				case WeedBoxType.FIXED_SIZE: return GoogleAnalyticsConsts.GALabel_WeedingBox_Style_Rectangle;
				default: return GoogleAnalyticsConsts.GALabel_WeedingBox_Style_Recursive;	//WeedBoxType.Recursive
			}
		}

		/// <summary>
		/// Gets the on off label.
		/// </summary>
		/// <returns>The on off label.</returns>
		/// <param name="value">If set to <c>true</c> value.</param>
		public static string GetOnOffLabel(this bool value)
		{
			if (value == false)
				return GoogleAnalyticsConsts.GALabel_OFF;
			return GoogleAnalyticsConsts.GALabel_ON;
		}

		/// <summary>
		/// Gets the export PDF action.
		/// </summary>
		/// <returns>The export PDF action.</returns>
		/// <param name="mode">Mode.</param>
		public static string GetExportPDFAction(this PDFExportMode mode){
			// Only ImageOnly is reported as images; every other mode counts as "all". This returns
			// an action text, not a label.
			if (mode == PDFExportMode.ImageOnly)
				return "Export PDF - images";
			else
				return "Export PDF - all";
		}
		/// <summary>
		/// Gets the help URL action.
		/// </summary>
		/// <returns>The help URL action.</returns>
		/// <param name="type">Type.</param>
		public static string GetHelpURLAction(this HelpURLType type)
		{
			// Help types not matched, including new ones, are counted as a support page visit.
			switch (type){
				case HelpURLType.QRG: return GoogleAnalyticsConsts.GAAction_OnlineQRG;
				case HelpURLType.VideoTutorial: return GoogleAnalyticsConsts.GAAction_OnlineVideo;
				case HelpURLType.Rhinestone: return GoogleAnalyticsConsts.GAAction_OnlineHelpRhinestone;
				case HelpURLType.Sticker: return GoogleAnalyticsConsts.GAAction_OnlineHelpSticker;
				case HelpURLType.EIT: return GoogleAnalyticsConsts.GAAction_OnlineHelpEIT;
				case HelpURLType.RollFeeder: return GoogleAnalyticsConsts.GAAction_OnlineHelpRollFeeder;
				case HelpURLType.Perforating: return GoogleAnalyticsConsts.GAAction_OnlineHelpPerforating;
				case HelpURLType.PrintToCut: return GoogleAnalyticsConsts.GAAction_OnlineHelpPrint2Cut;
				case HelpURLType.VBK: return GoogleAnalyticsConsts.GAAction_OnlineHelpVinylBlade;
				default: return GoogleAnalyticsConsts.GAAction_SupportPage;
			}
		}
		/// <summary>
		/// Tracks the error.
		/// </summary>
		/// <param name="service">Service.</param>
		/// <param name="category">Category.</param>
		/// <param name="code">Code.</param>
		public static void TrackError(this IGoogleAnalyticsService service, string category, ErrorCode code)
		{
			// The error code's enum name is the label, so renaming a member splits its history;
			// the value is always 1, one count per error.
			service.TrackEvent(category, GoogleAnalyticsConsts.GAAction_Error, code.ToString(), 1);
		}
	}

}
