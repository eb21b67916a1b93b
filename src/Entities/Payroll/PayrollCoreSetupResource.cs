/*
 * Carries a company's core payroll setup in JSON form: whether receipts print in duplicate, plus
 * the journal type, base non-working days, base schedule and work rule set. Each of those four is
 * a code next to its description. The setup also holds the list of entity dimension details.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    public class PayrollCoreSetupResource
    {
        [JsonProperty("duplicateReceiptPrinting")]
        public virtual bool DuplicateReceiptPrinting { get; set; }
        [JsonProperty("company")]
        public virtual string Company { get; set; }
        [JsonProperty("journalType")]
        public virtual string JournalType { get; set; }
        [JsonProperty("journalTypeDescription")]
        public virtual string JournalTypeDescription { get; set; }
        [JsonProperty("baseNonWorkingDays")]
        public virtual string BaseNonWorkingDays { get; set; }
        [JsonProperty("baseNonWorkingDaysDescription")]
        public virtual string BaseNonWorkingDaysDescription { get; set; }
        [JsonProperty("baseSchedule")]
        public virtual string BaseSchedule { get; set; }
        [JsonProperty("baseScheduleDescription")]
        public virtual string BaseScheduleDescription { get; set; }
        [JsonProperty("workRuleSet")]
        public virtual string WorkRuleSet { get; set; }
        [JsonProperty("workRuleSetDescription")]
        public virtual string WorkRuleSetDescription { get; set; }
        [JsonProperty("entityDimensionDetails")]
        public ICollection<EntityDimensionDetailResource> EntityDimensionDetails { get; set; } = new List<EntityDimensionDetailResource>();
    }
}
