/*
 * Stroke patterns for drawn lines; the solid Line is value 0 and the default, and seven dashed
 * variants follow it.
 */
namespace RenveLor.Core.Services
{
    /// <summary>
    /// 선의 패턴.
    /// </summary>
    public enum LinePattern
    {
        Line,
        DashedLine1_1,
        DashedLine1_3,
        DashedLine3_1,
        DashedLine3_3,
        DashedLine3_6,
        DashedLine3_9,
        DashedLine9_3
    }
}
