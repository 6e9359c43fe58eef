/*
 * Group kinds. Vectorizing is an alias with the same value as ImageCrop, so the two compare equal
 * and cannot both be case labels in one switch.
 */
namespace ScanCanvas.Group
{
    public enum GroupType
    {
        Group,

        Asset,

        RhinestoneGroup_OrderMade,

        RhinestoneGroup_ReadyMade,

        PathFitting,

        ImageCrop,

        Vectorizing = ImageCrop,

        Sticker
    }
}
