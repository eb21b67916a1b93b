/*
 * One value of a dimension: its key, its description and the dimension it belongs to, mapped to
 * JSON.
 */
using Newtonsoft.Json;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    public class DimensionValue
    {
        [JsonProperty("dimensionValueKey")]
        public string DimensionValueKey { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("dimension")]
        public string Dimension { get; set; }

    }
}
