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
            string key;
            switch (type)
            {
                case ImageResourceTypes.ShapeTool:
                    // Keys are case and spelling exact; they are not derived from the enum names,
                    // so renaming an enum member needs no change here.
                    key = @"ObjectPanel/ic_shape"; break;
                case ImageResourceTypes.TextTool:
                    key = @"ObjectPanel/ic_text"; break;
                case ImageResourceTypes.ImageTool:
                    key = @"ObjectPanel/ic_image"; break;
                case ImageResourceTypes.ImageTraceTool:
                    key = @"ObjectPanel/ic_imgtrace"; break;
                case ImageResourceTypes.PathTool:
                    key = @"ObjectPanel/ic_path"; break;
                case ImageResourceTypes.FreeHandTool:
                    key = @"ObjectPanel/ic_freehand"; break;
                case ImageResourceTypes.RhinestoneTool:
                    key = @"ObjectPanel/ic_path_rhinestone"; break;
                case ImageResourceTypes.ShapeToolBasic:
                    key = @"ObjectPanel/shape_basic"; break;
                case ImageResourceTypes.ShapeToolBorder:
                    key = @"ObjectPanel/shape_border"; break;
                case ImageResourceTypes.ShapeToolLogo:
                    key = @"ObjectPanel/shape_logo"; break;
                case ImageResourceTypes.ShapeToolRhinestone:
                    key = @"ObjectPanel/shape_rhinestone"; break;
                case ImageResourceTypes.ShapeToolStamp:
                    key = @"ObjectPanel/shape_stamp"; break;
                case ImageResourceTypes.ShapeToolLineEmbossing:
                    key = @"ObjectPanel/shape_lineembossing"; break;
                case ImageResourceTypes.ShapeToolRegionEmbossing:
                    key = @"ObjectPanel/shape_regionembossing"; break;
                case ImageResourceTypes.ShapeToolFoiling:
                    key = @"ObjectPanel/shape_foiling"; break;
                case ImageResourceTypes.ShapeToolRollFeeder:
                    key = @"ObjectPanel/shape_rollfeeder"; break;
                case ImageResourceTypes.ShapeToolPerforating:
                    key = @"ObjectPanel/shape_perforating"; break;
                case ImageResourceTypes.ShapeToolVinylBlade:
                    key = @"ObjectPanel/shape_vinylblade"; break; 
                case ImageResourceTypes.PropertyIcon:
                    key = @"ControlPanel/ic_property"; break;
                case ImageResourceTypes.EditIcon:
                    key = @"ControlPanel/ic_edit"; break;
                case ImageResourceTypes.LayerIcon:
                    key = @"ControlPanel/ic_layer"; break;
                case ImageResourceTypes.ArtboardIcon:
                    key = @"ControlPanel/ic_artboard"; break;
                case ImageResourceTypes.RhinestoneIcon:
                    key = @"ControlPanel/ic_rhinestone"; break;
                case ImageResourceTypes.RhinestoneArrangeNone:
                    key = @"Rhinestone/btn_ic_rs_arrange_none"; break;
                case ImageResourceTypes.RhinestoneArrangeAlong:
                    key = @"Rhinestone/btn_ic_rs_arrange_along"; break;
                case ImageResourceTypes.RhinestoneArrangeLattice:
                    key = @"Rhinestone/btn_ic_rs_arrange_lattice"; break;
                case ImageResourceTypes.RhinestoneArrangeContour:
                    key = @"Rhinestone/btn_ic_rs_arrange_contour"; break;
                case ImageResourceTypes.RhinestoneArrangeCircular:
                    key = @"Rhinestone/btn_ic_rs_arrange_circular"; break;
                case ImageResourceTypes.RhinestoneArrangeFit:
                    key = @"Rhinestone/btn_ic_rs_arrange_fit"; break;
                case ImageResourceTypes.TextAlignHorizontalLeft:
                    key = @"Common/ic_text_align_horizontal_left"; break;
                case ImageResourceTypes.TextAlignHorizontalCenter:
                    key = @"Common/ic_text_align_horizontal_center"; break;
                case ImageResourceTypes.TextAlignHorizontalRight:
                    key = @"Common/ic_text_align_horizontal_right"; break;
                case ImageResourceTypes.TextAlignHorizontalDistribute:
                    key = @"Common/ic_text_align_horizontal_distribute"; break;
                case ImageResourceTypes.TextAlignVerticalBottom:
                    key = @"Common/ic_text_align_vertical_bottom"; break;
                case ImageResourceTypes.TextAlignVerticalMiddle:
                    key = @"Common/ic_text_align_vertical_middle"; break;
                case ImageResourceTypes.TextAlignVerticalTop:
                    key = @"Common/ic_text_align_vertical_top"; break;
                case ImageResourceTypes.TextPathDirectionStartToEnd:
                    key = @"Common/ic_text_pathdirection_starttoend"; break;
                case ImageResourceTypes.TextPathDirectionEndToStart:
                    key = @"Common/ic_text_pathdirection_endtostart"; break;
                case ImageResourceTypes.OffsetOutward:
                    // The spellings "outword" and "inword" are part of the resource names and must
                    // stay as written.
                    key = @"Offset/ic_offset_outword"; break;
                case ImageResourceTypes.OffsetInward:
                    key = @"Offset/ic_offset_inword"; break;
                case ImageResourceTypes.OffsetCornerRound:
                    key = @"Offset/ic_offset_corner_round"; break;
                case ImageResourceTypes.OffsetCornerBevel:
                    key = @"Offset/ic_offset_corner_bevel"; break;
                case ImageResourceTypes.Delete:
                    key = @"Layer/ic_delete"; break;
                case ImageResourceTypes.Draw:
                    // Draw and PathEditEditingLineType share one resource, so changing this file
                    // changes both icons.
                    key = @"Common/ic_draw"; break;
                case ImageResourceTypes.OffsetLeave:
                    key = @"Offset/ic_offset_leave"; break;
                case ImageResourceTypes.MessageYesOk:
                    key = @"MessageDialog/alert_check"; break;
                case ImageResourceTypes.MessageInfo:
                    key = @"MessageDialog/alert_info"; break;
                case ImageResourceTypes.MessageQuestion:
                    key = @"MessageDialog/alert_help"; break;
                case ImageResourceTypes.MessageError:
                    key = @"MessageDialog/alert_error"; break;
                case ImageResourceTypes.MessageWarning:
                    key = @"MessageDialog/alert_warning"; break;
                case ImageResourceTypes.Cut:
                    key = @"Common/ic_cut"; break;
                case ImageResourceTypes.PathEditEditingLineType:
                    // Same resource as Draw above.
                    key = @"Common/ic_draw"; break;
                case ImageResourceTypes.PathEditPierceLineType:
                    key = @"Common/ic_pierce"; break;
                case ImageResourceTypes.LayerLock:
                    key = @"Layer/ic_layer_lock"; break;
                case ImageResourceTypes.LayerVisible:
                    key = @"Layer/ic_layer_eye"; break;
                case ImageResourceTypes.LayerGroup:
                    key = @"Layer/ic_group"; break;
                case ImageResourceTypes.ImageTraceTipBel:
                    // ImageTraceGrayColor maps to the "outline" resource and ImageTraceThreeColor
                    // to "eit"; the enum and file names differ on purpose of the mapping, so keep
                    // the pairs together.
                    key = @"ImageTrace/tip_imgtrace"; break;
                case ImageResourceTypes.ImageTraceColor:
                    key = @"ImageTrace/btn_ic_imgtrace_color"; break;
                case ImageResourceTypes.ImageTraceGrayColor:
                    key = @"ImageTrace/btn_ic_imgtrace_outline"; break;
                case ImageResourceTypes.ImageTraceThreeColor:
                    key = @"ImageTrace/btn_ic_imgtrace_eit"; break;
                case ImageResourceTypes.WeedingRectangleSize:
                    key = @"Weedingbox/weedingbox_size_rectangle"; break;
                case ImageResourceTypes.WeedingLineSpacing:
                    key = @"Weedingbox/weedingbox_size_spacing"; break;
                case ImageResourceTypes.WeedingDividerGroup:
                    key = @"Weedingbox/weedingbox_divider_group"; break;
                case ImageResourceTypes.WeedingDividerUngroup:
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
            return string.Format(imagePath, key);
        }
    }
}
