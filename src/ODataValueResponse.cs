/*
 * Maps a reply whose items arrive in "value" and whose total arrives in "@odata.count", and builds
 * the query address for that form.
 */
namespace Ixriren.HumanResources.GotoPayroll
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class ODataValueResponse<T>
    {
        /// <summary>
        /// SourceCount is a plain int, so a reply without the field leaves it at 0.
        /// </summary>
        [JsonProperty("@odata.count")]
        public int SourceCount { set; get; }

        [JsonProperty("value")]
        public ICollection<T> Items { set; get; }

        /// <summary>
        /// Unlike ODataResponse.OdataUrl, this prefixes selectFields with "$select=" and requests
        /// the total with $count=true. For example, ("svc", "a,b", null) gives
        /// "svc/odata?$select=a,b&amp;$count=true".
        /// </summary>
        public static string OdataUrl(string service, string selectFields, string filterFields, params string[] otherFields)
        {
            if (string.IsNullOrWhiteSpace(service))
            {
                throw new System.ArgumentNullException(nameof(service));
            }

            if (string.IsNullOrWhiteSpace(selectFields))
            {
                throw new System.ArgumentNullException(nameof(selectFields));
            }

            selectFields = string.Format("$select={0}", selectFields);

            var otherQuery = "";

            if (!string.IsNullOrWhiteSpace(filterFields))
            {
                filterFields = string.Format("&$filter={0}", filterFields);
            }

            if (otherFields.Length != 0)
            {
                otherQuery = string.Format("&{0}", string.Join("&", otherFields));
            }

            return string.Format("{0}/odata?{1}{2}{3}&$count=true", service.Trim('/'), selectFields, filterFields, otherQuery);
        }
    }
}
