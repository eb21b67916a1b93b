/*
 * One share of an allocation: an optional dimension set id, its percentage and amount, and the
 * dimension segments it covers, mapped to JSON.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    public class DimensionSetAllocation
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DimensionSetAllocation()
        {
            // Starts with an empty collection, so segments can be added right after construction.
            Dimensions = new Collection<DimensionSetSegment>();
        }

        [JsonProperty("dimensionSetId")]
        public Guid? DimensionSetId { get; set; }

        [JsonProperty("percentage")]
        public decimal Percentage { get; set; }

        [JsonProperty("amount")]
        public decimal Amount { get; set; }


        [JsonProperty("dimensions")]
        public Collection<DimensionSetSegment> Dimensions { get; set; }

    }
}
