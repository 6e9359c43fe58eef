/*
 * Reports the outcome of an export: the produced bytes, the piece and removed-path counts, and
 * sets of error and warning codes. Success is derived from the error set, so it turns false once
 * any code is added, whether by the error constructor or by AddErrorCode. The data constructor
 * turns each nonzero count into its matching warning code, while the error constructor leaves Data
 * null.
 */
using System.Collections.Generic;

namespace ScanCanvas.Fcmx
{
    public class FcmExportReturnValue
    {
        /// <summary>
        /// Computed on every read rather than stored, so it reflects any later AddErrorCode call.
        /// </summary>
        public bool Success { get { return Errors.Count == 0; } }
        public HashSet<ErrorCode> Errors { get; } = new HashSet<ErrorCode>();
        public HashSet<WarningCode> Warnings { get; } = new HashSet<WarningCode>();

        public int PieceCount { get; }

        public int RemovePathCount { get; }

        public byte[] Data { get; }

        /// <summary>
        /// Each count matters only as zero or positive: for example invisiblePathCount 3 and
        /// outOfAreaCount 1 yield WarS01 and WarS05, and because Warnings is a set each code is
        /// held once.
        /// </summary>
        public FcmExportReturnValue(
            byte[] data,
            int pieceCount,
            int removePathCount = 0, int invisiblePathCount = 0, int lockPathCount = 0,
            int imageCount = 0, int outOfAreaCount = 0, int overlapMarkCount = 0
        )
        {
            Data = data;
            PieceCount = pieceCount;
            RemovePathCount = removePathCount;

            if (invisiblePathCount > 0)
            {
                AddWarningCode(WarningCode.WarS01);
            }

            if (lockPathCount > 0)
            {
                AddWarningCode(WarningCode.WarS02);
            }

            if (RemovePathCount > 0)
            {
                AddWarningCode(WarningCode.WarS03);
            }

            if (imageCount > 0)
            {
                AddWarningCode(WarningCode.WarS04);
            }

            if (outOfAreaCount > 0)
            {
                AddWarningCode(WarningCode.WarS05);
            }

            if (overlapMarkCount > 0)
            {
                AddWarningCode(WarningCode.WarS06);
            }
        }

        public FcmExportReturnValue(ErrorCode errorCode)
        {
            PieceCount = 0;
            RemovePathCount = 0;
            Errors.Add(errorCode);
        }

        public void AddErrorCode(ErrorCode errorCode)
        {
            Errors.Add(errorCode);
        }

        private void AddWarningCode(WarningCode warningCode)
        {
            Warnings.Add(warningCode);
        }

        public enum WarningCode
        {
            WarS01,
            WarS02,
            WarS03,
            WarS04,
            WarS05,
            WarS06,
            RectOrEllipseIsConverted
        }

        public enum ErrorCode
        {
            None,
            ErrS01,
            ErrS02,
            ErrS03,
            ErrS04,
            ErrS05,
            ErrS99
        }
    }
}
