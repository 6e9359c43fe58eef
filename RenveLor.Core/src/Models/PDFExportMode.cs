/*
 * What a PDF export holds: everything, or images only; All is the default.
 */
namespace RenveLor.Core.Models
{
    public enum PDFExportMode
    {
        All,
        ImageOnly
    }
}
