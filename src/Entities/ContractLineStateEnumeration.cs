/*
 * States of a contract line: scheduled, active, executed, aborted or ignored. Nenhum is the zero
 * default, and each value has a Portuguese label.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities
{
    public enum ContractLineStateEnumeration
    {
        [Display(Name = "Nenhum")]
        Nenhum = 0,
        [Display(Name = "Agendado")]
        Agendado = 1,
        [Display(Name = "Ativo")]
        Ativo = 2,
        [Display(Name = "Executado")]
        Executado = 3,
        [Display(Name = "Abortado")]
        Abortado = 4,
        [Display(Name = "Ignorado")]
        Ignorado = 5
    }
}
