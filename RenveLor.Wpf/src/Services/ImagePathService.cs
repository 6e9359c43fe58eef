/*
 * Turns an image enum value or a raw key into a pack URI string that points at a XAML drawing file
 * under Resources/Image in the application assembly. The enum overload uses a switch to pick a key
 * that includes its folder, then hands that key to the string overload. The string overload fills
 * the key into the single format constant. Nothing is loaded or checked along the way, so a wrong
 * key only shows up when the returned URI is resolved.
 */
using RenveLor.Core.Services;

namespace RenveLor.Wpf.Services
{
    /// <summary>
    /// Maps each ImageResourceTypes value to a XAML drawing resource under Resources/Image,
    /// addressed by a WPF pack URI.
    /// </summary>
    internal class ImagePathService : IImagePathService
    {
        private const string imagePath = @"pack://application:,,,/Resources/Image/{0}.xaml";

        /// <summary>
        /// Keys here must match resource files in the app assembly; a key with no file is only
        /// noticed when the URI is loaded.
        /// </summary>
        public string GetImagePath(ImageResourceTypes type)
        {
            // Every branch, including default, assigns this variable, so it is definitely assigned
            // before the call at the end of the method.
            string key;
            // Each case only sets key and ends in break, with no fall-through. Supporting a new
            // enum value means adding one case with its own key; otherwise that value falls to
            // default.
            switch (type)
            {
                // The text before the slash is a subfolder of Resources/Image. All object mode and
                // major shape icons live in ObjectPanel, but object modes use an "ic_" prefix and
                // major shapes use a "shape_" prefix.
                case ImageResourceTypes.ObjectMode_Shape:
                    // Keys are case and spelling exact; they are not derived from the enum names,
                    // so renaming an enum member needs no change here.
                    key = @"ObjectPanel/ic_shape"; break;
                case ImageResourceTypes.ObjectMode_Text:
                    key = @"ObjectPanel/ic_text"; break;
                // The file names do not follow the enum names: Import uses ic_image, and Pen below
                // uses ic_path.
                case ImageResourceTypes.ObjectMode_Import:
                    key = @"ObjectPanel/ic_image"; break;
                case ImageResourceTypes.ObjectMode_ImageTrace:
                    key = @"ObjectPanel/ic_imgtrace"; break;
                case ImageResourceTypes.ObjectMode_Pen:
                    key = @"ObjectPanel/ic_path"; break;
                case ImageResourceTypes.ObjectMode_FreeHand:
                    key = @"ObjectPanel/ic_freehand"; break;
                case ImageResourceTypes.ObjectMode_Rhinestone:
                    key = @"ObjectPanel/ic_path_rhinestone"; break;
                // The major shape keys follow one pattern: "shape_" plus the lower-cased shape
                // name, with no separators (LineEmbossing gives shape_lineembossing).
                case ImageResourceTypes.MajorShape_Shape:
                    key = @"ObjectPanel/shape_basic"; break;
                case ImageResourceTypes.MajorShape_Border:
                    key = @"ObjectPanel/shape_border"; break;
                case ImageResourceTypes.MajorShape_Logo:
                    key = @"ObjectPanel/shape_logo"; break;
                case ImageResourceTypes.MajorShape_Rhinestone:
                    key = @"ObjectPanel/shape_rhinestone"; break;
                case ImageResourceTypes.MajorShape_Stamp:
                    key = @"ObjectPanel/shape_stamp"; break;
                case ImageResourceTypes.MajorShape_LineEmbossing:
                    key = @"ObjectPanel/shape_lineembossing"; break;
                case ImageResourceTypes.MajorShape_RegionEmbossing:
                    key = @"ObjectPanel/shape_regionembossing"; break;
                case ImageResourceTypes.MajorShape_Foiling:
                    key = @"ObjectPanel/shape_foiling"; break;
                case ImageResourceTypes.MajorShape_RollFeeder:
                    key = @"ObjectPanel/shape_rollfeeder"; break;
                case ImageResourceTypes.MajorShape_Perforating:
                    key = @"ObjectPanel/shape_perforating"; break;
                case ImageResourceTypes.MajorShape_VinylBlade:
                    key = @"ObjectPanel/shape_vinylblade"; break; 
                // Control mode icons come from the ControlPanel folder. EditArea maps to
                // ic_artboard rather than a name derived from the enum.
                case ImageResourceTypes.ControlMode_Property:
                    key = @"ControlPanel/ic_property"; break;
                case ImageResourceTypes.ControlMode_Edit:
                    key = @"ControlPanel/ic_edit"; break;
                case ImageResourceTypes.ControlMode_Layer:
                    key = @"ControlPanel/ic_layer"; break;
                case ImageResourceTypes.ControlMode_EditArea:
                    key = @"ControlPanel/ic_artboard"; break;
                case ImageResourceTypes.ControlMode_Rhinestone:
                    key = @"ControlPanel/ic_rhinestone"; break;
                case ImageResourceTypes.ArtboardPortrait:
                    key = @"Artboard/ic_artboard_portrait"; break;
                case ImageResourceTypes.ArtboardLanscape:
                    key = @"Artboard/ic_artboard_landscape"; break;
                // The six rhinestone arrangement values share the "btn_ic_rs_arrange_" prefix and
                // differ only by the last word.
                case ImageResourceTypes.Rhinestone_None:
                    key = @"Rhinestone/btn_ic_rs_arrange_none"; break;
                case ImageResourceTypes.Rhinestone_AlongLine:
                    key = @"Rhinestone/btn_ic_rs_arrange_along"; break;
                case ImageResourceTypes.Rhinestone_LatticeFill:
                    key = @"Rhinestone/btn_ic_rs_arrange_lattice"; break;
                case ImageResourceTypes.Rhinestone_ContourFill:
                    key = @"Rhinestone/btn_ic_rs_arrange_contour"; break;
                case ImageResourceTypes.Rhinestone_CircularFill:
                    key = @"Rhinestone/btn_ic_rs_arrange_circular"; break;
                case ImageResourceTypes.Rhinestone_FitFill:
                    key = @"Rhinestone/btn_ic_rs_arrange_fit"; break;
                // Path fitting reuses the Common text alignment icons: four horizontal values,
                // three vertical values and two direction values. Changing one of these files
                // therefore changes every place that shows that Common icon.
                case ImageResourceTypes.PathFitting_Horizontal_Left:
                    key = @"Common/ic_text_align_horizontal_left"; break;
                case ImageResourceTypes.PathFitting_Horizontal_Center:
                    key = @"Common/ic_text_align_horizontal_center"; break;
                case ImageResourceTypes.PathFitting_Horizontal_Right:
                    key = @"Common/ic_text_align_horizontal_right"; break;
                case ImageResourceTypes.PathFitting_Horizontal_Distribute:
                    key = @"Common/ic_text_align_horizontal_distribute"; break;
                case ImageResourceTypes.PathFitting_Vertical_Bottom:
                    key = @"Common/ic_text_align_vertical_bottom"; break;
                case ImageResourceTypes.PathFitting_Vertical_Middle:
                    key = @"Common/ic_text_align_vertical_middle"; break;
                case ImageResourceTypes.PathFitting_Vertical_Top:
                    key = @"Common/ic_text_align_vertical_top"; break;
                case ImageResourceTypes.PathFitting_Direction_StartToEnd:
                    key = @"Common/ic_text_pathdirection_starttoend"; break;
                case ImageResourceTypes.PathFitting_Direction_EndToStart:
                    key = @"Common/ic_text_pathdirection_endtostart"; break;
                case ImageResourceTypes.Offset_Direction_OutWard:
                    // The spellings "outword" and "inword" are part of the resource names and must
                    // stay as written.
                    key = @"Offset/ic_offset_outword"; break;
                case ImageResourceTypes.Offset_Direction_InWard:
                    key = @"Offset/ic_offset_inword"; break;
                // The corner style keys stay in the Offset folder, next to the direction icons
                // above.
                case ImageResourceTypes.Offset_Corner_Round:
                    key = @"Offset/ic_offset_corner_round"; break;
                case ImageResourceTypes.Offset_Corner_Bevel:
                    key = @"Offset/ic_offset_corner_bevel"; break;
                // This key points into the Layer folder, not Offset, so replacing Layer/ic_delete
                // also changes this offset icon.
                case ImageResourceTypes.Offset_Line_Delete:
                    key = @"Layer/ic_delete"; break;
                case ImageResourceTypes.Offset_Line_Draw:
                    // Draw and PathEditEditingLineType share one resource, so changing this file
                    // changes both icons.
                    key = @"Common/ic_draw"; break;
                case ImageResourceTypes.Offset_Line_Leave:
                    key = @"Offset/ic_offset_leave"; break;
                // The five message kinds map to "alert_" files in MessageDialog. Question uses
                // alert_help, and Checkmark uses alert_check.
                case ImageResourceTypes.Message_Checkmark:
                    key = @"MessageDialog/alert_check"; break;
                case ImageResourceTypes.Message_Information:
                    key = @"MessageDialog/alert_info"; break;
                case ImageResourceTypes.Message_Question:
                    key = @"MessageDialog/alert_help"; break;
                case ImageResourceTypes.Message_Error:
                    key = @"MessageDialog/alert_error"; break;
                case ImageResourceTypes.Message_Warning:
                    key = @"MessageDialog/alert_warning"; break;
                // Cut, draw and pierce all come from the Common folder rather than a CutDraw
                // folder.
                case ImageResourceTypes.CutDraw_Cut:
                    key = @"Common/ic_cut"; break;
                case ImageResourceTypes.CutDraw_Draw:
                    // Same resource as Draw above.
                    key = @"Common/ic_draw"; break;
                case ImageResourceTypes.CutDraw_Pierce:
                    key = @"Common/ic_pierce"; break;
                case ImageResourceTypes.Layer_Lock:
                    key = @"Layer/ic_layer_lock"; break;
                case ImageResourceTypes.Layer_Eye:
                    key = @"Layer/ic_layer_eye"; break;
                case ImageResourceTypes.Layer_Group:
                    key = @"Layer/ic_group"; break;
                case ImageResourceTypes.ImageTrace_ToolTip:
                    // ImageTraceGrayColor maps to the "outline" resource and ImageTraceThreeColor
                    // to "eit"; the enum and file names differ on purpose of the mapping, so keep
                    // the pairs together.
                    key = @"ImageTrace/tip_imgtrace"; break;
                // The trace option buttons share the "btn_ic_imgtrace_" prefix, while the tooltip
                // above uses "tip_".
                case ImageResourceTypes.ImageTrace_Color:
                    key = @"ImageTrace/btn_ic_imgtrace_color"; break;
                case ImageResourceTypes.ImageTrace_Outline:
                    key = @"ImageTrace/btn_ic_imgtrace_outline"; break;
                case ImageResourceTypes.ImageTrace_EIT:
                    key = @"ImageTrace/btn_ic_imgtrace_eit"; break;
                // The folder is written "Weedingbox" here while the enum says WeedingBox. Keys are
                // used exactly as written, so the folder name must match this string.
                case ImageResourceTypes.WeedingBox_Size_Rectangle:
                    key = @"Weedingbox/weedingbox_size_rectangle"; break;
                case ImageResourceTypes.WeedingBox_Size_Spacing:
                    key = @"Weedingbox/weedingbox_size_spacing"; break;
                case ImageResourceTypes.WeedingBox_Divider_Group:
                    key = @"Weedingbox/weedingbox_divider_group"; break;
                case ImageResourceTypes.WeedingBox_Divider_Ungroup:
                    key = @"Weedingbox/weedingbox_divider_ungroup"; break;
                default:
                    // Unlisted values give an empty key, which still yields a URI
                    // (".../Image/.xaml") rather than null or an exception; callers get a path
                    // that names no resource.
                    key = @"";
                    break;
            }
            // Both overloads go through the same format so the URI scheme lives in one place.
            return GetImagePath(key);
        }

        /// <summary>
        /// Accepts any key, including ones not in the enum mapping; no validation is done.
        /// </summary>
        public string GetImagePath(string key)
        {
            // The key is inserted verbatim, with no trimming, escaping or extension handling. For
            // example, "Common/ic_cut.xaml" would end in ".xaml.xaml". A null key formats as an
            // empty string, giving the same ".../Image/.xaml" result as the default case.
            return string.Format(imagePath, key);
        }
    }
}
