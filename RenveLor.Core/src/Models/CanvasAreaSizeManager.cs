/*
 * Maps between canvas mat types and their area and orientation, and works out which areas may be
 * offered. A CanvasMatType joins a size and an orientation in one value, while a CanvasAreaType
 * and a CanvasAreaDirection hold them apart. GetAreaTypeFromCanvasType and
 * GetDirectionFromCanvasType split a mat type into that pair, and ConvertToCanvasMatType joins the
 * pair again. The list of selectable areas, and whether orientation or print marks apply, depend
 * on activated accessories and on what ISupportFunctionService reports. The remaining methods turn
 * areas and directions into localized text and image paths. Apart from the singleton reference,
 * the class keeps no state.
 */
using System.Collections.Generic;
using ScanCanvas;
using static ScanCanvas.Geometry.UnitConverter;
using RenveLor.Core.Utils;
using Unit = ScanCanvas.Geometry.UnitConverter.Unit;
using RenveLor.Core.Services;

namespace RenveLor.Core.Models
{
    public sealed class CanvasAreaSizeManager
    {
        private static CanvasAreaSizeManager instance;

        /// <summary>
        /// Public default lengths, computed as 36.0 * 2540 = 91440 for the roll feeder and 25.0 *
        /// 2540 = 63500 for large tiling.
        /// </summary>
        public const double DEFAULT_ROLLFEEDER_LENGTH_SC = 36.0 * 2540;
        public const double DEFAULT_LARGE_TILING_LENGTH_SC = 25.0 * 2540;

        #region SINGLETON PATTERN

        public
        static CanvasAreaSizeManager Instance
        {
            get
            {
                // Created lazily on first access; the private constructor does no work.
                return instance ?? (instance = new CanvasAreaSizeManager());
            }
        }

        private 
        CanvasAreaSizeManager() { }

        #endregion

        /// <summary>
        /// Recomputed on every read, so each access returns a new list that reflects the current
        /// activation state.
        /// </summary>
        public List<CanvasAreaType> AreaTypeCollection
        {
            get
            {
                return this.GetAvailableCanvasAreaType();
            }
        }

        /// <summary>
        /// Inch12 and Inch24 are always offered. Each accessory group is added only when it is both
        /// activated and supported by the device. The order of the list is fixed: paper sizes
        /// first, then Tiling, then RollFeeder.
        /// </summary>
        public List<CanvasAreaType> GetAvailableCanvasAreaType()
        {
                List<CanvasAreaType> availableAreaTypes = new List<CanvasAreaType>
                {
                    CanvasAreaType.Inch12,
                    CanvasAreaType.Inch24,
                };

                // The && short-circuits, so ISupportFunctionService is resolved only when
                // PrintToCut is activated. With both conditions true, five paper sizes are added.
                if (CanvasAccessUtil.ActivatedPrintToCut
                    && CDI.Resolve<ISupportFunctionService>().IsPrintToCutSupported()
                )
                {
                    availableAreaTypes.AddRange(
                        new CanvasAreaType[]
                        {
                            CanvasAreaType.A4,
                            CanvasAreaType.PostCard,
                            CanvasAreaType.Letter,
                            CanvasAreaType.A3,
                            CanvasAreaType.Ledger
                        }
                    );
                }
                if (CanvasAccessUtil.ActivatedVinylBlade
                    && CDI.Resolve<ISupportFunctionService>().IsVinylBladeSupported()
                )
                {
                    // Large tiling depends on the vinyl blade accessory, not on a dedicated tiling
                    // flag.
                    availableAreaTypes.Add(CanvasAreaType.Tiling);
                }
                // Roll feeder areas need both the roll feeder activation and device support.
                if (CanvasAccessUtil.ActivatedRollFeeder
                    && CDI.Resolve<ISupportFunctionService>().IsRollFeederSupported()
                )
                {
                    availableAreaTypes.Add(CanvasAreaType.RollFeeder);
                }

                return availableAreaTypes;
        }

        /// <summary>
        /// Folds each portrait and landscape pair into a single area type, for example A4_Landscape
        /// gives A4. Any value not listed falls back to Inch12.
        /// </summary>
        public CanvasAreaType GetAreaTypeFromCanvasType(CanvasMatType type)
        {
            switch (type)
            {
                case CanvasMatType.Inch12_12:
                case CanvasMatType.Inch12_12_Landscape:
                    return CanvasAreaType.Inch12;
                case CanvasMatType.Inch12_24:
                case CanvasMatType.Inch12_24_Landscape:
                    return CanvasAreaType.Inch24;
                case CanvasMatType.A4:
                case CanvasMatType.A4_Landscape:
                    return CanvasAreaType.A4;
                case CanvasMatType.Letter:
                case CanvasMatType.Letter_Landscape:
                    return CanvasAreaType.Letter;
                case CanvasMatType.PostCard:
                case CanvasMatType.PostCard_Landscape:
                    return CanvasAreaType.PostCard;
                case CanvasMatType.A3:
                case CanvasMatType.A3_Landscape:
                    return CanvasAreaType.A3;
                case CanvasMatType.Ledger:
                case CanvasMatType.Ledger_Landscape:
                    return CanvasAreaType.Ledger;
                // Free and LargeTiling have no landscape variant, so each maps from a single mat
                // type.
                case CanvasMatType.Free:
                    return CanvasAreaType.Free;
                case CanvasMatType.LargeTiling:
                    return CanvasAreaType.Tiling;
                case CanvasMatType.Rollfeeder:
                case CanvasMatType.Rollfeeder_Landscape:
                    return CanvasAreaType.RollFeeder;
                default:
                    return CanvasAreaType.Inch12;
            }
        }

        /// <summary>
        /// Free and LargeTiling are not listed and fall to the default, so they are reported as
        /// Portrait.
        /// </summary>
        public CanvasAreaDirection GetDirectionFromCanvasType(CanvasMatType type)
        {
            switch (type)
            {
                case CanvasMatType.Inch12_12:
                case CanvasMatType.Inch12_24:
                case CanvasMatType.A4:
                case CanvasMatType.Letter:
                case CanvasMatType.PostCard:
                case CanvasMatType.Rollfeeder:
                case CanvasMatType.A3:
                case CanvasMatType.Ledger:
                    return CanvasAreaDirection.Portrait;
                case CanvasMatType.Inch12_12_Landscape:
                case CanvasMatType.Inch12_24_Landscape:
                case CanvasMatType.A4_Landscape:
                case CanvasMatType.Letter_Landscape:
                case CanvasMatType.PostCard_Landscape:
                case CanvasMatType.Rollfeeder_Landscape:
                case CanvasMatType.A3_Landscape:
                case CanvasMatType.Ledger_Landscape:
                    return CanvasAreaDirection.Landscape;
                default:
                    return CanvasAreaDirection.Portrait;
            }
        }

        /// <summary>
        /// The inverse of the two methods above. For example, (A4, Landscape) gives A4_Landscape,
        /// which splits back into A4 and Landscape. Free and Tiling ignore the direction, and any
        /// other area type gives Inch12_12.
        /// </summary>
        public CanvasMatType ConvertToCanvasMatType(CanvasAreaType type, CanvasAreaDirection direction)
        {
            switch (type)
            {
                case CanvasAreaType.Inch12:
                    // Any direction other than Portrait selects the landscape variant.
                    return (direction == CanvasAreaDirection.Portrait ? CanvasMatType.Inch12_12 : CanvasMatType.Inch12_12_Landscape);
                case CanvasAreaType.Inch24:
                    return (direction == CanvasAreaDirection.Portrait ? CanvasMatType.Inch12_24 : CanvasMatType.Inch12_24_Landscape);
                case CanvasAreaType.A4:
                    return (direction == CanvasAreaDirection.Portrait ? CanvasMatType.A4 : CanvasMatType.A4_Landscape);
                case CanvasAreaType.Letter:
                    return (direction == CanvasAreaDirection.Portrait ? CanvasMatType.Letter : CanvasMatType.Letter_Landscape);
                case CanvasAreaType.PostCard:
                    return (direction == CanvasAreaDirection.Portrait ? CanvasMatType.PostCard : CanvasMatType.PostCard_Landscape);
                case CanvasAreaType.A3:
                    return (direction == CanvasAreaDirection.Portrait ? CanvasMatType.A3 : CanvasMatType.A3_Landscape);
                case CanvasAreaType.Ledger:
                    return (direction == CanvasAreaDirection.Portrait ? CanvasMatType.Ledger : CanvasMatType.Ledger_Landscape);
                case CanvasAreaType.Free:
                    return CanvasMatType.Free;
                case CanvasAreaType.Tiling:
                    return CanvasMatType.LargeTiling;
                case CanvasAreaType.RollFeeder:
                    return (direction == CanvasAreaDirection.Portrait ? CanvasMatType.Rollfeeder : CanvasMatType.Rollfeeder_Landscape);
                default:
                    return CanvasMatType.Inch12_12;
            }
        }

        public bool IsDirectionAvailable(CanvasMatType type)
        {
            // Reduces the mat type to its area type first, so both orientations of a size give the
            // same answer.
            return IsDirectionAvailable(GetAreaTypeFromCanvasType(type));
        }

        /// <summary>
        /// The five paper sizes allow a direction choice only when the device supports landscape
        /// artboards. RollFeeder always allows it. Inch12, Inch24, Free and Tiling return false,
        /// even though the 12-inch sizes have landscape mat types.
        /// </summary>
        public bool IsDirectionAvailable(CanvasAreaType type)
        {
            switch(type)
            {
                case CanvasAreaType.A4:
                case CanvasAreaType.PostCard:
                case CanvasAreaType.Letter:
                case CanvasAreaType.A3:
                case CanvasAreaType.Ledger:
                    return CDI.Resolve<ISupportFunctionService>().IsArtBoardLandscapeSupported();
                case CanvasAreaType.RollFeeder:
                    return true;
                default:
                    return false;
            }
        }


        public bool IsPrintMarkAvailable(CanvasMatType type)
        {
            // Reduces the mat type to its area type first, so portrait and landscape variants give
            // the same result.
            return IsPrintMarkAvailable(GetAreaTypeFromCanvasType(type));
        }
        
        /// <summary>
        /// Print marks apply only to the five paper sizes, with no device check, unlike the
        /// paper-size case in IsDirectionAvailable.
        /// </summary>
        public bool IsPrintMarkAvailable(CanvasAreaType type)
        {
            switch (type)
            {
                case CanvasAreaType.A4:
                case CanvasAreaType.PostCard:
                case CanvasAreaType.Letter:
                case CanvasAreaType.A3:
                case CanvasAreaType.Ledger:
                    return true;
                default:
                    return false;
            }
        }

        public string GetDirectionDisplayString(CanvasAreaDirection direction)
        {
            // A direction that is neither Portrait nor Landscape gives an empty string.
            return
                direction == CanvasAreaDirection.Portrait
                ? Resources.Strings.Resources.CANVAS_DIRECTION_PORTRAIT
                : direction == CanvasAreaDirection.Landscape
                ? Resources.Strings.Resources.CANVAS_DIRECTION_LANDSCAPE
                : "";
        }

        /// <summary>
        /// The outer switch picks the mm or inch resource family from the current base unit, and
        /// the inner switch picks the area. A unit other than mm or inch, or an unlisted area,
        /// gives an empty string.
        /// </summary>
        public string GetAreaTypeDisplayString(CanvasAreaType type)
        {

            switch (UnitManager.Instance.BaseUnit)
            {
                case Unit.mm:
                    switch (type)
                    {
                        case CanvasAreaType.Inch12:
                            return Resources.Strings.Resources.CANVAS_SIZE_MM_12_12;
                        case CanvasAreaType.Inch24:
                            return Resources.Strings.Resources.CANVAS_SIZE_MM_12_24;
                        case CanvasAreaType.A4:
                            return Resources.Strings.Resources.CANVAS_SIZE_MM_A4;
                        case CanvasAreaType.Letter:
                            return Resources.Strings.Resources.CANVAS_SIZE_MM_LETTER;
                        case CanvasAreaType.PostCard:
                            return Resources.Strings.Resources.CANVAS_SIZE_MM_POSTCARD;
                        case CanvasAreaType.A3:
                            return Resources.Strings.Resources.CANVAS_SIZE_MM_A3;
                        case CanvasAreaType.Ledger:
                            return Resources.Strings.Resources.CANVAS_SIZE_MM_LEDGER;
                        case CanvasAreaType.Free:
                            return Resources.Strings.Resources.CANVAS_SIZE_MM_FREE;
                        case CanvasAreaType.Tiling:
                            return Resources.Strings.Resources.CANVAS_SIZE_MM_LARGE_TILING;
                        case CanvasAreaType.RollFeeder:
                            return Resources.Strings.Resources.CANVAS_SIZE_MM_ROLLFEEDER;
                        default:
                            return "";
                    }
                case Unit.inch:
                    switch (type)
                    {
                        case CanvasAreaType.Inch12:
                            return Resources.Strings.Resources.CANVAS_SIZE_INCH_12_12;
                        case CanvasAreaType.Inch24:
                            return Resources.Strings.Resources.CANVAS_SIZE_INCH_12_24;
                        case CanvasAreaType.A4:
                            return Resources.Strings.Resources.CANVAS_SIZE_INCH_A4;
                        case CanvasAreaType.Letter:
                            return Resources.Strings.Resources.CANVAS_SIZE_INCH_LETTER;
                        case CanvasAreaType.PostCard:
                            return Resources.Strings.Resources.CANVAS_SIZE_INCH_POSTCARD;
                        case CanvasAreaType.A3:
                            return Resources.Strings.Resources.CANVAS_SIZE_INCH_A3;
                        case CanvasAreaType.Ledger:
                            return Resources.Strings.Resources.CANVAS_SIZE_INCH_LEDGER;
                        case CanvasAreaType.Free:
                            return Resources.Strings.Resources.CANVAS_SIZE_INCH_FREE;
                        case CanvasAreaType.Tiling:
                            return Resources.Strings.Resources.CANVAS_SIZE_INCH_LARGE_TILING;
                        case CanvasAreaType.RollFeeder:
                            return Resources.Strings.Resources.CANVAS_SIZE_INCH_ROLLFEEDER;
                        default:
                            return "";
                    }

                default:
                    return "";
            }
        }

        public string GetDirectionImagePath(CanvasAreaDirection direction)
        {
            // A direction that is neither Portrait nor Landscape asks the image service for
            // ImageResourceTypes.None.
            return CDI.Resolve<IImagePathService>().GetImagePath
            (
                direction == CanvasAreaDirection.Portrait
                ? ImageResourceTypes.ArtboardPortrait
                : direction == CanvasAreaDirection.Landscape
                ? ImageResourceTypes.ArtboardLanscape
                : ImageResourceTypes.None
            );
        }
    }
}
