/*
 * Supplies display text and icon paths for line cut/draw types to the PropertyDisplayObjectCreator
 * base. It also decides which types the picker offers. Cut and Draw are always offered.
 * Perforating is added only when the support service reports it and the canvas has it activated.
 * The inherited list overload builds the collection from the chosen types.
 */
using System.Collections.ObjectModel;
using TORMENEX.Core.DisplayObject;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using Strings = RenveLor.Resources.Strings.Resources;
using CutDrawType = ScanCanvas.Figure.LineProperty.CutDrawType;

namespace RenveLor.Core.DisplayObjects
{
    public class CutDrawTypeDisplayObjectCreator : PropertyDisplayObjectCreator<CutDrawType>
    {
        /// <summary>
        /// Emboss and Foil get names here even though CreatePropertyObservableCollection never
        /// offers them, so a caller that builds its own list can still label them. Any other value
        /// falls to the default branch.
        /// </summary>
        protected override string GetDisplayName(CutDrawType modelValue)
        {
            string name;

            switch (modelValue)
            {
                case CutDrawType.Cut:
                    name = Strings.LINE_ATTRIBUTE_CUT;
                    break;

                case CutDrawType.Draw:
                    name = Strings.LINE_ATTRIBUTE_DRAW;
                    break;

                case CutDrawType.Emboss:
                    name = Strings.LINE_ATTRIBUTE_EMBOSS;
                    break;

                case CutDrawType.Foil:
                    name = Strings.LINE_ATTRIBUTE_FOIL;
                    break;

                case CutDrawType.Perforating:
                    name = Strings.LINE_ATTRIBUTE_PIERCE;
                    break;

                default:
                    name = "";
                    break;
            }

            return name;
        }

        /// <summary>
        /// Only Cut, Draw and Perforating have their own icons. Emboss, Foil and any unlisted value
        /// reuse the Cut icon.
        /// </summary>
        protected override string GetImagePath(CutDrawType modelValue)
        {
            var img = CDI.Resolve<IImagePathService>();

            var path = modelValue switch
            {
                CutDrawType.Cut => img.GetImagePath(ImageResourceTypes.CutDraw_Cut),
                CutDrawType.Draw => img.GetImagePath(ImageResourceTypes.CutDraw_Draw),
                CutDrawType.Perforating => img.GetImagePath(ImageResourceTypes.CutDraw_Pierce),
                _ => img.GetImagePath(ImageResourceTypes.CutDraw_Cut)
            };

            return path;
        }

        public override ObservableCollection<PropertyDisplayObject<CutDrawType>> CreatePropertyObservableCollection()
        {
            // Cut and Draw come first, in that order, and Perforating, when present, is appended
            // last.
            var types = new List<CutDrawType> { CutDrawType.Cut, CutDrawType.Draw };

            // Both checks must pass: device support from the service, and the canvas-level
            // activation flag.
            if (CDI.Resolve<ISupportFunctionService>().IsPerforatingSupported() && CanvasAccessUtil.ActivatedPerforating)
            {
                types.Add(CutDrawType.Perforating);
            }

            return CreatePropertyObservableCollection(types);
        }
    }
}
