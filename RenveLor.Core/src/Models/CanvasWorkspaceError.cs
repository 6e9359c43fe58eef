/*
 * Each error source enters through a GetError overload picked by the compile-time type of its enum
 * argument, and the ErrorCode it returns is then turned into text by GetMessage or by
 * GetTilingMessage, which handles eight codes itself and passes the rest to GetMessage.
 * ConcatErrors and ConcatTilingErrors apply those lookups to a sequence of codes and join the
 * texts. Callers can therefore collect codes from several sources first and format them once. The
 * class is static with no fields, so a result depends only on its argument and the strings class,
 * and the methods can be called in any order. Unmapped inputs end differently per overload:
 * Unknown for rhinestone, combiner and warning values, E10005 for export errors and E00011 for
 * canvas results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveLor.Core.Utils;
using RenveLor.Resources.Strings;
using ScanCanvas.Figure;
using ScanCanvas.Fcmx;

namespace RenveLor.Core.Models
{
    using Resources = RenveLor.Resources.Strings.Resources;
    /// <summary>
    /// Converts error values from several sources (free-form rhinestone, combiner, export, canvas
    /// results) into the app's ErrorCode, and ErrorCode into localized message text.
    /// </summary>
    public static class CanvasWorkspaceError
    {
        /// <summary>
        /// エラー内容の取得
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string GetMessage(ErrorCode code)
        {
            // Each case returns the resource string named after the same code. An ErrorCode member
            // with no case here falls to default and yields an empty message, so new codes need a
            // case added.
            switch (code)
            {
                // C# forbids falling from one case into the next, so each block ends in its own
                // return. Every label is a distinct constant, so the order of the cases has no
                // effect on which text is chosen.
                case ErrorCode.E00001:
                    {
                        // The Resources alias declared inside the namespace is found before the
                        // enclosing RenveLor.Resources namespace, so this name binds to the
                        // strings class. Without the alias, lookup from RenveLor.Core.Models would
                        // reach that namespace first, and the member access would not compile.
                        return Resources.MESSAGE_BODY_E00001;
                    }
                case ErrorCode.E00002:
                    {
                        return Resources.MESSAGE_BODY_E00002;
                    }
                case ErrorCode.E00003:
                    {
                        return Resources.MESSAGE_BODY_E00003;
                    }
                case ErrorCode.E00004:
                    {
                        return Resources.MESSAGE_BODY_E00004;
                    }
                case ErrorCode.E00005:
                    {
                        return Resources.MESSAGE_BODY_E00005;
                    }
                case ErrorCode.E00006:
                    {
                        return Resources.MESSAGE_BODY_E00006;
                    }
                case ErrorCode.E00007:
                    {
                        return Resources.MESSAGE_BODY_E00007;
                    }
                case ErrorCode.E00008:
                    {
                        return Resources.MESSAGE_BODY_E00008;
                    }
                case ErrorCode.E00009:
                    {
                        return Resources.MESSAGE_BODY_E00009;
                    }
                case ErrorCode.E00010:
                    {
                        return Resources.MESSAGE_BODY_E00010;
                    }
                // E00011 is also the fallback of the CanvasResult overload of GetError, so any
                // canvas result not listed there shows this text.
                case ErrorCode.E00011:
                    {
                        return Resources.MESSAGE_BODY_E00011;
                    }
                case ErrorCode.E00012:
                    {
                        return Resources.MESSAGE_BODY_E00012;
                    }
                case ErrorCode.E00013:
                    {
                        return Resources.MESSAGE_BODY_E00013;
                    }
                // E01001 and the codes up to E01006, other than E01004, are what the CanvasResult
                // mapping produces. Tracing E003_EXPIRED: GetError returns E01002, and GetMessage
                // returns MESSAGE_BODY_E01002 from the case below this one.
                case ErrorCode.E01001:
                    {
                        return Resources.MESSAGE_BODY_E01001;
                    }
                case ErrorCode.E01002:
                    {
                        return Resources.MESSAGE_BODY_E01002;
                    }
                case ErrorCode.E01003:
                    {
                        return Resources.MESSAGE_BODY_E01003;
                    }
                case ErrorCode.E01004:
                    {
                        // E01004 has no resource text and yields an empty string. When joined by
                        // ConcatErrors it leaves only an empty line, which Trim removes only at
                        // the start or end of the result.
                        return "";
                    }
                // E01005 and E01006 are reached from E023_SCANDATA_NOT_EXIST and
                // E024_CACHEDATA_NOT_EXIST respectively. Neither has a tiling case, so both
                // screens show the same text for them.
                case ErrorCode.E01005:
                    {
                        return Resources.MESSAGE_BODY_E01005;
                    }
                case ErrorCode.E01006:
                    {
                        return Resources.MESSAGE_BODY_E01006;
                    }
                case ErrorCode.E01012:
                    {
                        return Resources.MESSAGE_BODY_E01012;
                    }
                case ErrorCode.E01040:
                    {
                        return Resources.MESSAGE_BODY_E01040;
                    }
                case ErrorCode.E01041:
                    {
                        return Resources.MESSAGE_BODY_E01041;
                    }
                case ErrorCode.E01042:
                    {
                        return Resources.MESSAGE_BODY_E01042;
                    }
                case ErrorCode.E01043:
                    {
                        return Resources.MESSAGE_BODY_E01043;
                    }
                case ErrorCode.E01044:
                    {
                        return Resources.MESSAGE_BODY_E01044;
                    }
                case ErrorCode.E01045:
                    {
                        return Resources.MESSAGE_BODY_E01045;
                    }
                case ErrorCode.E01140:
                    {
                        return Resources.MESSAGE_BODY_E01140;
                    }
                case ErrorCode.E01141:
                    {
                        return Resources.MESSAGE_BODY_E01141;
                    }
                case ErrorCode.E01142:
                    {
                        return Resources.MESSAGE_BODY_E01142;
                    }
                case ErrorCode.E01143:
                    {
                        return Resources.MESSAGE_BODY_E01143;
                    }
                case ErrorCode.E01144:
                    {
                        return Resources.MESSAGE_BODY_E01144;
                    }
                case ErrorCode.E01145:
                    {
                        return Resources.MESSAGE_BODY_E01145;
                    }
                case ErrorCode.E02001:
                    {
                        return Resources.MESSAGE_BODY_E02001;
                    }
                case ErrorCode.E02002:
                    {
                        return Resources.MESSAGE_BODY_E02002;
                    }
                case ErrorCode.E02003:
                    {
                        return Resources.MESSAGE_BODY_E02003;
                    }
                case ErrorCode.E02004:
                    {
                        return Resources.MESSAGE_BODY_E02004;
                    }
                case ErrorCode.E02005:
                    {
                        return Resources.MESSAGE_BODY_E02005;
                    }
                case ErrorCode.E02006:
                    {
                        return Resources.MESSAGE_BODY_E02006;
                    }
                case ErrorCode.E03001:
                    {
                        return Resources.MESSAGE_BODY_E03001;
                    }
                case ErrorCode.E03002:
                    {
                        return Resources.MESSAGE_BODY_E03002;
                    }
                case ErrorCode.E03003:
                    {
                        return Resources.MESSAGE_BODY_E03003;
                    }
                case ErrorCode.E03004:
                    {
                        return Resources.MESSAGE_BODY_E03004;
                    }
                case ErrorCode.E03005:
                    {
                        return Resources.MESSAGE_BODY_E03005;
                    }
                case ErrorCode.E03006:
                    {
                        return Resources.MESSAGE_BODY_E03006;
                    }
                // E10001 to E10004 are the targets of export errors ErrS01 to ErrS04. On the
                // tiling screen E10001, E10003 and E10004 are replaced by their tiling wording,
                // while E10002 keeps this normal text.
                case ErrorCode.E10001:
                    {
                        return Resources.MESSAGE_BODY_E10001;
                    }
                case ErrorCode.E10002:
                    {
                        return Resources.MESSAGE_BODY_E10002;
                    }
                case ErrorCode.E10003:
                    {
                        return Resources.MESSAGE_BODY_E10003;
                    }
                case ErrorCode.E10004:
                    {
                        return Resources.MESSAGE_BODY_E10004;
                    }
                // E10005 is what the export-error mapping returns for every value other than
                // ErrS01 to ErrS05, and GetTilingMessage swaps it for its own tiling text.
                case ErrorCode.E10005:
                    {
                        return Resources.MESSAGE_BODY_E10005;
                    }
                case ErrorCode.E10006:
                    {
                        return Resources.MESSAGE_BODY_E10006;
                    }
                case ErrorCode.E10007:
                    {
                        return Resources.MESSAGE_BODY_E10007;
                    }
                case ErrorCode.E10008:
                    {
                        return Resources.MESSAGE_BODY_E10008;
                    }
                // No GetError overload in this class returns E10009, yet GetTilingMessage gives it
                // a tiling-specific text, so any caller passing it gets different wording on each
                // screen.
                case ErrorCode.E10009:
                    {
                        return Resources.MESSAGE_BODY_E10009;
                    }
                case ErrorCode.E10010:
                    {
                        return Resources.MESSAGE_BODY_E10010;
                    }
                case ErrorCode.E10011:
                    {
                        return Resources.MESSAGE_BODY_E10011;
                    }
                case ErrorCode.E10012:
                    {
                        return Resources.MESSAGE_BODY_E10012;
                    }
                case ErrorCode.E10100:
                    {
                        return Resources.MESSAGE_BODY_E10100;
                    }
                case ErrorCode.E10101:
                    {
                        return Resources.MESSAGE_BODY_E10101;
                    }
                case ErrorCode.E10102:
                    {
                        return Resources.MESSAGE_BODY_E10102;
                    }
                case ErrorCode.E10103:
                    {
                        return Resources.MESSAGE_BODY_E10103;
                    }
                case ErrorCode.E10104:
                    {
                        return Resources.MESSAGE_BODY_E10104;
                    }
                case ErrorCode.E10105:
                    {
                        return Resources.MESSAGE_BODY_E10105;
                    }
                case ErrorCode.E10110:
                    {
                        return Resources.MESSAGE_BODY_E10110;
                    }
                case ErrorCode.E11001:
                    {
                        return Resources.MESSAGE_BODY_E11001;
                    }
                case ErrorCode.E11002:
                    {
                        return Resources.MESSAGE_BODY_E11002;
                    }
                case ErrorCode.E11003:
                    {
                        return Resources.MESSAGE_BODY_E11003;
                    }
                case ErrorCode.E11005:
                    {
                        return Resources.MESSAGE_BODY_E11005;
                    }
                case ErrorCode.E11006:
                    {
                        return Resources.MESSAGE_BODY_E11006;
                    }
                case ErrorCode.E11008:
                    {
                        return Resources.MESSAGE_BODY_E11008;
                    }
                case ErrorCode.E11009:
                    {
                        return Resources.MESSAGE_BODY_E11009;
                    }
                case ErrorCode.E11010:
                    {
                        return Resources.MESSAGE_BODY_E11010;
                    }
                case ErrorCode.E11011:
                    {
                        return Resources.MESSAGE_BODY_E11011;
                    }
                case ErrorCode.E11012:
                    {
                        return Resources.MESSAGE_BODY_E11012;
                    }
                case ErrorCode.E12001:
                    {
                        return Resources.MESSAGE_BODY_E12001;
                    }
                case ErrorCode.E12002:
                    {
                        return Resources.MESSAGE_BODY_E12002;
                    }
                case ErrorCode.E12003:
                    {
                        return Resources.MESSAGE_BODY_E12003;
                    }
                case ErrorCode.E12004:
                    {
                        return Resources.MESSAGE_BODY_E12004;
                    }
                case ErrorCode.E12006:
                    {
                        return Resources.MESSAGE_BODY_E12006;
                    }
                case ErrorCode.E12007:
                    {
                        return Resources.MESSAGE_BODY_E12007;
                    }
                case ErrorCode.E12008:
                    {
                        return Resources.MESSAGE_BODY_E12008;
                    }
                case ErrorCode.E90001:
                    {
                        return Resources.MESSAGE_BODY_E90001;
                    }
                case ErrorCode.E90002:
                    {
                        return Resources.MESSAGE_BODY_E90002;
                    }
                case ErrorCode.E90003:
                    {
                        return Resources.MESSAGE_BODY_E90003;
                    }
                case ErrorCode.E90004:
                    {
                        return Resources.MESSAGE_BODY_E90004;
                    }
                case ErrorCode.E91001:
                    {
                        return Resources.MESSAGE_BODY_E91001;
                    }
                case ErrorCode.E91002:
                    {
                        return Resources.MESSAGE_BODY_E91002;
                    }
                case ErrorCode.E91003:
                    {
                        return Resources.MESSAGE_BODY_E91003;
                    }
                // E92001, E92002 and E92003 are what the combiner mapping produces from ErrS07,
                // from ErrS12, and from ErrS22 or ErrC01. Only the first two have tiling wording,
                // so E92003 reads the same on both screens.
                case ErrorCode.E92001:
                    {
                        return Resources.MESSAGE_BODY_E92001;
                    }
                case ErrorCode.E92002:
                    {
                        return Resources.MESSAGE_BODY_E92002;
                    }
                case ErrorCode.E92003:
                    {
                        return Resources.MESSAGE_BODY_E92003;
                    }
                case ErrorCode.E93001:
                    {
                        return Resources.MESSAGE_BODY_E93001;
                    }
                case ErrorCode.E93003:
                    {
                        return Resources.MESSAGE_BODY_E93003;
                    }
                // E94001 to E94004 come from the rhinestone mapping for ErrS05, ErrS07, ErrS23 and
                // ErrS99, in that order. E94005 has a case here, but no GetError overload in this
                // class returns it.
                case ErrorCode.E94001:
                    {
                        return Resources.MESSAGE_BODY_E94001;
                    }
                case ErrorCode.E94002:
                    {
                        return Resources.MESSAGE_BODY_E94002;
                    }
                case ErrorCode.E94003:
                    {
                        return Resources.MESSAGE_BODY_E94003;
                    }
                case ErrorCode.E94004:
                    {
                        return Resources.MESSAGE_BODY_E94004;
                    }
                case ErrorCode.E94005:
                    {
                        return Resources.MESSAGE_BODY_E94005;
                    }
                case ErrorCode.E95001:
                    {
                        return Resources.MESSAGE_BODY_E95001;
                    }
                case ErrorCode.E95002:
                    {
                        return Resources.MESSAGE_BODY_E95002;
                    }
                // E95003 is what export error ErrS05 maps to. It has no tiling case, so that
                // export failure shows this same text on both screens.
                case ErrorCode.E95003:
                    {
                        return Resources.MESSAGE_BODY_E95003;
                    }
                case ErrorCode.E96001:
                    {
                        return Resources.MESSAGE_BODY_E96001;
                    }
                case ErrorCode.E96002:
                    {
                        return Resources.MESSAGE_BODY_E96002;
                    }
                case ErrorCode.E99901:
                    {
                        return Resources.MESSAGE_BODY_E99901;
                    }
                case ErrorCode.E99902:
                    {
                        return Resources.MESSAGE_BODY_E99902;
                    }
                case ErrorCode.N00001:
                    {
                        return Resources.MESSAGE_BODY_N00001;
                    }
                // N10001 to N10004 come from export warnings WarS01 to WarS04. Only N10003 has a
                // tiling case, so it is the only one of these warnings whose wording changes on
                // the tiling screen.
                case ErrorCode.N10001:
                    {
                        return Resources.MESSAGE_BODY_N10001;
                    }
                case ErrorCode.N10002:
                    {
                        return Resources.MESSAGE_BODY_N10002;
                    }
                case ErrorCode.N10003:
                    {
                        return Resources.MESSAGE_BODY_N10003;
                    }
                case ErrorCode.N10004:
                    {
                        return Resources.MESSAGE_BODY_N10004;
                    }
                case ErrorCode.N10100:
                    {
                        return Resources.MESSAGE_BODY_N10100;
                    }
                case ErrorCode.N10105:
                    {
                        return Resources.MESSAGE_BODY_N10105;
                    }
                case ErrorCode.N11001:
                    {
                        return Resources.MESSAGE_BODY_N11001;
                    }
                case ErrorCode.N11002:
                    {
                        return Resources.MESSAGE_BODY_N11002;
                    }
                case ErrorCode.N11003:
                    {
                        return Resources.MESSAGE_BODY_N11003;
                    }
                case ErrorCode.N12001:
                    {
                        return Resources.MESSAGE_BODY_N12001;
                    }
                case ErrorCode.N93001:
                    {
                        return Resources.MESSAGE_BODY_N93001;
                    }
                case ErrorCode.W0016:
                    {
                        return Resources.MESSAGE_BODY_W0016;
                    }
                case ErrorCode.W0017:
                    {
                        return Resources.MESSAGE_BODY_W0017;
                    }
                // Unknown and any unlisted code return an empty string rather than null, so
                // callers can join results without null checks.
                case ErrorCode.Unknown:
                    {
                        return "";
                    }
                // An integer cast to ErrorCode that matches no named member also ends here,
                // because a C# enum variable can hold any value of its underlying type.
                default:
                    {
                        return "";
                    }
            }
        }
        /// <summary>
        /// タイリング画面用のエラー内容の取得
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string GetTilingMessage(ErrorCode code)
        {
            // Only these eight codes have wording specific to the tiling screen. Every other code
            // falls through to GetMessage, so the tiling screen shows the normal text for it.
            switch (code)
            {
                // Each tiling case reads a resource named after the code with a _TILING suffix.
                // The cases are matched by value, so it does not matter that their order differs
                // from GetMessage.
                case ErrorCode.N10003:
                    {
                        return Resources.MESSAGE_BODY_N10003_TILING;
                    }
                // Trace: export error ErrS01 maps to E10001. For the same input, ConcatErrors
                // shows MESSAGE_BODY_E10001 and ConcatTilingErrors shows
                // MESSAGE_BODY_E10001_TILING.
                case ErrorCode.E10001:
                    {
                        return Resources.MESSAGE_BODY_E10001_TILING;
                    }
                // E92001 and E92002 are what the combiner mapping returns for its ErrS07 and
                // ErrS12, so those two combiner errors read differently on the tiling screen.
                case ErrorCode.E92001:
                    {
                        return Resources.MESSAGE_BODY_E92001_TILING;
                    }
                case ErrorCode.E92002:
                    {
                        return Resources.MESSAGE_BODY_E92002_TILING;
                    }
                // Together, E10003, E10004 and E10005 cover export errors ErrS03, ErrS04 and every
                // unlisted export error, because the export mapping falls back to E10005.
                case ErrorCode.E10003:
                    {
                        return Resources.MESSAGE_BODY_E10003_TILING;
                    }
                case ErrorCode.E10004:
                    {
                        return Resources.MESSAGE_BODY_E10004_TILING;
                    }
                case ErrorCode.E10005:
                    {
                        return Resources.MESSAGE_BODY_E10005_TILING;
                    }
                case ErrorCode.E10009:
                    {
                        return Resources.MESSAGE_BODY_E10009_TILING;
                    }
                default:
                    {
                        // The fallback keeps both methods consistent: a code added only to
                        // GetMessage also appears on the tiling screen.
                        return CanvasWorkspaceError.GetMessage(code);
                    }
            }
        }
        /// <summary>
        /// パラメータエラー時のエラー内容を取得
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        public static ErrorCode GetError(FreeFormRhinestoneError error)
        {
            // Only E94001–E94004 are mapped. Any other value becomes Unknown, whose message is
            // empty.
            switch (error)
            {
                // Trace: ErrS05 gives E94001, and GetMessage(E94001) returns MESSAGE_BODY_E94001.
                // No E94 code has a tiling case, so rhinestone errors read the same on both
                // screens.
                case FreeFormRhinestoneError.ErrS05:
                    {
                        return ErrorCode.E94001;
                    }
                // This ErrS07 belongs to FreeFormRhinestoneError and maps to E94002. The
                // combiner's ErrS07 is a member of a different enum and maps to E92001 in the next
                // overload.
                case FreeFormRhinestoneError.ErrS07:
                    {
                        return ErrorCode.E94002;
                    }
                case FreeFormRhinestoneError.ErrS23:
                    {
                        return ErrorCode.E94003;
                    }
                case FreeFormRhinestoneError.ErrS99:
                    {
                        return ErrorCode.E94004;
                    }
                default:
                    {
                        return ErrorCode.Unknown;
                    }
            }
        }
        /// <summary>
        /// パラメータエラー時のエラー内容を取得
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        public static ErrorCode GetError(FreeFormCombinerError error)
        {
            // C# chooses among the GetError overloads by the compile-time type of the argument, so
            // a FreeFormCombinerError value always lands in this switch.
            switch (error)
            {
                case FreeFormCombinerError.ErrS07:
                    {
                        return ErrorCode.E92001;
                    }
                case FreeFormCombinerError.ErrS12:
                    {
                        return ErrorCode.E92002;
                    }
                // ErrS22 and ErrC01 both yield E92003, so a caller cannot tell them apart from the
                // returned code alone.
                case FreeFormCombinerError.ErrS22:
                    {
                        return ErrorCode.E92003;
                    }
                // The combiner's E92004 has no ErrorCode of its own and is reported as E92003, so
                // both show the same message.
                case FreeFormCombinerError.ErrC01:
                    {
                        return ErrorCode.E92003;
                    }
                // Unknown marks an unmapped combiner error. Because its message is empty, a caller
                // can detect this case by comparing the result with ErrorCode.Unknown rather than
                // by looking at the text.
                default:
                    {
                        return ErrorCode.Unknown;
                    }
            }
        }
        /// <summary>
        /// パラメータエラー時のエラー内容を取得
        /// </summary>
        /// <param name="warning"></param>
        /// <returns></returns>
        public static ErrorCode GetError(FcmExportReturnValue.WarningCode warning)
        {
            // Export warnings and export errors are separate nested enums of FcmExportReturnValue,
            // so this overload and the next one do not conflict even though both take an export
            // value.
            switch (warning)
            {
                case FcmExportReturnValue.WarningCode.WarS01:
                    {
                        return ErrorCode.N10001;
                    }
                case FcmExportReturnValue.WarningCode.WarS02:
                    {
                        return ErrorCode.N10002;
                    }
                // WarS03 becomes N10003, which has tiling wording. Through ConcatTilingErrors this
                // warning shows MESSAGE_BODY_N10003_TILING instead of MESSAGE_BODY_N10003.
                case FcmExportReturnValue.WarningCode.WarS03:
                    {
                        return ErrorCode.N10003;
                    }
                case FcmExportReturnValue.WarningCode.WarS04:
                    {
                        return ErrorCode.N10004;
                    }
                // Warnings N10005 and N10006 map to Unknown, so GetMessage produces no text for
                // them.
                case FcmExportReturnValue.WarningCode.WarS05:
                    {
                        return ErrorCode.Unknown;
                    }
                case FcmExportReturnValue.WarningCode.WarS06:
                    {
                        return ErrorCode.Unknown;
                    }
                // The default gives the same result as WarS05 and WarS06, so any warning value
                // outside WarS01 to WarS04 produces Unknown.
                default:
                    {
                        return ErrorCode.Unknown;
                    }
            }
        }
        /// <summary>
        /// パラメータエラー時のエラー内容を取得
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        public static ErrorCode GetError(FcmExportReturnValue.ErrorCode error)
        {
            // Unlike the other mappings, the fallback here is a real code (E10005), not Unknown.
            // An unlisted export error therefore still produces a message.
            switch (error)
            {
                case FcmExportReturnValue.ErrorCode.ErrS01:
                    {
                        return ErrorCode.E10001;
                    }
                case FcmExportReturnValue.ErrorCode.ErrS02:
                    {
                        return ErrorCode.E10002;
                    }
                // ErrS03 and ErrS04 land on E10003 and E10004, which both have tiling wording.
                // These export errors therefore read differently on the tiling screen than in
                // ConcatErrors.
                case FcmExportReturnValue.ErrorCode.ErrS03:
                    {
                        return ErrorCode.E10003;
                    }
                case FcmExportReturnValue.ErrorCode.ErrS04:
                    {
                        return ErrorCode.E10004;
                    }
                // The export's E10005 maps to E95003, not to the ErrorCode of the same name. The
                // app's E10005 is reached only through the default branch.
                case FcmExportReturnValue.ErrorCode.ErrS05:
                    {
                        return ErrorCode.E95003;
                    }
                // Because this default is a concrete code, this overload never returns Unknown.
                default:
                    {
                        return ErrorCode.E10005;
                    }
            }
        }
        /// <summary>
        /// Extension method on CanvasResult that groups several results under one code. Wrong code,
        /// expired and already-logged-out share E01002. Header, parameter and invalid-file errors
        /// share E01003. Every unlisted result becomes E00011.
        /// </summary>
        public static ErrorCode GetError(this CanvasResult error)
        {
            // The this modifier lets the method be called as result.GetError() on any
            // CanvasResult, in addition to the static call form that the other overloads use.
            switch (error)
            {
                case CanvasResult.E001_AUTH:
                    {
                        return ErrorCode.E01001;
                    }
                // Stacked case labels with no statements between them share the block that
                // follows, so all three values reach the same return.
                case CanvasResult.E002_WRONG_CODE:
                case CanvasResult.E003_EXPIRED:
                case CanvasResult.E004_ALREADY_LOGOUT:
                    {
                        return ErrorCode.E01002;
                    }
                case CanvasResult.E011_REQUEST_HEADER:
                case CanvasResult.E012_REQUEST_PARAMETER:
                case CanvasResult.E021_INVALID_FILE:
                    {
                        return ErrorCode.E01003;
                    }
                // Trace: E023_SCANDATA_NOT_EXIST gives E01005, and GetMessage then returns
                // MESSAGE_BODY_E01005.
                case CanvasResult.E023_SCANDATA_NOT_EXIST:
                    {
                        return ErrorCode.E01005;
                    }
                case CanvasResult.E024_CACHEDATA_NOT_EXIST:
                    {
                        return ErrorCode.E01006;
                    }
                // Since this default is E00011 rather than Unknown, this overload never returns
                // Unknown.
                default:
                    {
                        return ErrorCode.E00011;
                    }
            }
        }
        /// <summary>
        /// エラーメッセージの連結
        /// </summary>
        /// <param name="errors"></param>
        /// <returns></returns>
        public static string ConcatErrors(IEnumerable<ErrorCode> errors)
        {
            // Messages are joined one per line in input order, and duplicates are kept. Empty
            // messages leave blank lines between entries, and Trim removes only the outer ones.
            // For example, [E01004, E00001] joins to a newline followed by the E00001 text, and
            // trims to that text alone. Empty input gives "".
            var list = errors.Select(err => GetMessage(err));
            // Environment.NewLine is a carriage return plus line feed on Windows and a line feed
            // alone elsewhere, so the separator differs by platform. Trim strips all whitespace at
            // both ends, including any leading space in the first message or trailing space in the
            // last. Select defers each GetMessage call until Join enumerates the sequence, and a
            // null errors argument makes Select throw ArgumentNullException.
            return string.Join(Environment.NewLine, list).Trim();
        }
        /// <summary>
        /// タイリング画面用の連結したエラーメッセージの取得
        /// </summary>
        /// <param name="errors"></param>
        /// <returns></returns>
        public static string ConcatTilingErrors(IEnumerable<ErrorCode> errors)
        {
            // Same joining rules as ConcatErrors, but each code uses its tiling wording where one
            // exists.
            var list = errors.Select(err => GetTilingMessage(err));
            // Trace: [E10002, N10003] gives the normal E10002 text, a line break, and then the
            // N10003 tiling text, because only N10003 has a tiling case.
            return string.Join(Environment.NewLine, list).Trim();
        }
    }
}
