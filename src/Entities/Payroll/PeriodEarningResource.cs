/*
 * JSON shape of an earning over a period: a start and an optional end date, and a quantity and a
 * money value. Each has a kind enumeration, with a formula string beside it.
 */
using Ixriren.HumanResources.GotoPayroll.Helpers;
using Newtonsoft.Json;
using System;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    public class PeriodEarningResource
    {
        [JsonProperty("startPeriod")]
        public virtual DateTime StartPeriod { get; set; }
        [JsonProperty("endPeriod")]
        public virtual DateTime? EndPeriod { get; set; }
        [JsonProperty("quantityValue")]
        public virtual decimal? QuantityValue { get; set; }
        [JsonProperty("valueMoney")]
        public virtual MoneyResource ValueMoney { get; set; }
        [JsonProperty("quantityKind")]
        public virtual QuantityKindEnumeration QuantityKind { get; set; }
        [JsonProperty("quantityFormula")]
        public virtual string QuantityFormula { get; set; }
        [JsonProperty("earningValueKind")]
        public virtual EarningValueKindEnumeration EarningValueKind { get; set; }
        [JsonProperty("valueFormula")]
        public virtual string ValueFormula { get; set; }
    }
}
