/*
 * Implements IFileService with file type checks by extension and thin wrappers over System.IO.
 * Every Is...File check goes through IsMatchExtension, which compares the extension
 * case-insensitively, and IsImageFile and IsSupportedFile just combine the single checks. The
 * read, copy, delete and size helpers first test that the file exists, then turn exceptions into
 * null, false, zero or an error code instead of throwing. WriteAllByte builds on CopyFile by
 * writing to a temporary file first. WriteAllByte and ShowPDF are virtual so a subclass can
 * replace them.
 */
using System.IO;
using RenveLor.Core.Models;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// ファイル 実装クラス
    /// </summary>
    public abstract class FileServiceBase : IFileService
    {
        #region IFileService member
        /// <summary>
        /// パスがsvgファイルであるか
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public bool IsSvgFile(string path)
        {
            return IsMatchExtension(path, ".svg");
        }

        /// <summary>
        /// パスがdxfファイルであるか
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public bool IsDxfFile(string path)
        {
            return IsMatchExtension(path, ".dxf");
        }

        /// <summary>
        /// パスがfcmファイルであるか
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public bool IsFcmFile(string path)
        {
            return IsMatchExtension(path, ".fcm");
        }

        /// <summary>
        /// パスがfcmxファイルであるか
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public bool IsFcmxFile(string path)
        {
            // This check matches the .cwprj extension, not .fcmx.
            return IsMatchExtension(path, ".cwprj");
        }

        /// <summary>
        /// パスがgif画像ファイルであるか
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public bool IsGifFile(string path)
        {
            return IsMatchExtension(path, ".gif");
        }

        /// <summary>
        /// パスがpng画像ファイルであるか
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public bool IsPngFile(string path)
        {
            return IsMatchExtension(path, ".png");
        }

        /// <summary>
        /// パスがjpg画像ファイルであるか
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public bool IsJpgFile(string path)
        {
            // Both .jpg and .jpeg count, and case is ignored, so "photo.JPEG" returns true.
            return IsMatchExtension(path, ".jpg") || IsMatchExtension(path, ".jpeg");
        }

        /// <summary>
        /// パスがbmp画像ファイルであるか
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public bool IsBmpFile(string path)
        {
            return IsMatchExtension(path, ".bmp");
        }

        /// <summary>
        /// いずれかの画像ファイルであるか
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public bool IsImageFile(string path)
        {
            return IsGifFile(path) || IsPngFile(path) ||
                IsJpgFile(path) || IsBmpFile(path);
        }

        /// <summary>
        /// ファイル拡張子対応チェック
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public bool IsSupportedFile(string path)
        {
            // The supported set is the .cwprj, FCM, SVG and DXF checks plus the four image checks;
            // a path without an extension matches none of them.
            return IsFcmxFile(path) ||
                IsFcmFile(path) ||
                IsSvgFile(path) ||
                IsDxfFile(path) ||
                IsImageFile(path);
        }

        /// <summary>
        /// 拡張子を比較する
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <param name="ext">拡張子.*</param>
        private bool IsMatchExtension(string path, string ext)
        {
            // GetExtension returns the last dot and what follows, so "a.tar.svg" yields ".svg" and
            // matches, and OrdinalIgnoreCase lets ".SVG" match ".svg".
            return System.IO.Path.GetExtension(path).Equals(ext, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 拡張子を付加する
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <param name="ext">拡張子.*</param>
        public string AppendExtension(string path, string ext)
        {
            // The extension is added only when the path does not already end with it, compared
            // case-insensitively: "logo" with ".svg" gives "logo.svg", while "logo.SVG" is
            // returned unchanged.
            return IsMatchExtension(path, ext) ? path : path + ext;
        }

        /// <summary>
        /// 指定したパスにファイルが存在するか
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public bool ExistFile(string path)
        {
            return System.IO.File.Exists(path);
        }

        /// <summary>
        /// 指定したパスのファイルを文字列として返す
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public string ReadAllText(string path)
        {
            // A missing file and a failed read both give null, so callers cannot tell them apart
            // from the return value.
            if (!ExistFile(path)) return null;
            try
            {
                return System.IO.File.ReadAllText(path);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 指定したパスにファイルを作成する
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <param name="content">ファイルに書き込む文字列</param>
        public void WriteAllText(string path, string content)
        {
            // Unlike the other helpers this one has no catch, so write errors reach the caller.
            System.IO.File.WriteAllText(path, content);
        }

        /// <summary>
        /// 指定したファイルパスのファイルをコピーを作成する
        /// </summary>
        /// <param name="srcPath">コピー元ファイルパス</param>
        /// <param name="dstPath">コピー先ファイルパス</param>
        public ReturnValue CopyFile(string srcPath, string dstPath)
        {
            // ReturnValue is built implicitly from bool and ErrorCode here: a missing source gives
            // false, I/O and access errors give E10009, and any other exception gives false.
            if (!ExistFile(srcPath)) return false;
            try
            {
                // The third argument overwrites an existing destination file instead of failing.
                System.IO.File.Copy(srcPath, dstPath, true);
                return true;
            }
            catch (IOException)
            {
                return ErrorCode.E10009;
            }
            catch (System.UnauthorizedAccessException)
            {
                return ErrorCode.E10009;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 指定したパスにディレクトリを作成する
        /// </summary>
        /// <param name="path">ディレクトリ</param>
        public bool CreateDirectory(string path)
        {
            // An existing directory counts as success without calling CreateDirectory.
            if (System.IO.Directory.Exists(path)) return true;
            try
            {
                System.IO.Directory.CreateDirectory(path);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 指定したファイルパスのファイルを削除する
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public bool DeleteFile(string path)
        {
            // A missing file also returns false, so false does not always mean that a delete
            // failed.
            if (!ExistFile(path)) return false;
            try
            {
                System.IO.File.Delete(path);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 指定したパスのファイルをバイト配列で返す
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public byte[] ReadAllByte(string path)
        {
            if (!ExistFile(path)) return null;
            try
            {
                return System.IO.File.ReadAllBytes(path);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 指定したパスにバイナリを書き込む
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <param name="data">データ</param>
        public virtual ReturnValue WriteAllByte(string path, byte[] data)
        {
            // Starts empty so the finally block can call DeleteFile even if GetTempFileName
            // throws; DeleteFile returns false for a path that does not exist and does nothing
            // else.
            string tmp = "";

            try
            {
                tmp = System.IO.Path.GetTempFileName();
                System.IO.File.WriteAllBytes(tmp, data);
                // The data reach the target only through CopyFile, and its false or E10009 results
                // come back unchanged; the catches below cover failures of the temporary file
                // steps.
                return CopyFile(tmp, path);
            }
            catch (IOException)
            {
                return ErrorCode.E10009;
            }
            catch (System.UnauthorizedAccessException)
            {
                return ErrorCode.E10009;
            }
            catch
            {
                return false;
            }
            finally
            {
                // The temporary file is removed on every path, including after a successful copy.
                DeleteFile(tmp);
            }
        }

        /// <summary>
        /// 指定したパスのファイルサイズを取得する
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public long GetFileSize(string path)
        {
            // Zero comes back for a missing file and for a failed lookup alike, so it cannot be
            // told apart from an empty file.
            if (!ExistFile(path)) return 0;
            try
            {
                System.IO.FileInfo info = new System.IO.FileInfo(path);
                return info.Length;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// 指定したパスのファイルをOS関連付けによって実行する
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public virtual bool ShowPDF(string path)
        {
            if (!ExistFile(path)) return false;

            System.Diagnostics.Process p = null;
            try
            {
                // With UseShellExecute the path is opened by the program the operating system
                // associates with its extension, so any existing file, not only a PDF, is opened
                // this way.
                System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(path);
                info.UseShellExecute = true;
                p = System.Diagnostics.Process.Start(info);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                // Close releases only this Process object's resources, and the opened program
                // keeps running; Start can return null, hence the null-conditional call.
                p?.Close();
            }
        }
        #endregion
       
    }
}
