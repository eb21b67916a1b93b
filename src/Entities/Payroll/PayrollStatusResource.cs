/*
 * JSON shape of a company's payroll status: company and country codes, whether payroll is active,
 * and the natural key.
 */
using Newtonsoft.Json;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    public class PayrollStatusResource
    {
        [JsonProperty("company")]
        public virtual string Company { get; set; }
        [JsonProperty("country")]
        public virtual string Country { get; set; }
        [JsonProperty("isActive")]
        public virtual bool IsActive { get; set; }
        [JsonProperty("naturalKey")]
        public virtual string NaturalKey { get; set; }
    }
}
