/*
 * Groups sticker template display objects under one category and supplies that category's
 * localized label. Frame, OnePoint and Border each have their own label, and any other category
 * value gets the "other" label.
 */
using System.Collections.Generic;
using System.Linq;
using RenveLor.Core.Models.Sticker;
using RenveLor.Resources.Strings;

namespace RenveLor.Core.DisplayObjects.Sticker
{
    using Resources = RenveLor.Resources.Strings.Resources;
    public class StickerTemplateCategory
    {
        public string Category
        {
            get
            {
                switch (this.CategoryType)
                {
                    case StickerCategory.Frame: return Resources.LABEL_STICKER_CATEGORY_FRAME;
                    case StickerCategory.OnePoint: return Resources.LABEL_STICKER_CATEGORY_ONEPOINT;
                    case StickerCategory.Border: return Resources.LABEL_STICKER_CATEGORY_BORDER;
                    default: return Resources.LABEL_STICKER_CATEGORY_OTHER;
                }
            }

        }

        public StickerCategory CategoryType { get; }
        public List<StickerTemplateDisplayObject> Templates { get; }

        public StickerTemplateCategory(StickerCategory category, IEnumerable<StickerTemplateDisplayObject> templates)
        {
            this.CategoryType = category;
            // ToList copies the templates into a new list at construction, so later changes to the
            // source sequence do not reach Templates. A null sequence throws here.
            this.Templates = templates.ToList();
        }
    }
}
