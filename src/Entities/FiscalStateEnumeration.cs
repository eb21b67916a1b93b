/*
 * Fiscal marital status: married or de facto union, or any other case. Nenhum is the zero default.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities {
    public enum FiscalStateEnumeration {
        [Display(Name = "Nenhum")]
        Nenhum = 0,
        [Display(Name = "Casado ou Unido de Fato")]
        CasadoOuUnidoDeFato = 1,
        [Display(Name = "Outros")]
        Outros = 2
    }
}
