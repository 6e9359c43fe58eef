/*
 * Sends application logging through the shared LogOutput singleton, replaced by a CustomLogOutput
 * so that log files go under the settings folder. Initialize must run before the first write. It
 * swaps the singleton, then sets the output flag on the new instance. WriteAsync only forwards its
 * arguments to whatever GetInstance returns.
 */
using RenveLor.Core.Services;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace RenveLor.Wpf.Services
{
    /// <summary>
    /// ログ出力Service
    /// </summary>
    public class LogOutputService
    {
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="outputFlag">出力フラグ</param>
        public void Initialize(uint outputFlag)
        {
            // The replacement has to happen first. Setting OutputFlag before it would configure
            // the instance that is about to be discarded.
            CustomLogOutput.Initialize();
            RenveLor.Core.Utils.LogOutput.GetInstance().OutputFlag = outputFlag;
        }

        /// <summary>
        /// ログ出力
        /// </summary>
        /// <param name="logEvent">ログ</param>
        /// <param name="message">ユーザ出力文字列</param>
        /// <param name="type">ログの種類</param>
        /// <param name="objects">デバッグ出力時の変数</param>
        /// <param name="category">Category</param>
        /// <param name="action">Action</param>
        /// <param name="label">Label</param>
        /// <param name="mainValue">この操作のMainのValue</param>
        /// <param name="subValue">この操作のsubのValue</param>
        /// <param name="callerFilePath">呼び出し元のファイルパス</param>
        /// <param name="callerMethod">呼び出し元のメソッド</param>
        /// <param name="callerLineNumber">呼び出し元の行番号</param>
        public async Task WriteAsync(RenveLor.Core.Utils.LogOutput.Event logEvent, string message, uint type, object[] objects = null, string category = "", string action = "", string label = "", int mainValue = 0, int subValue = 0, [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerMethod = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            // The compiler fills in the caller's file, method and line where WriteAsync is called,
            // and they are passed on explicitly. The log therefore names that caller rather than
            // this wrapper.
            await RenveLor.Core.Utils.LogOutput.GetInstance().WriteAsync(logEvent, message, type, objects, category, action, label, mainValue, subValue, callerFilePath, callerMethod, callerLineNumber);
        }
    }

    /// <summary>
    /// RenveLor独自のLogOutputクラス
    /// </summary>
    public class CustomLogOutput : RenveLor.Core.Utils.LogOutput
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CustomLogOutput() : base((RenveLor.Core.Utils.SystemInfo)null)
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public new static void Initialize()
        {
            // LogOutputインスタンスを上書き
            RenveLor.Core.Utils.LogOutput.logOutput = new CustomLogOutput();
        }

        /// <summary>
        /// ログフォルダパス取得
        /// </summary>
        /// <returns>ログフォルダパス</returns>
        protected override async Task<string> GetLogFolderPath()
        {
            // The log folder is the path from ApplicationEnvironmentService.GetSettingFilePath
            // combined with "Logs", computed on a thread-pool thread.
            return await Task.Run(() =>
            {
                // ログフォルダパスは設定フォルダパス内のLogsフォルダ
                return System.IO.Path.Combine(new ApplicationEnvironmentService().GetSettingFilePath(), "Logs");
            });
        }
    }
}
