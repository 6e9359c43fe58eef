/*
 * Parses a message from the web side into an action name and a payload, splits the payload into
 * key/value entries, and passes each entry to the query or notify decoder. Each result is reported
 * through the matching callback. The raw content first goes through DecodeCommunicationString, so
 * Base64 text is read as UTF-8 and any other text is used as it stands. Any exception during
 * parsing, decoding or a callback is swallowed. Malformed input therefore produces no callback and
 * no error.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RenveLor.Core.ViewModels.Web
{
    /// <summary>
    /// Web messages decoding from Web to App according to records.
    /// Warning: This message return is not useable to resend the message.
    /// Usually, used as a replier.
    /// </summary>
    public class GeneralWeb2AppDecoder
    {
        /// <summary>
        /// Both sub-decoders hold no state, so one instance of each serves every Decode call.
        /// </summary>
        private readonly QueryDecoder queryDecoder = new QueryDecoder();
        private readonly NotifyDecoder notifyDecoder = new NotifyDecoder();

        /// <summary>
        /// Subscribers receive one result per entry in the payload, in dictionary order.
        /// </summary>
        public Action<QueryDecodeResult> QueryDecodeFinishAction;
        public Action<NotifyDecodeResult> NotifyDecodeFinishAction;

        public void Decode(string content)
        {
            try
            {
                Web2AppCommunicationResult obj = JsonConvert.DeserializeObject<Web2AppCommunicationResult>(GeneralWebCommunicationUtil.DecodeCommunicationString(content));
                string act = obj.Action;
                // Any action other than "query" or "notify" matches no case and ends without a
                // callback.
                switch (act)
                {
                    case "query":
                        // Value is deserialized as an untyped object, so it is serialized back to
                        // JSON and read again to get a string-keyed dictionary; a payload that is
                        // not a JSON object throws here and lands in the catch.
                        Dictionary<string, object> queryResults =
                            JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(obj.Value));
                        foreach (var queryKeyPair in queryResults)
                        {
                            QueryDecodeResult queryResult = queryDecoder.Decode(queryKeyPair.Key, queryKeyPair.Value);
                            // QueryDecoder returns null for unknown keys, and that null is still
                            // passed to the callback, unlike the notify branch.
                            QueryDecodeFinishAction?.Invoke(queryResult);
                        }
                        break;
                    case "notify":
                        Dictionary<string, object> notifyResults =
                            JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(obj.Value));
                        // An exception thrown by a callback stops the loop, so the remaining
                        // entries are silently dropped.
                        foreach (var notifyKeyPair in notifyResults)
                        {
                            NotifyDecodeResult notifyResult = notifyDecoder.Decode(notifyKeyPair.Key, notifyKeyPair.Value);
                            // NotifyDecoder returns null for unrecognised keys; those entries are
                            // skipped.
                            if (notifyResult != null)
                            {
                                NotifyDecodeFinishAction?.Invoke(notifyResult);
                            }
                        }
                        break;
                }
            }
            catch
            {
                //自访问的是WebApp，即便收到的消息非本App设计内，也不应抛出错误
            }
        }
    }
}
