/*
 * Turns a "getDownloadPath" query reply into a list of strings. Any other key, or a value that
 * cannot be read as a string list, yields null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RenveLor.Core.ViewModels.Web
{
    public class QueryDecoder
    {
        public QueryDecodeResult Decode(string key, object value)
        {
            var queryResult = default(QueryDecodeResult);
            if (key == "getDownloadPath")
            {
                try
                {
                    // Round-trips through JSON to convert the untyped value; a JSON null gives a
                    // result whose Data is null, while an incompatible shape throws and leaves
                    // queryResult null.
                    List<string> pathResult = JsonConvert.DeserializeObject<List<string>>(JsonConvert.SerializeObject(value));
                    queryResult =
                        new QueryDecodeResult() { Action = QueryDecodeAction.GetDownloadPath, Data = pathResult };
                }
                catch { }
            }
            return queryResult;
        }
    }

    public class QueryDecodeResult
    {
        public QueryDecodeAction Action { get; set; }

        public object Data { get; set; }
    }
}
