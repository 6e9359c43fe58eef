/*
 * Supplies an IManager from the ScanCanvas library through CreateManager.
 */
using ScanCanvas;

namespace RenveLor.Core.Services
{
    public interface ISvgToFcmService
    {
        IManager CreateManager();
    }
}
