/*
 * Lets an item decide, given orgContext, whether to show an insertion guide or accept a drop, and
 * hold an InsertionPosition.
 */
using TORMENEX.Core.Utils;


namespace TORMENEX.Core.Interface
{
    public interface IInsertableItemContext
    {
        bool ShouldShowInsertionGuide(IInsertableItemContext orgContext);

        bool CanDrop(IInsertableItemContext orgContext);



        InsertionPosition InsertionPosition { get; set; }
    }
}
