/*
 * How a contract's benefit account debit is set: not defined, inherited, or computed by a formula.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities
{
    public enum ContractBenefitAccountDebitFormulaKindEnumeration
    {
        [Display(Name = "N/A")]
        NaoDefenido = 0,
        [Display(Name = "Herdado")]
        Herdado = 1,
        [Display(Name = "Fórmula")]
        Fórmula = 2
    }
}
