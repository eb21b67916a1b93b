using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace Ixriren.HumanResources.GotoPayroll.Auth
{
    /// <summary>
    /// The identity server's token reply. It is kept in the user settings, so ValidUntil is stored
    /// as it was computed when the token arrived.
    /// </summary>
    public class TokenResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Read from the reply only; setting it fixes ValidUntil at now plus these seconds.
        /// </summary>
        [JsonProperty("expires_in"), XmlIgnore]
        public int ExpiresIn
        {
            get => (int)Math.Max(0, (ValidUntil - DateTime.Now).TotalSeconds);
            set => ValidUntil = DateTime.Now.AddSeconds(value);
        }

        [JsonIgnore]
        public DateTime ValidUntil { get; set; }
    }

    public class TokenErrorResponse
    {
        [JsonProperty("error")]
        public string Error { get; set; }
    }
}
