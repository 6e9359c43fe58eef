/*
 * Imports a user-chosen file into a canvas manager. The file is either picked through a file
 * dialog or given as a path. Both public paths pass a list of allowed file types and an
 * image-adding callback into a shared validation routine. That routine detects the file kind,
 * enforces size and support limits, and hands vector files to FcmManager or images to the
 * callback. A failure becomes an ErrorCode, shown as an error dialog tagged with an analytics
 * category, while the bool result goes back to direct callers.
 */
using RenveLor.Core.Services;
using RenveLor.Resources.Strings;
using MvvmCross;
using MvvmCross.Commands;
using ScanCanvas;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenveLor.Core.Models
{
	using Resources = RenveLor.Resources.Strings.Resources;
	public class ImportManager
	{
		private static ImportManager? instance = null;
		private IMessageDialogService messageDialogService;
		private IFileService fileService;

		/// <summary>
		/// Created on first access, and the constructor resolves its services from both containers
		/// at that moment, so they must be registered before Instance is first read.
		/// </summary>
		public static ImportManager Instance { get { return instance ?? (instance = new ImportManager()); } }

		/// <summary>
		/// 10 * 1024 * 1024 = 10,485,760 bytes; a vector file of exactly that size still passes
		/// because the check uses a strict greater-than.
		/// </summary>
		public const int MaxImportFileSize = 10 * 1024 * 1024;

		/// <summary>
		/// Image files above this size fail with E12001 rather than the E11001 used for vector
		/// files.
		/// </summary>
		public const int MaxImportImgFileSize = 10 * 1024 * 1024;

		private ImportManager()
		{
			messageDialogService = CDI.Resolve<IMessageDialogService>();
			fileService = Mvx.IoCProvider.Resolve<IFileService>();
		}

		public void SelectAndLoadFile(IManager manager)
		{
			// Offers vector formats and bitmaps alike; images are added through AddImageElement
			// with its default placement, and a null result from it counts as a failed import.
			SelectAndLoadFile(manager, new List<FileType> { FileType.Svg, FileType.Fcm, FileType.Dxf, FileType.Bmp, FileType.Gif, FileType.Jpeg, FileType.Png },
				Resources.LABEL_SELECT_EXT_FCM_SVG_IMAGE, Resources.MESSAGE_TITLE_IMPORT_FILE_SELECT, path => ManagerImplementer.AddImageElement(manager, path) != null, GoogleAnalyticsConsts.GACategory_PC_Main);
		}

		public bool ImportFile(IManager manager, string filePath)
		{
			// Same allowed types and callback as the dialog path, but the caller supplies the path
			// and gets the result back; an error dialog is still shown on failure.
			return ImportFile(filePath, manager, new List<FileType> { FileType.Svg, FileType.Fcm, FileType.Dxf, FileType.Bmp, FileType.Gif, FileType.Jpeg, FileType.Png},
				path => ManagerImplementer.AddImageElement(manager, path) != null, GoogleAnalyticsConsts.GACategory_PC_Main);
		}

		public void SelectAndLoadImage(IManager manager)
		{
			// Only bitmap types are offered, and chosen images are placed with 40 passed for both
			// position arguments in pixel units.
			int imagePos = 40;
			SelectAndLoadFile(manager, new List<FileType> { FileType.Bmp, FileType.Gif, FileType.Jpeg, FileType.Png },
				Resources.LABEL_SELECT_EXT_IMAGE, Resources.MESSAGE_TITLE_IMPORT_FILE_SELECT, path => ManagerImplementer.AddImageElement(manager, path, imagePos, imagePos, ScanCanvas.Geometry.UnitConverter.Unit.Pixel) != null, GoogleAnalyticsConsts.GACategory_PC_Sticker);
		}

		private void SelectAndLoadFile(IManager manager, List<FileType> selectableTypes, string filter, string title, Func<string, bool> addImageElement, string gaCategory)
		{
			var fileDialogService = Mvx.IoCProvider.Resolve<IFileDialogService>();
			// The import runs inside the dialog callback, so this method returns before the file
			// is loaded and gives its caller no result.
			fileDialogService.ShowSelectFileDialogAndDoForTheFile(new SelectableFile(SelectableFileSetMode.Individual, selectableTypes), false, filter, title, (List<string> selectedFilePathList) => {
				// A cancelled or empty selection ends quietly, without an error dialog.
				if (selectedFilePathList == null || selectedFilePathList.Count == 0)
				{
					return;
				}
				// Only the first selected path is imported.
				string selectedFilePath = selectedFilePathList.FirstOrDefault();
				ImportFile(selectedFilePath, manager, selectableTypes, addImageElement, gaCategory);
			});
		}

		private bool ImportFile(string selectedFilePath, IManager manager, List<FileType> selectableTypes, Func<string, bool> addImageElement, string gaCategory)
		{
			// ReturnValue converts to bool implicitly; on failure it carries the ErrorCode whose
			// value picks the message shown.
			var result = InnerImportFile(selectedFilePath, manager, selectableTypes, addImageElement);
			if (!result)
			{
				messageDialogService.ShowError(result.ErrorCode.Value, gaCategory);
			}
			return result;
		}

		private ReturnValue InnerImportFile(string selectedFilePath, IManager manager, List<FileType> selectableTypes, Func<string, bool> addImageElement)
		{
			if (string.IsNullOrEmpty(selectedFilePath))
			{
				// An empty path gets the same code as an unrecognised file type.
				return ErrorCode.E11002;
			}

			// Runs before any type detection, even for files that fail later; skipped when manager
			// is null.
			manager?.SelectionImpl.CheckSpecialGroup();

			// Vector types are tried in the order SVG, DXF, FCM, each only if the caller allowed
			// it; the first detector that matches decides the branch.
			if (selectableTypes.Contains(FileType.Svg) && fileService.IsSvgFile(selectedFilePath))
			{
				if (fileService.GetFileSize(selectedFilePath) > ImportManager.MaxImportFileSize)
				{
					// Is over max size.
					return ErrorCode.E11001;
				}

				// The loader's own ReturnValue is passed through unchanged, so its failures reach
				// the error dialog the same way.
				return FcmManager.Instance.LoadFromSVGFilePath(manager, selectedFilePath);
			}
			else if (selectableTypes.Contains(FileType.Dxf) && fileService.IsDxfFile(selectedFilePath))
			{
				if (fileService.GetFileSize(selectedFilePath) > ImportManager.MaxImportFileSize)
				{
					// Is over max size.
					return ErrorCode.E11001;
				}

				return FcmManager.Instance.LoadFromDXFFilePath(manager, selectedFilePath);
		    }
			else if (selectableTypes.Contains(FileType.Fcm) && fileService.IsFcmFile(selectedFilePath))
			{
				if (fileService.GetFileSize(selectedFilePath) > ImportManager.MaxImportFileSize)
				{
					// Is over max size.
					return ErrorCode.E11001;
				}
				return FcmManager.Instance.LoadFromFcmFilePath(manager, selectedFilePath);
			}
			else if (fileService.IsImageFile(selectedFilePath))
			{
				// Image files are recognised by IsImageFile alone, whatever selectableTypes holds,
				// and when image import is unsupported the generic E11002 is returned before the
				// size is checked.
				if (!CDI.Resolve<ISupportFunctionService>().IsImageImportSupported())
				{
					// Not supported.
					return ErrorCode.E11002;
				}
				if (fileService.GetFileSize(selectedFilePath) > ImportManager.MaxImportImgFileSize)
				{
					// Is over max size.
					return ErrorCode.E12001;
				}

				// E12002 covers both a format the image service rejects and a failure of the
				// caller's add callback.
				if (!fileService.IsImageFile(selectedFilePath) || !Mvx.IoCProvider.Resolve<IImageService>().ImageFormatChk(selectedFilePath))
				{
					return ErrorCode.E12002;
				}

				if (!addImageElement(selectedFilePath))
				{
					return ErrorCode.E12002;
				}
			}
			else
			{
				return ErrorCode.E11002;
			}

			// Reached only by the image branch after the element was added; the vector branches
			// return earlier.
			return true;
		}
	}
}
