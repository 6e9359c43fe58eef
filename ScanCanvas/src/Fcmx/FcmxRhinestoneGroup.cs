/*
 * Converts rhinestone groups between the canvas and the project file. ToXml writes a live group
 * into the file message. It takes the parent id from the group manager and the ready-made or
 * order-made kind from the group's runtime type. FromXml reads a message back into an
 * FcmxRhinestoneGroup that holds the group fields and the arrangement settings. CreateGroup later
 * builds the canvas group through the base class and hands it those settings, so reading must come
 * before creating.
 */
using ScanCanvas.Group;
using ScanCanvas.Rhinestone;
using XmlRhinestoneGroup = Fcmxcore.RhinestoneGroup;

namespace ScanCanvas.Fcmx
{
    /// <summary>
    /// A rhinestone group as the project file keeps it: the group, whether its stones are ready
    /// made or arranged, and the arrangement's settings.
    /// </summary>
    public class FcmxRhinestoneGroup : FcmxGroup
    {
        /// <summary>
        /// The settings the stones were arranged with.
        /// </summary>
        public RhinestoneArrrangementParam ArrangementParam { get; }

        /// <summary>
        /// Private, so only FromXml builds one, after it has chosen the group type and filled the
        /// settings; the base takes the shared group fields straight from the message.
        /// </summary>
        FcmxRhinestoneGroup(XmlRhinestoneGroup group, GroupType type, RhinestoneArrrangementParam param)
            : base(group.GroupId, group.ParentGroupId, group.Name, group.RotationAngle, group.Lock, group.Visible, group.Asset, type)
        {
            ArrangementParam = param;
        }

        /// <summary>
        /// The project file form of a rhinestone group.
        /// </summary>
        public static XmlRhinestoneGroup ToXml(IManager manager, RhinestoneGroup group)
        {
            // The group that holds this one, if any; when there is no holder, the parent id is
            // written as NoGroupId.
            var parentGroup = manager.GroupManager.FindGroup(group);
            var param = group.ArrrangementParam;

            // Any group that is not an OrderMadeRhinestoneGroup is written as ready made. The
            // arrangement pattern passes through int, so the canvas enum and the message enum must
            // give each pattern the same number.
            return new XmlRhinestoneGroup
            {
                GroupId = group.Id,
                ParentGroupId = parentGroup == null ? NoGroupId : parentGroup.Id,
                Name = group.Name ?? string.Empty,
                RotationAngle = group.Angle,
                Lock = group.Locked,
                Visible = group.Visible,
                Asset = group.IsAsset,
                RhinestoneType = group is OrderMadeRhinestoneGroup ? XmlRhinestoneGroup.Types.RhinestoneType.Ordermade : XmlRhinestoneGroup.Types.RhinestoneType.Readymade,
                ArrangementParam = new XmlRhinestoneGroup.Types.RhinestoneArrrangementParam
                {
                    ArrangeType = (XmlRhinestoneGroup.Types.RhinestoneArrrangementParam.Types.ArrangementPatterns)(int)param.ArrangeType,
                    RhinestoneSizeSS = param.RhinestoneSizeSS,
                    AlongLineSpacing = param.AlongLineSpacing,
                    LatticeFillXSpacing = param.LatticeFillXSpacing,
                    LatticeFillYSpacing = param.LatticeFillYSpacing,
                    LatticeFillDirAngle = param.LatticeFillDirAngle,
                    LatticeFillSlantAngle = param.LatticeFillSlantAngle,
                    ContFillXSpacing = param.ContFillXSpacing,
                    ContFillYSpacing = param.ContFillYSpacing,
                    CircleFillSpacing = param.CircleFillSpacing,
                    CircleFillStartAngle = param.CircleFillStartAngle,
                    CircleFillStep = param.CircleFillStep,
                    FitFillXSpacing = param.FitFillXSpacing,
                    FitFillYSpacing = param.FitFillYSpacing,
                    FitFillDirAngle = param.FitFillDirAngle
                }
            };
        }

        /// <summary>
        /// Reads a rhinestone group; one without settings keeps the default ones.
        /// </summary>
        internal static FcmxRhinestoneGroup FromXml(XmlRhinestoneGroup group)
        {
            // Starts from the default settings, so a message with no arrangement settings still
            // yields a full settings object.
            var param = new RhinestoneArrrangementParam();
            var p = group.ArrangementParam;
            if (p != null)
            {
                // A numeric cast, the reverse of the one in ToXml; a number with no matching
                // pattern is kept as that raw enum value.
                param.ArrangeType = (RhinestoneManager.ArrangementPatterns)(int)p.ArrangeType;
                param.RhinestoneSizeSS = p.RhinestoneSizeSS;
                param.AlongLineSpacing = p.AlongLineSpacing;
                param.LatticeFillXSpacing = p.LatticeFillXSpacing;
                param.LatticeFillYSpacing = p.LatticeFillYSpacing;
                param.LatticeFillDirAngle = p.LatticeFillDirAngle;
                param.LatticeFillSlantAngle = p.LatticeFillSlantAngle;
                param.ContFillXSpacing = p.ContFillXSpacing;
                param.ContFillYSpacing = p.ContFillYSpacing;
                param.CircleFillSpacing = p.CircleFillSpacing;
                param.CircleFillStartAngle = p.CircleFillStartAngle;
                param.CircleFillStep = p.CircleFillStep;
                param.FitFillXSpacing = p.FitFillXSpacing;
                param.FitFillYSpacing = p.FitFillYSpacing;
                param.FitFillDirAngle = p.FitFillDirAngle;
            }
            // Only Ordermade reads as order made; any other value, unknown ones included, reads as
            // ready made.
            var type = group.RhinestoneType == XmlRhinestoneGroup.Types.RhinestoneType.Ordermade
                ? GroupType.RhinestoneGroup_OrderMade
                : GroupType.RhinestoneGroup_ReadyMade;
            return new FcmxRhinestoneGroup(group, type, param);
        }

        /// <summary>
        /// Creates the group as FcmxGroup does and gives it the stored arrangement settings.
        /// </summary>
        public override IGroup CreateGroup(FcmxFile fcmxFile, IGroupManager groupManager)
        {
            // The base builds the group from the stored fields and type; the settings can only be
            // set afterwards, on the object it returns.
            var group = base.CreateGroup(fcmxFile, groupManager);
            // A group of another kind is returned unchanged, without the settings.
            if (group is RhinestoneGroup rhinestoneGroup)
            {
                rhinestoneGroup.ArrrangementParam = ArrangementParam;
            }
            return group;
        }
    }
}
