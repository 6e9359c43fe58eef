/*
 * Holds the thumbnail for one canvas object in at most one form: an image path for groups, a
 * base64 thumbnail for image figures, or drawing path data for other free forms. UpdateThumbnail
 * recomputes it and clears the other two, and all three are null until it is first called.
 */
using static RenveLor.Core.Services.ImageResourceTypes;
using TORMENEX.Core.Model;
using RenveLor.Core.Services;
using MvvmCross;
using ScanCanvas;

namespace RenveLor.Core.Models; 
public class ThumbnailData
    {
        public string? ImageBase64 { get; private set; } = null;
        public string? ImageXaml { get; private set; } = null;
        public DrawingPath? Path { get; private set; } = null;

        private IScanCanvasObject scanCanvasObject;

        public ThumbnailData(IScanCanvasObject scanCanvasObject)
        {
            this.scanCanvasObject = scanCanvasObject;
        }

        public void UpdateThumbnail()
        {
            // The group check must come first. Objects with no free-form figure fail both IsImage
            // and IsPath and end in the last branch with everything cleared.
            if (scanCanvasObject.IsGroup())
            {
                Path = null;
                ImageXaml = CDI.Resolve<IImagePathService>().GetImagePath(Layer_Group);
                ImageBase64 = null;
            }
            else if (IsImage())
            {
                Path = null;
                ImageXaml = null;
                ImageBase64 = scanCanvasObject.AsFreeForm().Figure.Base64ThumbnailImage;
            }
            else if (IsPath())
            {
                var freeForm = scanCanvasObject.AsFreeForm();
                Path = Mvx.IoCProvider.Resolve<IPathDataService>().GetPathData(freeForm);
                ImageXaml = null;
                ImageBase64 = null;
            }
            else
            {
                Path = null;
                ImageXaml = null;
                ImageBase64 = null;
            }
        }

        private bool IsPath()
        {
            // Comparing with false rather than negating keeps a null figure from counting as a
            // path, because null == false is false.
            return scanCanvasObject?.AsFreeForm()?.Figure?.IsImage == false;
        }

        private bool IsImage()
        {
            return scanCanvasObject?.AsFreeForm()?.Figure?.IsImage == true;
        }
    }
