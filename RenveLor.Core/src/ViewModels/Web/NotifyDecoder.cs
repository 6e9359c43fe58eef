/*
 * Maps a notification key to a NotifyDecodeResult that carries the matching action and the value
 * exactly as received. Unknown keys give null.
 */
namespace RenveLor.Core.ViewModels.Web
{
    public class NotifyDecoder
    {
        public NotifyDecodeResult Decode(string key, object value)
        {
            var notifyResult = default(NotifyDecodeResult);
            // Keys must match exactly, including case; any other key leaves notifyResult null, and
            // GeneralWeb2AppDecoder skips it.
            switch (key)
            {
                case "registerFinished":
                    notifyResult =
                        new NotifyDecodeResult() { Action = NotifyDecodeAction.RegisterFinished, Data = value };
                    break;
                case "fileDownloadStart":
                    notifyResult =
                        new NotifyDecodeResult() { Action = NotifyDecodeAction.FileDownloadStart, Data = value };
                    break;
                case "fileDownloadFinished":
                    notifyResult =
                        new NotifyDecodeResult() { Action = NotifyDecodeAction.FileDownloadFinished, Data = value };
                    break;
                case "accountDeleted":
                    notifyResult =
                        new NotifyDecodeResult() { Action = NotifyDecodeAction.AccountDeleted, Data = value };
                    break;
            }
            return notifyResult;
        }
    }

    public class NotifyDecodeResult
    {
        public NotifyDecodeAction Action { get; set; }

        /// <summary>
        /// Holds whatever JSON deserialization produced for the entry, typically a JSON token,
        /// string, number or null.
        /// </summary>
        public object Data { get; set; }
    }
}
