/*
 * JSON shape of a professional category: its key, its name and its country.
 */
using Newtonsoft.Json;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    public class ProfessionalCategoryResource
    {
        [JsonProperty("professionalCategoryKey")]
        public virtual string ProfessionalCategoryKey { get; set; }
        [JsonProperty("name")]
        public virtual string Name { get; set; }
        [JsonProperty("country")]
        public virtual string Country { get; set; }
    }
}
