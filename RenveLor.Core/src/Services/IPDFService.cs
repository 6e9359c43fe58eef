/*
 * Exports the content held by an IManager to a PDF file at a path and reports the outcome as a
 * ReturnValue.
 */
using ScanCanvas;

using RenveLor.Core.Models;

namespace RenveLor.Core.Services
{
    public interface IPDFService
    {
        ReturnValue ExportToPDF(string path, IManager manager, PDFExportMode mode);
    }
}
