/*
 * How the hourly wage is obtained: regular calculation or fixed value, with None as zero.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities {
    public enum HourlyWageFormulaEnumeration {
        [Display(Name = "Nenhum")]
        None = 0,
        [Display(Name = "Regular")]
        Regular = 1,
        [Display(Name = "Valor Fixo")]
        FixedValue = 2,
    }
}
