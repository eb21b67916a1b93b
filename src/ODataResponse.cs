/*
 * Describes a JSON reply carrying "count" and "items", and builds query addresses for services
 * that answer in that form. OdataUrl and OdataUrlMetadata both end the query with
 * $inlinecount=allpages.
 */
namespace Ixriren.HumanResources.GotoPayroll
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class ODataResponse<T>
    {
        private int? _count;

        [JsonProperty("count")]
        public int? Count
        {
            get => _count;
            // Assigning null stores the number of Items instead, so Items must already be set when
            // a null count is assigned. A given number is kept as is.
            set => _count = value ?? Items.Count;
        }

        [JsonProperty("items")]
        public ICollection<T> Items { get; set; }

        /// <summary>
        /// selectFields is inserted as given, so the caller supplies the whole query part, such as
        /// "$select=a". For example, ("svc/", "$select=a", "x eq 1", "$top=10") gives
        /// "svc/odata?$select=a&amp;$filter=x eq 1&amp;$top=10&amp;$inlinecount=allpages". Nothing
        /// is URL-encoded.
        /// </summary>
        public static string OdataUrl(string service, string selectFields, string filterFields = null, params string[] otherFields)
        {
            if (string.IsNullOrWhiteSpace(service))
            {
                throw new System.ArgumentNullException(nameof(service));
            }

            if (string.IsNullOrWhiteSpace(selectFields))
            {
                throw new System.ArgumentNullException(nameof(selectFields));
            }

            var otherQuery = "";

            if (!string.IsNullOrWhiteSpace(filterFields))
            {
                filterFields = string.Format("&$filter={0}", filterFields);
            }

            if (otherFields.Length != 0)
            {
                otherQuery = string.Format("&{0}", string.Join("&", otherFields));
            }

            // Trim('/') removes slashes from both ends of service, so "/svc/" and "svc" give the
            // same prefix.
            return string.Format("{0}/odata?{1}{2}{3}&$inlinecount=allpages", service.Trim('/'), selectFields, filterFields, otherQuery);
        }

        /// <summary>
        /// Uses the same layout as OdataUrl, but with $metadata in place of the selection.
        /// </summary>
        public static string OdataUrlMetadata(string service, string filterFields, params string[] otherFields)
        {
            if (string.IsNullOrWhiteSpace(service))
            {
                throw new System.ArgumentNullException(nameof(service));
            }

            var otherQuery = "";

            if (!string.IsNullOrWhiteSpace(filterFields))
            {
                filterFields = string.Format("&$filter={0}", filterFields);
            }

            if (otherFields.Length != 0)
            {
                otherQuery = string.Format("&{0}", string.Join("&", otherFields));
            }

            return string.Format("{0}/odata?$metadata{1}{2}&$inlinecount=allpages", service.Trim('/'), filterFields, otherQuery);
        }
    }
}
