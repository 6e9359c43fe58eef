namespace ScanCanvas
{
    /// <summary>
    /// Canvas (mat and paper) types. The values up to Free are the cutting mat ids of the project
    /// file. The other names are the spellings other parts use for the same canvases.
    /// </summary>
    public enum CanvasMatType
    {
        Inch12P = 0x00,
        Inch24P = 0x01,
        None = 0x02,
        Inch12L = 0x03,
        Inch24L = 0x04,
        A4P = 0x05,
        A4L = 0x06,
        LetterP = 0x07,
        LetterL = 0x08,
        PostCardP = 0x09,
        PostCardL = 0x0A,
        Tiling = 0x0B,
        ImageTraceMat = 0x0C,
        RollFeederP = 0x0D,
        RollFeederL = 0x0E,
        A3P = 0x0F,
        A3L = 0x10,
        LedgerP = 0x11,
        LedgerL = 0x12,
        Free = 0x13,

        /// <summary>Roll mats whose thumbnails use a 3 by 4 block layout.</summary>
        Roll12L = 0x14,
        Roll24L = 0x15,

        /// <summary>Sticker label sheets.</summary>
        LB18 = 0x20,
        LB36 = 0x21,
        LB45 = 0x22,
        LB60 = 0x23,
        LB110 = 0x24,

        Inch12_12 = Inch12P, Mat12 = Inch12P, Mat_12 = Inch12P, Mat12x12 = Inch12P, Sales480x480 = Inch12P,
        Inch12_24 = Inch24P, Mat24 = Inch24P, Mat_24 = Inch24P, Mat12x24 = Inch24P, Cm12x24 = Inch24P, Sales480x768 = Inch24P,
        Inch12_12_Landscape = Inch12L,
        Inch12_24_Landscape = Inch24L,
        A4 = A4P, A4_Landscape = A4L,
        Letter = LetterP, Letter_Landscape = LetterL,
        PostCard = PostCardP, PostCard_Landscape = PostCardL,
        A3 = A3P, A3_Landscape = A3L,
        Ledger = LedgerP, Ledger_Landscape = LedgerL,
        CAMA_12_OPT1 = A4P, CAMA_12_OPT2 = A4L, CAMA_12_OPT3 = LetterP, CAMA_12_OPT4 = LetterL, CAMA_12_OPT5 = PostCardP, CAMA_12_OPT6 = PostCardL,
        CAMA_24_OPT1 = A3P, CAMA_24_OPT2 = A3L, CAMA_24_OPT3 = LedgerP, CAMA_24_OPT4 = LedgerL,
        Rollfeeder = RollFeederP, Roll = RollFeederP, CanvasRollFeeder600 = RollFeederP, TopToBottomSizeRatio = RollFeederP, Cama480x768 = RollFeederP,
        Rollfeeder_Landscape = RollFeederL, RollLandscape = RollFeederL, CanvasRollFeeder305 = RollFeederL, LeftToRightSizeRatio = RollFeederL, Cama480x1200 = RollFeederL,
        LargeTiling = Tiling, TilingLarge = Tiling, Mat700_500 = Tiling, Cama480x675 = Tiling,
        Mat280_390 = Free, BottomToTopSizeRatio = Free, Cama480x480 = Free, Mat2_12 = Free,
        Mat704_512 = ImageTraceMat, RightToLeftSizeRatio = ImageTraceMat, Text360x810 = ImageTraceMat, Mat2_24 = ImageTraceMat,
    }
}
