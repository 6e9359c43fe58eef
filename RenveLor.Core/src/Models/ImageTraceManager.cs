/*
 * Turns a raster image into vector paths for the canvas in two families. NIT works from a mask
 * rectangle, a trace type and a colour count; EIT works from configuration points, a smoothing
 * level and, in some calls, mask data. Each public create method first stores the image bytes and
 * reads width, height, DPI and type into instance fields through
 * createImageTracePramfromImageData. A param-set method then copies those fields into a new
 * ShapeEngineC before the engine call. Engine failures become ImageTraceResult codes, and when the
 * engine returns an exception the inputs are logged and sent to analytics. The class has one
 * shared instance, so the image fields and ConfigPosX/ConfigPosY carry over between calls, and
 * CreateEnhanceImageTraceData reads the points left by the most recent enhance preview call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORMENEX.Core;
using TORMENEX.Core.Model;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using MvvmCross;
using ScanCanvas;
using ScanCanvas.Figure;
using ScanCanvas.Figure.UnionDivide;
using ScanCanvas.Structures;
using Strings = RenveLor.Resources.Strings;

namespace RenveLor.Core.Models
{
    /// <summary>
    /// Reached only through Instance, since the constructor is private, so every caller shares one
    /// set of image fields and each create call overwrites them with its own image.
    /// </summary>
    public class ImageTraceManager
    {
#region ENUM

        /// <summary>
        /// Result codes of the public create methods: SUCCESS is 0 and every other value is a
        /// failure, but N001 from CreateEnhanceImageTraceData still arrives together with the SVG
        /// paths.
        /// </summary>
        public enum ImageTraceResult
        {
            SUCCESS = 0,                                //成功
            E001_FILE_OPEN_FAILED = 1,                  //ファイルオープンに失敗したエラーコード（従来のCANVAS WORKSPACEに移行）
            E002_FILE_TYPE_INVALID = 2,                 //ファイル種別不正エラーコード（従来のCANVAS WORKSPACEに移行）
            E003_IMAGETRACE_PROC_FAILED = 3,            //「他色と合成」「1色」「輪郭線」機能の変換時エラーコード
            E004_PREVIEW_PROC_FAILED = 4,               //「他色と合成」「1色」「輪郭線」機能のプレビュー時エラーコード
            E005_IMAGETRACE_PROC_FAILED_EIT = 5,         //「切抜き」機能の変換時エラーコード
            E006_PREVIEW_PROC_FAILED_EIT = 6,            //「切抜き」機能のプレビュー時エラーコード
            N001_GRAPHCUT_FAILED = 7                    //切抜き機能グラフカット失敗（SVGパスは取得しているのでプレビュー時にも返却）
        }

        /// <summary>
        /// The integer value is written unchanged into ShapeEngineC.m_type by imageTraceParamSet,
        /// and OUTLINE_OPTION (1) also forces background removal on there.
        /// </summary>
        public enum TraceProcType
        {
            NOT_AVAILABLE   = 0,        //無効値
            OUTLINE_OPTION  = 1,        //輪郭線機能
            COLOR_OPTION    = 2,        //他色と合成機能
            EIT_OPTION      = 3,        //切抜き機能
        }

        /// <summary>
        /// Cast to int and passed unchanged as m_FOTSmoothParam, so these numbers are exactly what
        /// the engine receives.
        /// </summary>
        public enum SmoothingLevel
        {
            NOT_SETTING = 0,        //設定なし（切り替え時null復元の際使用する)
            LOW = 1,                //SmoothingIndex:高
            MEDIUM = 2,             //SmoothingIndex:中
            HIGH = 3,               //SmoothingIndex:低
        }
#endregion

#region Field

        /// <summary>
        /// Created lazily by Instance on first access and then reused, since it is static.
        /// </summary>
        private static ImageTraceManager instance;

        /// <summary>
        /// Resolved once in the constructor and used for reading image info, for format checks and
        /// for DPI queries.
        /// </summary>
        private IImageService imageService;

        //各変換機能（他色と合成/1色/輪郭線）の「色数」の最小値/最大値
        public const int COLOR_LIMIT_MIN = 2;
        /// <summary>
        /// Public limits for callers; this class passes ColorNum to the engine as given.
        /// </summary>
        public const int COLOR_LIMIT_MAX = 20;

        //変換対象画像の最小解像度（横/縦）
        public const float IMAGE_THRE_MIN_RESOLUTION_X = 10;
        public const float IMAGE_THRE_MIN_RESOLUTION_Y = 10;

        //変換対象画像の最大解像度（横/縦）
        public const float IMAGE_THRE_MAX_RESOLUTION_X = 150;
        public const float IMAGE_THRE_MAX_RESOLUTION_Y = 150;

        //変換対象画像の最大値（横/縦）inch
        public const int IMAGE_THRE_WIDTH_INCH = 18;
        public const int IMAGE_THRE_HEIGHT_INCH = 18;

        //EIT機能　コンフィグポジションの数
        public const int COMPOSITION_POINT_NUM = 8;

#endregion

#region FOTParam

        /// <summary>
        /// Image bytes and properties from the most recent createImageTracePramfromImageData call;
        /// the param-set methods copy them into the engine and createLogMessage reports width,
        /// height and DPI from them.
        /// </summary>
        byte[] ImgFileBin;
        int ImgWidth;
        int ImgHeight;
        float ImgXdpi;
        float ImgYdpi;

        /// <summary>
        /// Recomputed from ImgType just before each NIT engine call and passed to that call.
        /// </summary>
        bool isPngImage;

        /// <summary>
        /// Filled by IImageService.GetImageInfo; here only PNG is told apart, to set isPngImage.
        /// </summary>
        ImageType ImgType;

        //ドーナツ切抜きか否か（EIT機能の「輪郭線切抜き」or「くり抜き切抜き」）
        bool isDonut = false ;
#endregion

#region FOTConstmember

        //円形処理における正八角形のポジション点群
        float[] ConfigPosX = null;
        /// <summary>
        /// X and Y of the EIT configuration points, filled by CreateEnhancePreviewData or
        /// CreateEnhancePreviewDataAdvance and read again by CreateEnhanceImageTraceData, which
        /// takes no points of its own; until one of those preview methods runs they are null.
        /// </summary>
        float[] ConfigPosY = null;

#endregion

#region CONSTVALUE

        /// <summary>
        /// These strings are the titles of the entries in the error log lists built by the
        /// createLogMessage overloads.
        /// </summary>
        private const string ERRORLOG_STRING = "ErrLog.ToString";

        private const string ERROR_PROC_NIT_PREVEW = "NIT_Preview";

        private const string ERROR_PROC_NIT_TRACE = "NIT_TRACE";

        private const string ERROR_PROC_EIT_PREVEW_FIRST = "EIT_Preview_First";

        private const string ERROR_PROC_EIT_PREVEW_NEXT = "EIT_Preview_Next";

        private const string ERROR_PROC_EIT_TRACE = "EIT_TRACE";

        private const string INPUT_MASK_POS_X = "Mask_UpperLeft_Position_X";

        private const string INPUT_MASK_POS_Y = "Mask_UpperLeft_Position_Y";

        private const string INPUT_MASK_SIZE_X = "Mask_Size_X";

        private const string INPUT_MASK_SIZE_Y = "Mask_Size_Y";

        private const string INPUT_TRACETYPE = "TraceType";

        private const string INPUT_COLOR_NUM = "Number of Color";

        private const string INPUT_BACKGROUND_FLAG = "Including Background";

        private const string INPUT_MASK_DATA = "Mask_Data";

        private const string INPUT_CONFIG_POS_X = "Config_Pos_X";

        private const string INPUT_CONFIG_POS_Y = "Config_Pos_Y";

        private const string INPUT_SMOOTH_PARAM = "Smoothing Level";

        private const string INPUT_OUTLINE_FLAG = "Is Outline";

        private const string INPUT_IMAGE_WIDTH = "Input Image Width";

        private const string INPUT_IMAGE_HEIGHT = "Input Image Height";

        private const string INPUT_IMAGE_DPI_X = "Input Image Horizontal Resolution";

        private const string INPUT_IMAGE_DPI_Y = "Input Image Vertical Resolution";


        #endregion

        /// <summary>
        /// Builds the instance on first access; the constructor then resolves IImageService, so it
        /// must be resolvable from the MvvmCross container by that time.
        /// </summary>
        public static ImageTraceManager Instance => instance ?? (instance = new ImageTraceManager());

        private ImageTraceManager()
        {
            imageService = Mvx.IoCProvider.Resolve<IImageService>();
        }

#region CREATERET

        //NIT(他色と合成/1色/輪郭線)のI/F定義
        public static Tuple<ImageTraceResult, byte[], Dpi> PreviewRet(ImageTraceResult res, byte[] data = null, Dpi dpi = null)
        {
            // data and dpi default to null, so a failure return carries only the code.
            return Tuple.Create(res, data, dpi);
        }

        //NIT(他色と合成/1色/輪郭線)のI/F定義
        public static Tuple<ImageTraceResult, List<SVGPathAttr>> SvgRet(ImageTraceResult res, List<SVGPathAttr> data = null)
        {
            return Tuple.Create(res, data);
        }

#endregion

#region CREATEDATA
        //プレビュー作成
        public Tuple<ImageTraceResult, byte[], Dpi> CreatePreviewData(byte[] ImageData, int MaskPosPoint_X, int MaskPosPoint_Y, int MaskSize_W, int MaskSize_H, TraceProcType TraceType, int ColorNum, bool isBackGroundChk)
        {
            ImageTraceResult ret;
            byte[] PreviewImage;
         
            // Must run first: it fills the image fields that previewInterface copies into the
            // engine.
            ret = createImageTracePramfromImageData(ImageData);

            if (ret != ImageTraceResult.SUCCESS)
            {
                return PreviewRet(ret);
            }

            ret = previewInterface(out PreviewImage, MaskPosPoint_X, MaskPosPoint_Y, MaskSize_W, MaskSize_H, TraceType, ColorNum, isBackGroundChk);

            if (ret != ImageTraceResult.SUCCESS)
            {
                // On an engine failure the bytes the engine wrote to the out parameter are still
                // returned, but no Dpi is attached.
                return PreviewRet(ret, PreviewImage);
            }

            // The Dpi is the image's own resolution as read by GetImageInfo.
            return PreviewRet(ret, PreviewImage, new Dpi(ImgXdpi, ImgYdpi));
        }

        //図形化
        public Tuple<ImageTraceResult, List<SVGPathAttr>> CreateImageTraceData(byte[] ImageData, int MaskPosPoint_X, int MaskPosPoint_Y, int MaskSize_W, int MaskSize_H, TraceProcType TraceType, int ColorNum, bool isBackGroundChk)
        {
            ImageTraceResult ret;
            // Created empty and filled by the engine through the ref parameter.
            List<SVGPathAttr> elems = new List<SVGPathAttr>();


            ret = createImageTracePramfromImageData(ImageData);

            if (ret != ImageTraceResult.SUCCESS)
            {
                return SvgRet(ret);
            }

            ret = imageTraceProc(ref elems, MaskPosPoint_X, MaskPosPoint_Y, MaskSize_W, MaskSize_H, TraceType, ColorNum, isBackGroundChk);

            if (ret != ImageTraceResult.SUCCESS)
            {
                // Any failure drops the list and returns only the code.
                return SvgRet(ret);
            }

            return SvgRet(ret, elems);
        }

        public List<IFreeForm> DrawImageTraceData(Manager manager, List<SVGPathAttr> elems, double posX, double posY, double scale)
        {
            // Canvas additions inside this block run while the HistoryProhibitManager built on the
            // history manager is active; it is disposed on every exit from the block.
            using (var historyProhibit = new HistoryProhibitManager(manager.HistoryManager))
            {
                var group = new FreeFormImageTraceBuilder(manager).ImageTraceBuild(manager, elems);

                if (group.Count == 0)
                {
                    // With no groups built, the prohibit manager is cancelled and null, not an
                    // empty list, is returned.
                    historyProhibit.Cancel();
                    return null;
                }

                foreach (var subGroup in group)
                {
                    // Conversion and scaling run before the bounds are read, so the centre used
                    // below is that of the converted, scaled shape.
                    FreeFormBuilder.FreeFormPixelTo96DPISC(subGroup);
                    FreeFormBuilder.ScaleFreeForm(subGroup, scale);
                    double x = manager.CanvasManager.OriginForAdd.X + posX;
                    double y = manager.CanvasManager.OriginForAdd.Y + posY;
                    // Each subgroup goes to its bounds centre shifted by OriginForAdd plus (posX,
                    // posY); for example, origin (100, 50), pos (10, 20) and centre (30, 40) give
                    // (140, 110).
                    manager.CanvasManager.AddFreeForm(subGroup, subGroup.ObjFrame.Bounds.CenterPoint.X + x, subGroup.ObjFrame.Bounds.CenterPoint.Y + y, manager.EditModeManager.EditMode.Group, false);
                }
                return group;
            }
        }

        //輪郭合わせプレビュー作成
        public Tuple<ImageTraceResult, byte[], Dpi> CreateEnhancePreviewData(byte[] ImageData, IList<DoublePoint> points, SmoothingLevel SmoothParam, bool isOutline)
        {
            ImageTraceResult ret;
            byte[] PreviewImage;

            // The points are stored before the image is checked, so they stay in the instance for
            // CreateEnhanceImageTraceData even when this call fails; each coordinate is narrowed
            // from double to float.
            ConfigPosX = points.Select(p => (float)p.X).ToArray();
            ConfigPosY = points.Select(p => (float)p.Y).ToArray();

            ret = createImageTracePramfromImageData(ImageData);

            if (ret != ImageTraceResult.SUCCESS)
            {
                return PreviewRet(ret);
            }

            ret = enhancePreviewInterfaceForEIT(out PreviewImage, ConfigPosX, ConfigPosY, SmoothParam, isOutline);

            // Unlike CreatePreviewData, the preview bytes and the image Dpi are returned with
            // every result code, failures included.
            return PreviewRet(ret, PreviewImage, new Dpi(ImgXdpi, ImgYdpi));
        }

        //輪郭合わせプレビュー作成
        public Tuple<ImageTraceResult, byte[], Dpi> CreateEnhancePreviewDataAdvance(byte[] ImageData, byte[] MaskData, IList<DoublePoint> points, SmoothingLevel SmoothParam, bool isOutline)
        {
            ImageTraceResult ret;
            byte[] PreviewImage;

            // Same point capture as CreateEnhancePreviewData; whichever of the two ran last
            // decides the points CreateEnhanceImageTraceData uses.
            ConfigPosX = points.Select(p => (float)p.X).ToArray();
            ConfigPosY = points.Select(p => (float)p.Y).ToArray();

            ret = createImageTracePramfromImageData(ImageData);

            if (ret != ImageTraceResult.SUCCESS)
            {
                return PreviewRet(ret);
            }

            // Differs from CreateEnhancePreviewData by also handing MaskData to the engine.
            ret = enhancePreviewInterfaceForAdvance(out PreviewImage, MaskData, ConfigPosX, ConfigPosY, SmoothParam, isOutline);

            return PreviewRet(ret, PreviewImage, new Dpi(ImgXdpi, ImgYdpi));
        }

        //輪郭合わせ図形化
        public Tuple<ImageTraceResult, List<SVGPathAttr>> CreateEnhanceImageTraceData(byte[] ImageData, byte[] MaskData, SmoothingLevel SmoothParam, bool isOutline)
        {
            ImageTraceResult ret;
            List<SVGPathAttr> elems = new List<SVGPathAttr>();
            
            ret = createImageTracePramfromImageData(ImageData);

            if (ret != ImageTraceResult.SUCCESS)
            {
                return SvgRet(ret);
            }

            // ConfigPosX and ConfigPosY are the instance fields, not parameters of this method.
            ret = enhanceImageTraceProc(ref elems, MaskData, ConfigPosX, ConfigPosY, SmoothParam, isOutline);

            if (ret != ImageTraceResult.SUCCESS)
            {
                // N001 is the one failure returned together with the paths the engine produced.
                if(ret == ImageTraceResult.N001_GRAPHCUT_FAILED)
                {
                    //グラフカット失敗時は結果がSVGパス
                    return SvgRet(ret, elems);
                }

                return SvgRet(ret);
            }

            return SvgRet(ret, elems);
        }

#endregion
        //画像形式情報の取得
        private ImageTraceResult createImageTracePramfromImageData(byte[] ImageData)
        {
            //画像データを格納
            ImgFileBin = ImageData;

            //データがなければエラーを返す
            if(ImgFileBin == null)
            {
                // The null input has already been stored, so ImgFileBin is null afterwards; every
                // caller returns on this code before any param-set method reads its Length.
                return ImageTraceResult.E001_FILE_OPEN_FAILED;
            }

            //画像情報を取得
            if (!imageService.GetImageInfo(ImgFileBin, ref ImgWidth, ref ImgHeight, ref ImgXdpi, ref ImgYdpi, ref ImgType))
            {
                // GetImageInfo fills the size, DPI and type fields through ref, and these are only
                // meaningful after it returns true.
                return ImageTraceResult.E002_FILE_TYPE_INVALID;
            }

            return ImageTraceResult.SUCCESS;
        }

        //ImageTrace処理の構造体セット・プレビュー
        //NIT(他色と合成/1色/輪郭線)
        private ImageTraceResult previewInterface(out byte[] PreviewImage, int MaskPosPoint_X, int MaskPosPoint_Y, int MaskSize_W, int MaskSize_H, TraceProcType TraceType, int ColorNum, bool isBackGroundChk)
        {
            // A new engine per call, so no engine settings carry over between calls.
            ShapeEngineC engine_c = new ShapeEngineC();

            imageTraceParamSet(ref engine_c, MaskPosPoint_X, MaskPosPoint_Y, MaskSize_W, MaskSize_H, TraceType, ColorNum, isBackGroundChk);

            // Reset first, so a non-PNG image processed after a PNG one does not keep the flag.
            isPngImage = false;

            if (ImgType == ImageType.PNG)
            {
                isPngImage = true;
            }

            System.Exception ErrLog = null;

            // PreviewImage is always assigned by the engine call, as an out argument must be, so
            // the caller can return it even on failure.
            if (!engine_c.ImageTracePreviewInterFace(out PreviewImage, true, isPngImage, out ErrLog))
            {
                if (ErrLog != null)
                {
                    var list = createLogMessage(ErrLog,
                        MaskPosPoint_X,
                        MaskPosPoint_Y,
                        MaskSize_W,
                        MaskSize_H,
                        TraceType,
                        ColorNum,
                        isBackGroundChk);
                    // Wait blocks until the log entry is written, so it exists before the
                    // exception goes to analytics and the code is returned.
                    LogOutputUtil.WriteAsync(LogOutput.Event.Error, list, LogOutput.TypeCritical).Wait();
                    CDI.Resolve<IGoogleAnalyticsService>().TrackException(LogOutputUtil.CreateMessage(list), false);
                }
                // A failure with no exception is neither logged nor tracked, only turned into
                // E004.
                return ImageTraceResult.E004_PREVIEW_PROC_FAILED;
            }

            return ImageTraceResult.SUCCESS;
        }

        //NIT(他色と合成/1色/輪郭線)
        private ImageTraceResult imageTraceProc(ref List<SVGPathAttr> elems, int MaskPosPoint_X, int MaskPosPoint_Y, int MaskSize_W, int MaskSize_H, TraceProcType TraceType, int ColorNum, bool isBackGroundChk)
        {
            ShapeEngineC engine_c = new ShapeEngineC();

            imageTraceParamSet(ref engine_c, MaskPosPoint_X, MaskPosPoint_Y, MaskSize_W, MaskSize_H, TraceType, ColorNum, isBackGroundChk);

            isPngImage = false;

            if (ImgType == ImageType.PNG)
            {
                isPngImage = true;
            }

            System.Exception ErrLog = null;

            if (!engine_c.ImageTraceInterFace(ref elems, false, isPngImage, out ErrLog))
            {
                if (ErrLog != null)
                {
                    var list = createLogMessage(ErrLog,
                        MaskPosPoint_X,
                        MaskPosPoint_Y,
                        MaskSize_W,
                        MaskSize_H,
                        TraceType,
                        ColorNum,
                        isBackGroundChk);
                    LogOutputUtil.WriteAsync(LogOutput.Event.Error, list, LogOutput.TypeCritical).Wait();
                    CDI.Resolve<IGoogleAnalyticsService>().TrackException(LogOutputUtil.CreateMessage(list), false);
                }
                // Same logging as previewInterface; only the code differs, E003 for the trace.
                return ImageTraceResult.E003_IMAGETRACE_PROC_FAILED;
            }

            return ImageTraceResult.SUCCESS;
        }
        //輪郭合わせ　プレビュー
        //EIT(EDGE IMAGE TRACE/切抜き)
        private ImageTraceResult enhancePreviewInterfaceForEIT(out byte[] PreviewImage, float[] ConfigPosX, float[] ConfigPosY, SmoothingLevel SmoothParam, bool isOutline)
        {
            ShapeEngineC engine_c = new ShapeEngineC();

            // This call sets isDonut, which the engine call below reads, so the order matters.
            enhanceImageTraceParamSet(ref engine_c, ConfigPosX, ConfigPosY, SmoothParam, isOutline);

            bool isGraphCutRes = true;

            System.Exception ErrLog = null;

            if (!engine_c.EnhanceImageTracePreviewInterFace(out PreviewImage, isDonut, out isGraphCutRes, out ErrLog))
            {
                // A failure with no exception and isGraphCutRes true returns N001 unlogged; with
                // an exception the inputs are logged and E006 returned, and E006 is also returned
                // when there is neither an exception nor the graph-cut flag.
                if (ErrLog == null)
                {
                    if (isGraphCutRes)       //ここに戻ってくるのはグラフカットが失敗した場合呼び出し元でエラーダイアログを表示する必要がある
                    {
                        return ImageTraceResult.N001_GRAPHCUT_FAILED;
                    }
                }

                if (ErrLog != null)
                {
                    // Logged entries are the exception, the point coordinates, smoothing level,
                    // outline flag, and the image size and DPI.
                    var list = createLogMessage(ErrLog, PreviewImage, ConfigPosX, ConfigPosY, SmoothParam, isOutline);
                    LogOutputUtil.WriteAsync(LogOutput.Event.Error, list, LogOutput.TypeCritical).Wait();
                    CDI.Resolve<IGoogleAnalyticsService>().TrackException(LogOutputUtil.CreateMessage(list), false);
                }
                return ImageTraceResult.E006_PREVIEW_PROC_FAILED_EIT;
            }

            return ImageTraceResult.SUCCESS;
        }
        //輪郭合わせ　プレビュー
        //EIT(EDGE IMAGE TRACE/切抜き)
        private ImageTraceResult enhancePreviewInterfaceForAdvance(out byte[] PreviewImage, byte[] MaskData, float[] ConfigPosX, float[] ConfigPosY, SmoothingLevel SmoothParam, bool isOutline)
        {
            ShapeEngineC engine_c = new ShapeEngineC();

            enhanceImageTraceAdvanceParamSet(ref engine_c, MaskData, ConfigPosX, ConfigPosY, SmoothParam, isOutline);

            bool isGraphCutRes = true;

            System.Exception ErrLog = null;

            if (!engine_c.EnhanceImageTraceAdvancePreviewInterFace(out PreviewImage, isDonut, out isGraphCutRes, out ErrLog))
            {
                // Here isGraphCutRes is checked before ErrLog, so a failure that sets the
                // graph-cut flag returns N001 without logging even when an exception came back.
                if (isGraphCutRes)       //ここに戻ってくるのはグラフカットが失敗した場合呼び出し元でエラーダイアログを表示する必要がある
                {
                    return ImageTraceResult.N001_GRAPHCUT_FAILED;
                }

                if (ErrLog != null)
                {
                    var list = createLogMessage(ErrLog, MaskData, ConfigPosX, ConfigPosY, SmoothParam, isOutline);
                    LogOutputUtil.WriteAsync(LogOutput.Event.Error, list, LogOutput.TypeCritical).Wait();
                    CDI.Resolve<IGoogleAnalyticsService>().TrackException(LogOutputUtil.CreateMessage(list), false);
                }
                return ImageTraceResult.E006_PREVIEW_PROC_FAILED_EIT;
            }
            return ImageTraceResult.SUCCESS;
        }
        //EIT(EDGE IMAGE TRACE/切抜き)
        private ImageTraceResult enhanceImageTraceProc(ref List<SVGPathAttr> elems, byte[] MaskData, float[] ConfigPosX, float[] ConfigPosY, SmoothingLevel SmoothParam, bool isOutline)
        {
            ShapeEngineC engine_c = new ShapeEngineC();

            // The trace uses the Advance param set too, so MaskData reaches the engine both as a
            // field and as an argument of EnhanceImageTraceInterFace.
            enhanceImageTraceAdvanceParamSet(ref engine_c, MaskData, ConfigPosX, ConfigPosY, SmoothParam, isOutline);

            bool isGraphCutRes = true;

            System.Exception ErrLog = null;


            if (!engine_c.EnhanceImageTraceInterFace(ref elems, MaskData, isDonut, out isGraphCutRes, out ErrLog))
            {
                // Same decision as enhancePreviewInterfaceForEIT: N001 only when there is no
                // exception and the graph-cut flag is set; otherwise E005, logged when an
                // exception exists.
                if(ErrLog == null)
                {
                    if(isGraphCutRes)       //ここに戻ってくるのはグラフカットが失敗した場合呼び出し元でエラーダイアログを表示する必要がある
                    {
                        return ImageTraceResult.N001_GRAPHCUT_FAILED;
                    }
                }

                if (ErrLog != null)
                {
                    var list = createLogMessage(ErrLog, MaskData, ConfigPosX, ConfigPosY, SmoothParam, isOutline);
                    LogOutputUtil.WriteAsync(LogOutput.Event.Error, list, LogOutput.TypeCritical).Wait();
                    CDI.Resolve<IGoogleAnalyticsService>().TrackException(LogOutputUtil.CreateMessage(list), false);
                }
                return ImageTraceResult.E005_IMAGETRACE_PROC_FAILED_EIT;
            }
            return ImageTraceResult.SUCCESS;
        }

        //エラーログ表示要のImageTrace(NIT)のパラメータ
        private void imageTraceParamSet(ref ShapeEngineC engine_c, int MaskPosPoint_X, int MaskPosPoint_Y, int MaskSize_W, int MaskSize_H, TraceProcType TraceType, int ColorNum, bool isBackGroundChk)
        {
            //画像ファイルデータ
            engine_c.m_imageFileBin = ImgFileBin;

            //画像ファイルサイズ
            engine_c.m_imageByteNum = ImgFileBin.Length;

            //画像情報を取得
            engine_c.m_input_w = ImgWidth;
            // All image values come from the fields set by createImageTracePramfromImageData, so
            // it must have succeeded for the same image first; ImgFileBin must be non-null because
            // its Length is read.
            engine_c.m_input_h = ImgHeight;

            //マスク左始点
            engine_c.m_mask_x = MaskPosPoint_X;
            // The mask rectangle and colour count are passed through here without range checks.
            engine_c.m_mask_y = MaskPosPoint_Y;

            //ゾーンサイズ
            engine_c.m_mask_w = MaskSize_W;
            engine_c.m_mask_h = MaskSize_H;

            //Resolution情報
            engine_c.m_image_hdpi = ImgXdpi;
            engine_c.m_image_vdpi = ImgYdpi;

            //色数
            engine_c.m_cluster_count = ColorNum;

            //変換処理タイプ
            engine_c.m_type = (int)TraceType;

            //背景除去フラグ
            if (isBackGroundChk)
            {
                // isBackGroundChk true sets m_IsRemoveBG false, and false sets it true.
                engine_c.m_IsRemoveBG = false;
            }
            else
            {
                engine_c.m_IsRemoveBG = true;

            }

           // Applied after the flag above, so OUTLINE_OPTION (m_type 1) always removes the
           // background: with isBackGroundChk true it is first set false, then true here.
           if (engine_c.m_type == 1)
           {
                engine_c.m_IsRemoveBG = true;
           }

        }

        //エラーログ表示要のImageTrace(EIT)のパラメータ
        private void enhanceImageTraceParamSet(ref ShapeEngineC engine_c, float[] ConfigPosX, float[] ConfigPosY, SmoothingLevel SmoothParam, bool isOutline)
        {
            //画像ファイルデータ
            engine_c.m_FOTImageFileBin = ImgFileBin;

            //画像ファイルサイズ
            engine_c.m_FOTImageFileBinLength = ImgFileBin.Length;

            //画像情報を取得
            engine_c.m_FOTImageWidth = ImgWidth;
            // Same image values as the NIT set, written instead to the m_FOT members that the EIT
            // engine calls use.
            engine_c.m_FOTImageHeight = ImgHeight;

            //Resolution情報
            engine_c.m_FOTimage_hdpi = ImgXdpi;
            engine_c.m_FOTimage_vdpi = ImgYdpi;

            //平滑化レベル
            engine_c.m_FOTSmoothParam = (int)SmoothParam;

            //コンフィグポジションの指定
            engine_c.InitFOTBasicMaskPoints(ref ConfigPosX, ref ConfigPosY);

            //ドーナツ切抜きフラグ　＝　＜くり抜き切抜き＞　時にTrue
            isDonut = false;

            //引数”isOutline”は＜輪郭線切抜き＞　時にTrue
            if (isOutline == false)
            {
               // isOutline true gives isDonut false and isOutline false gives true; the field is
               // written here and read by the caller's next engine call, so this method must run
               // before it.
               isDonut = true;
            }
        }

        //エラーログ表示要のImageTrace(EITマスク)のパラメータ
        private void enhanceImageTraceAdvanceParamSet(ref ShapeEngineC engine_c, byte[] MaskData, float[] ConfigPosX, float[] ConfigPosY, SmoothingLevel SmoothParam, bool isOutline)
        {
            //画像ファイルデータ
            engine_c.m_FOTImageFileBin = ImgFileBin;

            //画像ファイルサイズ
            engine_c.m_FOTImageFileBinLength = ImgFileBin.Length;

            //画像情報を取得
            engine_c.m_FOTImageWidth = ImgWidth;
            engine_c.m_FOTImageHeight = ImgHeight;

            //Resolution情報
            engine_c.m_FOTimage_hdpi = ImgXdpi;
            engine_c.m_FOTimage_vdpi = ImgYdpi;

            //平滑化レベル
            engine_c.m_FOTSmoothParam = (int)SmoothParam;

            //コンフィグポジションの指定
            engine_c.InitFOTBasicMaskPoints(ref ConfigPosX, ref ConfigPosY);

            //マスクデータの指定
            engine_c.m_FOTMaskFileBin = MaskData;
            // MaskData must be non-null because its Length is read here.
            engine_c.m_FOTMaskFileBinLength = MaskData.Length;

            //ドーナツ切抜きフラグ　＝　＜くり抜き切抜き＞　時にTrue
            //引数”isOutline”は＜輪郭線切抜き＞　時にTrue
            isDonut = false;
            // Same isOutline-to-isDonut mapping as enhanceImageTraceParamSet.
            if (isOutline == false)
            {
                isDonut = true;
            }
        }

        //エラーログ表示用メッセージ作成
        private List<TitleAndMessage> createLogMessage(System.Exception ErrLog,
            int MaskPosPoint_X,
            int MaskPosPoint_Y,
            int MaskSize_W,
            int MaskSize_H,
            TraceProcType TraceType,
            int ColorNum,
            bool isBackGroundChk)
        {
            // Every value is turned into a string, and the image entries describe the current
            // image; ErrLog must be non-null, which every caller checks first.
            return new List<TitleAndMessage>
            {
                new TitleAndMessage(ERRORLOG_STRING, ErrLog.ToString()),
                new TitleAndMessage(INPUT_MASK_POS_X, MaskPosPoint_X.ToString()),
                new TitleAndMessage(INPUT_MASK_POS_Y, MaskPosPoint_Y.ToString()),
                new TitleAndMessage(INPUT_MASK_SIZE_X, MaskSize_W.ToString()),
                new TitleAndMessage(INPUT_MASK_SIZE_Y, MaskSize_H.ToString()),
                new TitleAndMessage(INPUT_TRACETYPE, TraceType.ToString()),
                new TitleAndMessage(INPUT_COLOR_NUM, ColorNum.ToString()),
                new TitleAndMessage(INPUT_BACKGROUND_FLAG, isBackGroundChk.ToString()),
                new TitleAndMessage(INPUT_IMAGE_WIDTH, ImgWidth.ToString() ),
                new TitleAndMessage(INPUT_IMAGE_HEIGHT, ImgHeight.ToString() ),
                new TitleAndMessage(INPUT_IMAGE_DPI_X, ImgXdpi.ToString() ),
                new TitleAndMessage(INPUT_IMAGE_DPI_Y, ImgYdpi.ToString() )
            };
        }

        //エラーログ表示用メッセージ作成
        private List<TitleAndMessage> createLogMessage(System.Exception ErrLog,
            byte[] MaskData,
            float[] ConfigPosX,
            float[] ConfigPosY,
            SmoothingLevel SmoothParam,
            bool isOutline)
        {
            // Point arrays are written as comma-joined lists; for example, X values 10 and 20 give
            // "10,20".
            return new List<TitleAndMessage>
            {
                new TitleAndMessage(ERRORLOG_STRING, ErrLog.ToString()),
                new TitleAndMessage(INPUT_CONFIG_POS_X, string.Join(",", ConfigPosX)),
                new TitleAndMessage(INPUT_CONFIG_POS_Y, string.Join(",", ConfigPosY)),
                new TitleAndMessage(INPUT_SMOOTH_PARAM, SmoothParam.ToString()),
                new TitleAndMessage(INPUT_OUTLINE_FLAG, isOutline.ToString()),
                new TitleAndMessage(INPUT_IMAGE_WIDTH, ImgWidth.ToString() ),
                new TitleAndMessage(INPUT_IMAGE_HEIGHT, ImgHeight.ToString() ),
                new TitleAndMessage(INPUT_IMAGE_DPI_X, ImgXdpi.ToString() ),
                new TitleAndMessage(INPUT_IMAGE_DPI_Y, ImgYdpi.ToString() )
            };
        }

        //画像ファイルを選択
        public string SelectFile(string gaCategory)
        {
            // The file dialog comes from the MvvmCross container, while the message dialog comes
            // from CDI.
            var fileDialogService = Mvx.IoCProvider.Resolve<IFileDialogService>();
            var messageDialogService = CDI.Resolve<IMessageDialogService>();

            var types = new List<FileType>
            {
                FileType.Jpeg,
                FileType.Gif,
                FileType.Png,
                FileType.Bmp
            };
            //nativeと動きを合わせるため画像選択だけの場合はフィルタ適用
            var lstFile = fileDialogService.ShowSelectFileDialog(new SelectableFile(SelectableFileSetMode.Individual, types), false, Strings.Resources.LABEL_SELECT_EXT_IMAGE, Strings.Resources.MESSAGE_TITLE_IMAGE_TRACE_FILE_SELECT);
            // A null or empty selection returns null with no error shown.
            if (lstFile == null || lstFile.Count == 0)
            {
                return null;
            }

            // Only the first selected path is used.
            var fpath = lstFile.FirstOrDefault();
            if (string.IsNullOrEmpty(fpath))
            {
                messageDialogService.ShowError(ErrorCode.E12002, gaCategory);
                return null;
            }

            var fileService = Mvx.IoCProvider.Resolve<IFileService>();
            //ファイルサイズチェック
            if (fileService.GetFileSize((fpath)) > 10485760L)
            {
                // A file whose size from GetFileSize exceeds 10485760 shows E12001, while a size
                // equal to it passes; this check runs before the format check, so an oversized
                // non-image gets E12001.
                messageDialogService.ShowError(ErrorCode.E12001, gaCategory);
                return null;
            }

            //画像形式チェック
            if (!fileService.IsImageFile(fpath) || !imageService.ImageFormatChk(fpath))
            {
                // Both the file service's image check and imageService.ImageFormatChk must pass;
                // if either fails, E12002 is shown, the same code as for an empty path.
                messageDialogService.ShowError(ErrorCode.E12002, gaCategory);
                return null;
            }

            return fpath;
        }

        public (DoubleSize, Dpi) GetImageSizeAndDpi(byte[] imagedata)
        {
            // Passes through to the image service without touching the stored image fields.
            return imageService.GetImageSizeAndDpi(imagedata);
        }

        public Dpi GetScreenDpi()
        {
            // Also a plain pass-through, independent of any image given to this class.
            return imageService.GetScreenDpi();
        }
    }
}
