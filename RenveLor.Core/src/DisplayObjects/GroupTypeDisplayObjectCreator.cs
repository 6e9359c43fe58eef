/*
 * Maps GroupType values to label text for the base display-object creator. Group and Attach have
 * their own labels, and any other value falls back to the Group label.
 */
using TORMENEX.Core.DisplayObject;
using Strings = RenveLor.Resources.Strings.Resources;

namespace RenveLor.Core.DisplayObjects
{
    public class GroupTypeDisplayObjectCreator : PropertyDisplayObjectCreator<GroupType>
    {
        protected override string GetDisplayName(GroupType modelValue)
        {
            var tool = modelValue switch
            {
                GroupType.Group => Strings.GROUP_TYPE_GROUP,
                GroupType.Attach => Strings.GROUP_TYPE_ATTACH,
                _ => Strings.GROUP_TYPE_GROUP
            };

            return tool;
        }
    }
}
