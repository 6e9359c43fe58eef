/*
 * Holds the inputs for an AI image transform and the enums for a figure's purchase state and
 * licensed brand; AvailabilityStatus pins explicit numeric values.
 */
using ScanCanvas.Structures;

namespace ScanCanvas.Figure
{
    public struct AiTransformParameter
    {
        public bool IsAiTransformAvailable;
        public string Base64Image;
        public string AIImageStyle;
        public bool IsRemoveBackground;
    }

    /// <summary>
    /// 購入状態
    /// </summary>
    public enum AvailabilityStatus
    {
        Free = 0,
        Unpurchased = 1,
        Purchased = 2,
    }

    public enum LicenseType
    {
        Unknown,
        Disney
    }
}
