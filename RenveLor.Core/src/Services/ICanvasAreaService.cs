using ScanCanvas;
using ScanCanvas.InputDevices;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// Canvas mat images and the modifier keys used on the canvas.
    /// </summary>
    public interface ICanvasAreaService
    {
        /// <summary>
        /// CanvasMatType에 해당하는 각 Mat에 보여질 Image의 이름을 리턴한다.
        /// </summary>
        /// <param name="type">CanvasMatType.</param>
        /// <returns></returns>
        string GetCanvasMatImageName(CanvasMatType type);

        /// <summary>
        /// Modifier key combination that applies on the current platform.
        /// </summary>
        ModifierKeyCombination GetModifierKeyCombination();
    }
}
