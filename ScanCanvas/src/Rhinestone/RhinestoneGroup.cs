using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Figure;
using ScanCanvas.Group;

namespace ScanCanvas.Rhinestone
{
    /// <summary>
    /// A group of rhinestones, selected and edited as a whole.
    /// </summary>
    public abstract class RhinestoneGroup : SpecialGroup
    {
        protected RhinestoneGroup(IGroupManager owner, string name, bool needMessage)
            : base(owner, name, needMessage)
        {
        }

        /// <summary>
        /// How the stones are arranged.
        /// </summary>
        public RhinestoneArrrangementParam ArrrangementParam { get; set; } = new RhinestoneArrrangementParam();

        /// <summary>
        /// The stones of the group.
        /// </summary>
        public IEnumerable<RhinestoneFreeForm> Rhinestones => Items.Items.OfType<RhinestoneFreeForm>();

        public RhinestoneFreeForm GetFirstRhinestone()
        {
            return Rhinestones.FirstOrDefault();
        }

        protected abstract GroupType GroupType { get; }

        public override IScanCanvasObject Clone(IManager manager, bool needMessage)
        {
            return GroupClone(manager, needMessage, GroupType, new RhinestoneArrrangementParam(ArrrangementParam));
        }
    }

    /// <summary>
    /// Stones laid out by the user or read from a design.
    /// </summary>
    public class ReadyMadeRhinestoneGroup : RhinestoneGroup
    {
        public ReadyMadeRhinestoneGroup(IGroupManager owner, string name, bool needMessage)
            : base(owner, name, needMessage)
        {
        }

        protected override GroupType GroupType => GroupType.RhinestoneGroup_ReadyMade;
    }

    /// <summary>
    /// Stones arranged on a shape by <see cref="RhinestoneGroup.ArrrangementParam"/>; the shape
    /// is kept in the group as a guide.
    /// </summary>
    public class OrderMadeRhinestoneGroup : RhinestoneGroup
    {
        public OrderMadeRhinestoneGroup(IGroupManager owner, string name, bool needMessage)
            : base(owner, name, needMessage)
        {
        }

        protected override GroupType GroupType => GroupType.RhinestoneGroup_OrderMade;

        /// <summary>
        /// The shape the stones were arranged on.
        /// </summary>
        public BaseFreeForm GetArrangeBaseFreeForm()
        {
            return Items.Items.OfType<BaseFreeForm>().FirstOrDefault(f => !(f is RhinestoneFreeForm));
        }
    }
}
