/*
 * Shape of an incoming web message: "action" names its kind, and "value" holds an untyped payload.
 */
using Newtonsoft.Json;

namespace RenveLor.Core.ViewModels.Web
{
    [JsonObject]
    public class Web2AppCommunicationResult
    {
        [JsonProperty("action")]
        public string Action { get; set; }

        [JsonProperty("value")]
        public object Value { get; set; }
    }
}
