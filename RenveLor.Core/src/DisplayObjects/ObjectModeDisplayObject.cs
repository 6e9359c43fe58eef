/*
 * Supplies the object modes offered for adding content, each pairing an ObjectTypes value with a
 * localized title, tooltip and icon path. GetObjectModeCollection filters the enum values and
 * hands each remaining one to Create, which builds a fresh display object per type. Entries track
 * selection with change notification, Find looks one up by type, and IsActivated gates the
 * rhinestone mode on a CanvasAccessUtil flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using RenveLor.Resources.Strings;
using MvvmCross.ViewModels;

namespace RenveLor.Core.DisplayObjects
{
    using Resources = RenveLor.Resources.Strings.Resources;
    public static class ObjectModeDisplayObjectExtension
    {
        /// <summary>
        /// Returns the first entry whose Type matches, or null when none does, including for an
        /// empty sequence.
        /// </summary>
        public static ObjectModeDisplayObject Find(this IEnumerable<ObjectModeDisplayObject> list, ObjectTypes type)
        {
            return list.FirstOrDefault(e => e.Type == type);
        }
    }

    public class ObjectModeDisplayObject : ImageTextDisplayObject
    {
        public ObjectTypes Type { get; set; }

        /// <summary>
        /// Backing value for IsSelected; writing it directly skips the property-change
        /// notification.
        /// </summary>
        public bool isSelected = false;
        /// <summary>
        /// Raises the notification on every set, even when the value does not change.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        /// <summary>
        /// Only Rhinestone depends on CanvasAccessUtil's flag, read afresh on each access; every
        /// other mode reports active.
        /// </summary>
        public bool IsActivated
        {
            get
            {
                if (Type == ObjectTypes.Rhinestone)
                {
                    return CanvasAccessUtil.ActivatedRhinestone;
                }
                return true;
            }
        }

        public static ObservableCollection<ObjectModeDisplayObject> GetObjectModeCollection()
        {
            // Keeps every ObjectTypes value except None, and keeps Rhinestone only when the
            // support service reports it, resolving that service for each Rhinestone check.
            // Entries follow the order Enum.GetValues returns, which is by underlying value. A
            // value Create does not handle becomes a null entry.
            return new ObservableCollection<ObjectModeDisplayObject>(Enum.GetValues<ObjectTypes>().Where(type => type != ObjectTypes.None && //Nonは対象外
                                                                                        (type != ObjectTypes.Rhinestone || CDI.Resolve<ISupportFunctionService>().IsRhinestoneSupported())).Select(Create));
        }

        /// <summary>
        /// Builds a new instance on each call, so collections from separate calls never share
        /// selection state. None and any other unhandled type return null.
        /// </summary>
        public static ObjectModeDisplayObject Create(ObjectTypes objectType)
        {
            var imagePath = CDI.Resolve<IImagePathService>();
            switch (objectType)
            {
                case ObjectTypes.Shape:
                    return new ObjectModeDisplayObject()
                    {
                        Type = ObjectTypes.Shape,
                        Title = Resources.TITLE_SHAPE,
                        ToolTip = Resources.TOOLTIP_SHAPES,
                        Icon = imagePath.GetImagePath(ImageResourceTypes.ObjectMode_Shape)
                    };

                case ObjectTypes.Text:
                    return new ObjectModeDisplayObject()
                    {
                        Type = ObjectTypes.Text,
                        Title = Resources.TITLE_TEXT,
                        ToolTip = Resources.TOOLTIP_TEXT,
                        Icon = imagePath.GetImagePath(ImageResourceTypes.ObjectMode_Text)
                    };

                case ObjectTypes.FileImport:
                    return new ObjectModeDisplayObject()
                    {
                        Type = ObjectTypes.FileImport,
                        Title = Resources.TITLE_IMPORT,
                        ToolTip = Resources.TOOLTIP_IMPORT_IMAGE,
                        Icon = imagePath.GetImagePath(ImageResourceTypes.ObjectMode_Import)
                    };

                // ImageTrace alone uses the customized tooltip: ToolTipTitle holds the heading,
                // ToolTip the detail text, and BadgeIcon an extra image.
                case ObjectTypes.ImageTrace:
                    return new ObjectModeDisplayObject()
                    {
                        Type = ObjectTypes.ImageTrace,
                        Title = Resources.TITLE_IMAGE_TRACE,
                        BadgeIcon = imagePath.GetImagePath(ImageResourceTypes.ImageTrace_ToolTip),
                        ToolTipTitle = Resources.TOOLTIP_IMAGE_TRACE,
                        ToolTip = Resources.TOOLTIP_IMAGE_TRACE_DETAIL,
                        Icon = imagePath.GetImagePath(ImageResourceTypes.ObjectMode_ImageTrace),
                        IsCustomizeToolTip = true
                    };

                case ObjectTypes.Path:
                    return new ObjectModeDisplayObject()
                    {
                        Type = ObjectTypes.Path,
                        Title = Resources.TITLE_PATH,
                        ToolTip = Resources.TOOLTIP_PATH,
                        Icon = imagePath.GetImagePath(ImageResourceTypes.ObjectMode_Pen)
                    };

                case ObjectTypes.Freehand:
                    return new ObjectModeDisplayObject()
                    {
                        Type = ObjectTypes.Freehand,
                        Title = Resources.TITLE_FREEHAND,
                        ToolTip = Resources.TOOLTIP_FREE_HAND,
                        Icon = imagePath.GetImagePath(ImageResourceTypes.ObjectMode_FreeHand)
                    };

                case ObjectTypes.Rhinestone:
                    return new ObjectModeDisplayObject()
                    {
                        Type = ObjectTypes.Rhinestone,
                        Title = Resources.TITLE_RHINESTONE,
                        ToolTip = Resources.TOOLTIP_RHINESTONE_INSERT,
                        Icon = imagePath.GetImagePath(ImageResourceTypes.ObjectMode_Rhinestone)
                    };

                default:
                    break;
            }
            return null;
        }
    }
}
