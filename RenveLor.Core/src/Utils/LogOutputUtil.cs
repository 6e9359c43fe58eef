/*
 * Wraps the shared LogOutput logger. Callers pass title/message pairs, which CreateMessage joins
 * into one block framed by dashed lines, and the string overload wraps a single pair into that
 * list form. Caller file, member and line are filled at the outermost call and forwarded
 * explicitly, so each entry points at the code that called this class, not at these wrappers.
 */
using TORMENEX.Core.Model;
using TORMENEX.Core.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace RenveLor.Core.Utils
{
  public static class LogOutputUtil
  {
    /// <summary>
    /// ログ出力の対象
    /// </summary>
    private static readonly uint outputType = 9u;

    /// <summary>
    /// ログ出力クラス
    /// </summary>
    /// <returns>保存先</returns>
    private static LogOutput GetInstance()
    {
      // The output flag is reset to outputType before every write, overriding any flag set
      // elsewhere on the shared instance.
      LogOutput.GetInstance().OutputFlag = outputType;
      return LogOutput.GetInstance();
    }

    /// <summary>
    /// タイトルとメッセージの組で 文字列を成形して非同期にログ出力を行う
    /// </summary>
    /// <returns>非同期実行タスク</returns>
    public static async Task WriteAsync(LogOutput.Event logEvent, IEnumerable<TitleAndMessage> titleAndMessages, uint type, object[] objects = null, string category = "", string action = "", string label = "", int mainValue = 0, int subValue = 0, [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerMethod = "", [CallerLineNumber] int callerLineNumber = 0)
    {
      await GetInstance().WriteAsync(logEvent, CreateMessage(titleAndMessages), type, objects, category, action, label, mainValue, subValue, callerFilePath, callerMethod, callerLineNumber);
    }

    /// <summary>
    /// titleとmessageの直接指定をして 文字列を成形して非同期にログ出力を行う
    /// </summary>
    /// <returns>非同期実行タスク</returns>
    public static async Task WriteAsync(LogOutput.Event logEvent, string title, string message, uint type, object[] objects = null, string category = "", string action = "", string label = "", int mainValue = 0, int subValue = 0, [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerMethod = "", [CallerLineNumber] int callerLineNumber = 0)
    {
      // Passing the caller values on explicitly keeps the list overload from replacing them with
      // this method's own file and line.
      await WriteAsync(logEvent, new List<TitleAndMessage>() { new TitleAndMessage(title, message) }, type, objects, category, action, label, mainValue, subValue, callerFilePath, callerMethod, callerLineNumber);
    }

    /// <summary>
    /// 見やすいようにハイフンで前後を囲む
    /// 
    /// -----------------
    /// TitleA : MessageA
    /// TitleB : MessageB
    /// TitleC : MessageC
    /// -----------------
    /// </summary>
    /// <param name="titleAndMessages"></param>
    /// <returns></returns>
    public static string CreateMessage(IEnumerable<TitleAndMessage> titleAndMessages)
    {
      // An empty sequence still yields the two dash lines joined by a newline. A null title or
      // message becomes an empty string through concatenation.
      var titleMessageStrings = titleAndMessages.Select(item => item.Title + " : " + item.Message);
      var boundaryLines = "--------------------";
      return string.Join(System.Environment.NewLine, titleMessageStrings.Prepend(boundaryLines).Append(boundaryLines));
    }
  }
}
