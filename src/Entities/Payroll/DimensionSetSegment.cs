/*
 * Pairs a dimension key and a value, each with a description; the JSON names differ, so
 * DimensionValue maps to "value".
 */
using Newtonsoft.Json;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    public class DimensionSetSegment
    {


        [JsonProperty("key")]
        public string DimensionKey { get; set; }

        [JsonProperty("keyDescription")]
        public string KeyDescription { get; set; }

        [JsonProperty("value")]
        public string DimensionValue { get; set; }

        [JsonProperty("description")]
        public string ValueDescription { get; set; }



    }
}
