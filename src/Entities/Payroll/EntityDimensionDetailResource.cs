/*
 * A JSON-mapped pair of a dimension code and its description, listed inside a payroll core setup.
 */
using Newtonsoft.Json;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    public class EntityDimensionDetailResource
    {
        [JsonProperty("dimension")]
        public virtual string Dimension { get; set; }
        [JsonProperty("dimensionDescription")]
        public virtual string DimensionDescription { get; set; }
    }
}
