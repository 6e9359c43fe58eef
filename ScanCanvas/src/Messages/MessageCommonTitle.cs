using ScanCanvas.Messages;

namespace ScanCanvas
{
    /// <summary>
    /// 受信を止めるときに使うメッセージのコードです。
    /// </summary>
    public static class MessageCommonTitle
    {
        /// <summary>
        /// オブジェクト作成のメッセージのコードです。
        /// </summary>
        public const int ObjectCreate = (int)SCMessageType.SCObject_Create;
    }
}
