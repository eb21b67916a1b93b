/*
 * Department key and description, bound to the JSON names "departmentKey" and "description".
 */
using Newtonsoft.Json;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    public class DepartmentResource
    {
        [JsonProperty("departmentKey")]
        public virtual string DepartmentKey { get; set; }

        [JsonProperty("description")]
        public virtual string Description { get; set; }
    }
}
