/*
 * How a deduction amount is given: inherited, a fixed value, a percentage, or a formula yielding
 * either one.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities {
    public enum DeductionValueKindEnumeration {

        /// <summary>
        /// Zero, so an unset deduction kind reads as inherited rather than empty.
        /// </summary>
        [Display(Name = "Herdado")]
        Herdado = 0,

        [Display(Name = "Valor")]
        Valor = 1,

        [Display(Name = "Percentagem")]
        Percentagem = 2,

        [Display(Name = "Fórmula Valor")]
        FormulaDeValor = 3,

        [Display(Name = "Fórmula Percentagem")]
        FormulaDePercentagem = 4,
    }
}
