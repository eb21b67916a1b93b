/*
 * Whether an earning amount is a fixed value or a formula, with Nenhum as zero.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities {
    public enum EarningValueKindEnumeration {
        [Display(Name = "Nenhum")]
        Nenhum = 0,
        [Display(Name = "Valor")]
        Valor = 1,
        [Display(Name = "Fórmula")]
        Fórmula = 2
    }
}
