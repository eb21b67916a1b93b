/*
 * Holds a total and its split into dimension-set allocations, read and written as JSON under
 * "total" and "dimensionAllocation".
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    internal class DimensionAllocation
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DimensionAllocation()
        {
            // Starts with an empty collection, so allocations can be added without a null check.
            DimensionAllocations = new Collection<DimensionSetAllocation>();
        }


        [JsonProperty("total")]
        public decimal Amount { get; set; }



        [JsonProperty("dimensionAllocation")]
        public Collection<DimensionSetAllocation> DimensionAllocations { get; set; }
    }
}
