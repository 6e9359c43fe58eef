/*
 * Builds the entries for the control-mode selector, one per ControlModeTypes value.
 * GetControlModeCollection walks the enum values, drops Rhinestone when the support service
 * reports it unsupported, and passes each remaining value to Create. Create fills in the title,
 * tooltip and icon path for that value. IsActivated is computed on every read, and only the
 * Rhinestone mode depends on runtime state.
 */
using System.Collections.ObjectModel;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using Strings = RenveLor.Resources.Strings.Resources;

namespace RenveLor.Core.DisplayObjects
{
    public class ControlModeDisplayObject : ImageTextDisplayObject
    {
        public ControlModeTypes Type { get; set; }

        /// <summary>
        /// Recomputed on each read and never raised through PropertyChanged, so a binding sees a
        /// change in CanvasAccessUtil.ActivatedRhinestone only when it re-reads the value.
        /// </summary>
        public bool IsActivated
        {
            get
            {
                bool isActivated;

                switch (Type)
                {
                    case ControlModeTypes.Rhinestone:
                        isActivated = CanvasAccessUtil.ActivatedRhinestone;
                        break;

                    default:
                        isActivated = true;
                        break;
                }

                return isActivated;
            }
        }

        /// <summary>
        /// Entries follow the order Enum.GetValues returns. The support service is resolved only
        /// when the value is Rhinestone, because the || short-circuits for every other mode.
        /// </summary>
        public static ObservableCollection<ControlModeDisplayObject> GetControlModeCollection()
        {
            return new ObservableCollection<ControlModeDisplayObject>(
                Enum.GetValues<ControlModeTypes>()
                    .Where(type => type is not ControlModeTypes.Rhinestone || CDI.Resolve<ISupportFunctionService>().IsRhinestoneSupported())
                    .Select(Create));
        }

        /// <summary>
        /// Resolves the image path service on every call. A value with no case here returns null,
        /// and that null would be added to the collection as an entry.
        /// </summary>
        public static ControlModeDisplayObject Create(ControlModeTypes controlMode)
        {
            var svc = CDI.Resolve<IImagePathService>();

            return controlMode switch
            {
                ControlModeTypes.Property => new ControlModeDisplayObject { Type = ControlModeTypes.Property, Title = Strings.TITLE_PROPERTY, ToolTip = Strings.TOOLTIP_PROPERTY, Icon = svc.GetImagePath(ImageResourceTypes.ControlMode_Property) },
                ControlModeTypes.Edit => new ControlModeDisplayObject { Type = ControlModeTypes.Edit, Title = Strings.TITLE_EDIT, ToolTip = Strings.TOOLTIP_EDIT, Icon = svc.GetImagePath(ImageResourceTypes.ControlMode_Edit) },
                ControlModeTypes.Layer => new ControlModeDisplayObject { Type = ControlModeTypes.Layer, Title = Strings.TITLE_LAYER, ToolTip = Strings.TOOLTIP_LAYERS, Icon = svc.GetImagePath(ImageResourceTypes.ControlMode_Layer) },
                ControlModeTypes.EditArea => new ControlModeDisplayObject { Type = ControlModeTypes.EditArea, Title = Strings.TITLE_ARTBOARD, ToolTip = Strings.TOOLTIP_ARTBOARD, Icon = svc.GetImagePath(ImageResourceTypes.ControlMode_EditArea) },
                ControlModeTypes.Rhinestone => new ControlModeDisplayObject { Type = ControlModeTypes.Rhinestone, Title = Strings.TITLE_RHINESTONE, ToolTip = Strings.TOOLTIP_RHINESTONE, Icon = svc.GetImagePath(ImageResourceTypes.ControlMode_Rhinestone) },
                _ => null
            };
        }
    }
}
