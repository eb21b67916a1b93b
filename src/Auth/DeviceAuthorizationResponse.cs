/*
 * Maps the JSON reply of an OAuth 2.0 device authorization request onto properties via
 * Newtonsoft.Json names.
 */
using Newtonsoft.Json;

namespace Ixriren.HumanResources.GotoPayroll.Auth
{
    class DeviceAuthorizationResponse
    {
        [JsonProperty(PropertyName = "device_code")]
        public string DeviceCode { get; set; }
        [JsonProperty(PropertyName = "user_code")]
        public string UserCode { get; set; }
        [JsonProperty(PropertyName = "verification_uri_complete")]
        public string VerificationUriComplete { get; set; }
        /// <summary>
        /// Polling interval in seconds; if the field is absent it stays 0.
        /// </summary>
        [JsonProperty(PropertyName = "interval")]
        public int Interval { get; set; }
    }
}
