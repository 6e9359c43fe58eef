/*
 * Keys for the images the UI needs, grouped by prefix, which IImagePathService.GetImagePath
 * accepts. No member has an explicit value, so numbering runs from 0 in declaration order, and
 * inserting a key renumbers every key after it.
 */
namespace RenveLor.Core.Services
{
    /// <summary>
    /// 이미지 리소스들에 대한 목록 정리
    /// </summary>
    public enum ImageResourceTypes
    {
        // Mode
        ObjectMode_Shape,
        /// <summary>
        /// The mode group follows ObjectTypes in order but names its entries Import, Pen and
        /// FreeHand where that enum has FileImport, Path and Freehand, and it has no None entry.
        /// </summary>
        ObjectMode_Text,
        ObjectMode_Import,
        ObjectMode_ImageTrace,
        /// <summary>
        /// Because the group starts at 0, its values line up with ObjectTypes: ObjectTypes.Path is
        /// 4 and ObjectMode_Pen is 4.
        /// </summary>
        ObjectMode_Pen,
        ObjectMode_FreeHand,
        ObjectMode_Rhinestone,

        // Major Shape
        MajorShape_Shape,
        /// <summary>
        /// These keep MajorShapeTypes' order but start at 7, after the seven mode keys, so
        /// MajorShapeTypes.Border is 1 while MajorShape_Border is 8.
        /// </summary>
        MajorShape_Border,
        MajorShape_Logo,
        MajorShape_Rhinestone,
        MajorShape_Stamp,
        MajorShape_LineEmbossing,
        MajorShape_RegionEmbossing,
        MajorShape_Foiling,
        MajorShape_RollFeeder,
        MajorShape_Perforating,
        MajorShape_VinylBlade,

        // Control Mode
        ControlMode_Property,
        ControlMode_Edit,
        ControlMode_Layer,

        // Mat Mode
        ControlMode_EditArea,

        // Rhinestone Mode
        ControlMode_Rhinestone,

        // Drag/Select Mode
        MatLayerSelectMode_Layer,
        MatLayerSelectMode_Mat,

        // Zoom Mode
        MatZoomMode_ZoomIn,
        MatZoomMode_ZoomOut,

        // Artboard
        ArtboardPortrait,
        /// <summary>
        /// Pairs with ArtboardPortrait, matching CanvasAreaDirection's two orientations.
        /// </summary>
        ArtboardLanscape,

        // Rhinestone
        Rhinestone_None,
        Rhinestone_AlongLine,
        Rhinestone_LatticeFill,
        Rhinestone_ContourFill,
        Rhinestone_CircularFill,
        Rhinestone_FitFill,

        // Path Fitting
        PathFitting_Horizontal_Left,
        PathFitting_Horizontal_Center,
        PathFitting_Horizontal_Right,
        PathFitting_Horizontal_Distribute,
        PathFitting_Vertical_Bottom,
        PathFitting_Vertical_Middle,
        PathFitting_Vertical_Top,
        PathFitting_Direction_StartToEnd,
        PathFitting_Direction_EndToStart,

        // Offset
        Offset_Direction_OutWard,
        Offset_Direction_InWard,
        Offset_Corner_Round,
        Offset_Corner_Bevel,
        Offset_Line_Delete,
        Offset_Line_Draw,
        Offset_Line_Leave,

        // Message
        Message_Information,
        /// <summary>
        /// The message keys follow MessageDialogType's order: Information, Warning, Question,
        /// Checkmark, Error.
        /// </summary>
        Message_Warning,
        Message_Question,
        Message_Checkmark,
        Message_Error,

        // CutDraw
        CutDraw_Cut,
        CutDraw_Draw,
        CutDraw_Pierce,

        // Layer
        Layer_Lock,
        Layer_Eye,
        Layer_Group,

        // ImageTrace
        ImageTrace_ToolTip,
        ImageTrace_Color,
        ImageTrace_Outline,
        ImageTrace_EIT,

        // Weeding Box
        WeedingBox_Size_Rectangle,
        WeedingBox_Size_Spacing,
        WeedingBox_Divider_Group,
        WeedingBox_Divider_Ungroup,

        /// <summary>
        /// None is declared last, so a key added before it changes None's value.
        /// </summary>
        None
    }
}
