/*
 * Plain data shapes for JSON server responses, filled by Newtonsoft.Json. CommonJson wraps a
 * payload together with a success flag and error details. AccessaryInfoJson is the array that
 * AccessaryActivationInfo turns into feature flags, and the agreement types report whether the
 * user must accept a newer document.
 */
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace RenveLor.Core.Models.Canvas
{
    /// <summary>
    /// Response envelope: Data holds the payload, typed by T, and Error holds the failure details.
    /// </summary>
    public class CommonJson<T>
    {
        public bool Success { get; set; }
        public T Data { get; set; }
        public ErrorJson Error { get; set; }
    }

    public class AuthByOpenIdJson
    {
        public string AccessCode { get; set; }
        public bool CompletedSignup { get; set; }
        public string UserName { get; set; }
    }

    public class AuthByCodeJson
    {
    }

    public class AccesaryInfoDetailJson
    {
        public string RoleName { get; set; }
        /// <summary>
        /// The JSON key is isActivated, not the property name Activated.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("isActivated")]
        public bool Activated { get; set; }
    }

    /// <summary>
    /// Derives from List so that a bare JSON array deserialises straight into it.
    /// </summary>
    public class AccessaryInfoJson : List<AccesaryInfoDetailJson>
    {

    }

    public class AuthUrlJson
    {
        public string AuthUrl { get; set; }
    }

    public abstract class AgreementJson
    {
        public abstract string CurrentId { get; }
        public abstract string LatestId { get; }

        public string Url { get; set; }
        /// <summary>
        /// Agreement is needed whenever the two ids differ by ordinal string comparison. Two null
        /// ids count as equal, so no agreement is needed; one null id against a value does require
        /// agreement.
        /// </summary>
        public bool NeedAgree => CurrentId != LatestId;
    }

    public class TermsJson : AgreementJson
    {
        public string CurrentTermsId { get; set; }
        public string LatestTermsId { get; set; }

        public override string CurrentId => CurrentTermsId;
        public override string LatestId => LatestTermsId;
    }

    public class PrivacyPolicyJson : AgreementJson
    {
        public string CurrentPrivacyPolicyId { get; set; }
        public string LatestPrivacyPolicyId { get; set; }

        public override string CurrentId => CurrentPrivacyPolicyId;
        public override string LatestId => LatestPrivacyPolicyId;
    }

    public class DataTransferJson
    {
        public string UniqueCode { get; set; }
    }

    public class FcmDataJson
    {
        public string Data { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
    }

    public class FirmwareJson
    {
        public string Version { get; set; }     
        public string Href { get; set; }
        /// <summary>
        /// Size is kept as text, exactly as received.
        /// </summary>
        public string Size { get; set; }

    }
}
