/*
 * Batch-converts a downloaded zip of SVG files into FCM files and zips the results to a path the
 * user chooses. The work happens in a fixed temporary folder that is wiped before and after each
 * run. Each SVG is loaded into one shared, lazily created canvas manager that is reset per file,
 * converted, and written to an output subfolder. Conversion runs on the main thread, and only
 * after it finishes is the caller asked for a save path.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;
using System.Threading.Tasks;
using MvvmCross;
using RenveLor.Core.Services;
using ScanCanvas;
using ScanCanvas.Figure;
using ScanCanvas.Fcmx;
using MvvmCross.Base;



namespace RenveLor.Core.Models
{
    public static class WebSvgToFcmConverter
    {
        private static IManager _manager;
        /// <summary>
        /// Created on first use and reused for every conversion. Each conversion starts with
        /// CreateNew so the previous file's drawing is cleared.
        /// </summary>
        private static IManager Manager
        {
            get
            {
                return _manager ?? (_manager = CDI.Resolve<ISvgToFcmService>().CreateManager());
            }
        }


        /// <summary>
        /// Returns ReturnValue.True even when the user gives no save path. Any exception from
        /// extraction, dispatch, the save prompt or zipping returns ErrorCode.E10009 instead.
        /// </summary>
        public static async Task<ReturnValue> ConvertZipSvgToFcm(string downloadPath, Func<Task<string>> getSaveFilePath)
        {
            string tempFolder = Path.Combine(Path.GetTempPath(), "CanvasWorkspaceDownloadTemp");
            // Leftovers from an earlier run are cleared because ExtractToDirectory throws when a
            // file it would write already exists.
            if (Directory.Exists(tempFolder))
            {
                Directory.Delete(tempFolder, true);
            }

            try
            {
                string resultFolder;

                // 압축 해제
                ZipFile.ExtractToDirectory(downloadPath, tempFolder);

                resultFolder = Path.Combine(tempFolder, "output");
                Directory.CreateDirectory(resultFolder);        // 결과물 폴더를 생성해준다, 

                // Conversion runs on the main thread, where the canvas manager is used, and is
                // awaited before the save prompt.
                await Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() =>
                {
                    var dir = new DirectoryInfo(tempFolder);

                    // EnumerateFiles lists only files directly in the temp folder, so the output
                    // subfolder and any folders extracted from the zip are skipped.
                    foreach (var file in dir.EnumerateFiles())
                    {
                        ConvertSvgToFcm(file.FullName, resultFolder);
                    }
                }, true);

                string userFilePath = await getSaveFilePath();
                // A null or empty path means the user gave none, and in that case no zip is
                // written.
                if (!string.IsNullOrEmpty(userFilePath))
                {
                    ZipFile.CreateFromDirectory(resultFolder, userFilePath);
                }


                return ReturnValue.True;
            }
            catch (Exception)
            {
                return ErrorCode.E10009;
            }
            finally
            {
                // This runs on success and failure alike, so no extracted or converted files
                // remain afterwards.
                if (Directory.Exists(tempFolder))
                {
                    Directory.Delete(tempFolder, true);
                }
            }
        }

        /// <summary>
        /// Errors for one file are swallowed so the remaining files still convert. A file that
        /// fails simply has no output.
        /// </summary>
        private static void ConvertSvgToFcm(string filePath, string outputFolder)
        {
            try
            {
                Manager.CreateNew("");
                // The load result is not checked, so whatever the manager holds afterwards is
                // written out.
                LoadFromSVGFileData(Manager, File.ReadAllText(filePath));    // SVG 파일을 읽어들인다. 

                // 입력된 FCM 파일 형식으로 저장한다. 
                var fcmFile = new FcmxFile(Manager);
                var data = fcmFile.ToFcm(machineVer: 100);

                // For example, "star.svg" becomes "star.fcm" in the output folder.
                string fileName = Path.GetFileNameWithoutExtension(filePath) + ".fcm";
                File.WriteAllBytes(Path.Combine(outputFolder, fileName), data.Data);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Flattens the first top-level g element by replacing it with its children. It then gives
        /// every path lacking fcm-line-type, nested paths included, the value "3"; existing values
        /// are kept.
        /// </summary>
        private static string SvgDataFromWeb(string svg)
        {
            var xml = XDocument.Parse(svg);
            XNamespace ns = xml.Root.Name.Namespace;
            var group = xml.Root.Element(ns + "g");
            group?.ReplaceWith(group.Nodes());

            foreach (var path in xml.Descendants(ns + "path"))
            {
                if (path.Attribute("fcm-line-type") == null)
                {
                    path.SetAttributeValue("fcm-line-type", "3");
                }
            }
            return xml.ToString();
        }

        private static bool LoadFromSVGFileData(IManager manager, string content)
        {
            bool success = true;
            // Empty content fails before any parsing.
            if (string.IsNullOrEmpty(content))
            {
                return false;
            }
            content = SvgDataFromWeb(content);

            SvgBuildResult svgBuildResult = FreeFormBuilder.BuildFromSvg(manager, content, true, false);

            IFreeForm[] freeForms = svgBuildResult.FreeForms;
            if (freeForms == null || freeForms.Length == 0)
            {
                return false;
            }

            // Objects are added before the error check, so content lands on the canvas even when
            // the result is reported as a failure.
            AddSVGToCanvasWorkarea(manager, svgBuildResult.ScanCanvasObjects);

            // NotSupported, OutOfCanvasAreaBounds and Zero count as failure. LowRecoveryDensity,
            // Success and any other value count as success.
            switch (svgBuildResult.Error)
            {
                case SvgBuildResult.SvgBuildError.NotSupported:
                case SvgBuildResult.SvgBuildError.OutOfCanvasAreaBounds:
                case SvgBuildResult.SvgBuildError.Zero:
                    success = false;
                    break;
                case SvgBuildResult.SvgBuildError.LowRecoveryDensity:
                case SvgBuildResult.SvgBuildError.Success:
                default:
                    break;
            }

            return success;

        }

        /// <summary>
        /// Each object is tested separately as a free form and as a group. Free forms go into the
        /// current edit group at offset 0,0. Groups go into the edit group or, when there is none,
        /// into the selected layer.
        /// </summary>
        private static void AddSVGToCanvasWorkarea(IManager manager, IScanCanvasObject[] scanCanvasObjects)
        {
            var newEditGroup = manager.EditModeManager.EditMode.Group;
            foreach (IScanCanvasObject obj in scanCanvasObjects)
            {
                var freeForm = obj as IFreeForm;
                if (freeForm != null)
                {
                    manager.CanvasManager.AddFreeFormToWorkArea(new IFreeForm[] { freeForm }, newEditGroup, 0, 0);
                }

                var group = obj as IGroup;
                if (group != null)
                {
                    var container = (IBaseSCObjectContainer)newEditGroup ?? manager.LayerManager.Selected;
                    manager.SCObjectImpl.AddGroupToCanvas(container, group, 0, 0);
                }
            }
        }
    }
}
