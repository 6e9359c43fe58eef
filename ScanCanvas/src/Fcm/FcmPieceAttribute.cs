/*
 * Bit flags for piece attributes. Each member is a single bit, so values combine with bitwise OR
 * and are tested with a mask or HasFlag.
 */
namespace ScanCanvas.Fcm
{
    using System;

    [Flags]
    public enum FcmPieceAttribute
    {
        /// <summary>
        /// Example: LicenseDesign | SeamAllowance is 0b11, which is 3.
        /// </summary>
        LicenseDesign = 0b_0000_0000_0000_0001,

        SeamAllowance = 0b_0000_0000_0000_0010,

        ProhibitionOfSeamAllowanceSetting = 0b_0000_0000_0000_0100,

        NoAspectRatioChangeProhibited = 0b_0000_0000_0000_1000,

        /// <summary>
        /// No member uses bit 0x10; this member is 0x20.
        /// </summary>
        JudgeByUsingAPerfectMaskAtAutoLayout = 0b_0000_0000_0010_0000,

        TestPattern = 0b_0000_0000_0100_0000,

        ProhibitionOfEdit = 0b_0000_0000_1000_0000,

        ProhibitionOfTool = 0b_0000_0001_0000_0000
    }
}
