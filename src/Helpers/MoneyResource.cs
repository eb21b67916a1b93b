/*
 * Holds one money value in four fields. The nullable constructor copies the value into each field;
 * a null input leaves BaseAmount null and sets the other three to zero.
 */
using System;

namespace Ixriren.HumanResources.GotoPayroll.Helpers
{
    public class MoneyResource
    {
        public decimal Amount { get; set; }

        public decimal? BaseAmount { get; set; }

        public decimal ReportingAmount { get; set; }

        public decimal BindAmount { get; set; }

        public MoneyResource()
        {
        }

        public MoneyResource(decimal? amount)
        {
            Amount = amount ?? Decimal.Zero;
            BaseAmount = amount;
            ReportingAmount = amount ?? Decimal.Zero;
            BindAmount = amount ?? Decimal.Zero;
        }
    }
}
