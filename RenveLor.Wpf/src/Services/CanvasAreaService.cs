/*
 * Supplies canvas configuration to core code. It maps each CanvasMatType to the path of a XAML mat
 * resource under Resources/Mat/, and returns a fixed modifier-key combination.
 */
using RenveLor.Core.Services;
using ScanCanvas;
using ScanCanvas.InputDevices;

namespace RenveLor.Wpf.Services
{
    class CanvasAreaService : ICanvasAreaService
    {
        public string GetCanvasMatImageName(CanvasMatType type)
        {
            string RESOURCE_PATH = "Resources/Mat/";

            // Several mat types share one file. For example, Cama480x675 falls through to the
            // Text360x810 case and yields "Resources/Mat/Mat2.xaml", while Sales480x480 and every
            // CAMA_12 option yield Mat_12.xaml.
            switch (type)
            {
                case CanvasMatType.Sales480x480:        return RESOURCE_PATH + "Mat_12.xaml";
                case CanvasMatType.Sales480x768:        return RESOURCE_PATH + "Mat_24.xaml";
                case CanvasMatType.Cama480x480:
                case CanvasMatType.Cama480x675:
                case CanvasMatType.Cama480x768:
                case CanvasMatType.Cama480x1200:
                case CanvasMatType.Text360x810:         return RESOURCE_PATH + "Mat2.xaml";
                case CanvasMatType.CAMA_12_OPT1:
                case CanvasMatType.CAMA_12_OPT2:
                case CanvasMatType.CAMA_12_OPT3:
                case CanvasMatType.CAMA_12_OPT4:
                case CanvasMatType.CAMA_12_OPT5:
                case CanvasMatType.CAMA_12_OPT6:        return RESOURCE_PATH + "Mat_12.xaml";
                case CanvasMatType.CAMA_24_OPT1:
                case CanvasMatType.CAMA_24_OPT2:
                case CanvasMatType.CAMA_24_OPT3:
                case CanvasMatType.CAMA_24_OPT4:        return RESOURCE_PATH + "Mat_24.xaml";
                // Any type not listed here, including values added to the enum later, falls back
                // to the 12 mat instead of failing.
                default:                                return RESOURCE_PATH + "Mat_12.xaml";
            }
        }

        public ModifierKeyCombination GetModifierKeyCombination()
        {
            // Each call builds a new instance with only the second of the four flags set.
            return new ModifierKeyCombination(false, true, false, false);
        }

    }
}
