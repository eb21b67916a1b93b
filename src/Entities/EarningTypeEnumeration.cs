/*
 * Earning types: none, dependent or pensioner, each with a Portuguese label.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities {
    public enum EarningTypeEnumeration {

        [Display(Name = "Nenhum")]
        Nenhum = 0,

        [Display(Name = "Dependente")]
        Dependente = 1,

        [Display(Name = "Pensionista")]
        Pensionista = 2,
    }
}
