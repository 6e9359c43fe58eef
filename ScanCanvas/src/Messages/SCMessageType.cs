/*
 * Gives each message kind a fixed integer code. Messages carry it as an int, receivers register
 * for sets of these ints, and ignore counts are kept per int, so the code is the only link between
 * sender and receiver. Codes sit in blocks of a hundred per kind.
 */
namespace ScanCanvas.Messages
{
    /// <summary>
    /// Codes of the engine's messages, grouped by hundreds per kind. CanvasDrawMessageManager in
    /// RenveLor.Core repeats some of these codes as plain numbers, so the values must not change.
    /// </summary>
    public enum SCMessageType
    {
        /// <summary>
        /// Follows the layer codes 100 to 103 of MessageId, which layer messages also carry, so the
        /// values of the two enums must not overlap.
        /// </summary>
        Layer_ChangeProperty = 104,

        SCObject_Create = 200,
        SCObject_Add = 201,
        SCObject_Remove = 202,
        SCObject_ChangeProperty = 203,
        SCObject_CanLock = 204,
        SCObject_PreviewChangeProperty = 205,
        SCObject_MouseRightButtonDown = 206,
        SCObject_MouseRightButtonUp = 207,
        SCObject_MouseLeftButtonDown = 208,
        SCObject_MouseLeftButtonUp = 209,
        SCObject_MoveStart = 210,
        SCObject_MoveEnd = 211,
        SCObject_RotateStart = 212,
        SCObject_RotateEnd = 213,
        SCObject_StretchStart = 214,
        SCObject_StretchEnd = 215,
        /// <summary>
        /// Bundle codes: a receiver that does not accept one of these gets the bundled Add, Remove
        /// or ChangeProperty messages (201, 202, 203) one by one, if it accepts those codes.
        /// </summary>
        SCObjectsInSameGroup_Add = 216,
        SCObjectsInSameGroup_Remove = 217,
        SCObjectsInSameGroup_ChangeProperty = 218,

        Group_Create = 300,

        History_Changed = 400,
        History_BeginUndo = 401,
        History_EndUndo = 402,
        History_BeginRedo = 403,
        History_EndRedo = 404,

        Canvas_MouseUp = 502,
        Canvas_MouseRightButtonDown = 503,
        Canvas_MouseRightButtonUp = 504,
        Canvas_ScaleChanged = 505,
        Canvas_ZoomStart = 506,
        Canvas_ZoomEnd = 507,

        Selection_Changed = 600,
        Selection_ElementChanged = 601,
        Selection_MouseRightButtonDown = 602,
        Selection_MouseRightButtonUp = 603,
        Selection_ChangedByLibray = 605,

        ZIndexSolver_Sorted = 700,

        Text_BeginEditMode = 900,
        Text_EndEditMode = 901,
        Text_BeginTextEdit = 902,
        Text_EndTextEdit = 903,

        SvgParser_XmlError = 1000,
        SvgParser_TagError = 1001,
        SvgParser_TagWarn = 1002,
        SvgParser_NoElement = 1003,

        FcmxImplementer_BeginLoad = 1100,
        FcmxImplementer_EndLoad = 1101,
        FcmxImplementer_BeginSave = 1102,
        FcmxImplementer_EndSave = 1103,

        Tool_Changed = 1200,

        /// <summary>
        /// ElementModeMessage.All lists exactly these four codes, so a new element code is not in
        /// it unless it is added there.
        /// </summary>
        ElementMode_BeginMode = 1300,
        ElementMode_EndMode = 1301,
        ElementMode_MoveStart = 1302,
        ElementMode_MoveEnd = 1303,

        InputPath_BeginInput = 1400,
        InputPath_EndInput = 1401,

        InputFreeHand_BeginInput = 1500,
        InputFreeHand_EndInput = 1501,

        SelectionGroup_ChangeProperty = 1600,

        Error_Perforating = 1700,

        Clipboard_Changed = 9000
    }
}
