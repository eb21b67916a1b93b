/*
 * Whether a quantity is a fixed value or a formula; Nenhum, zero, means neither.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities
{
    public enum QuantityKindEnumeration
    {
        [Display(Name = "Nenhum")]
        Nenhum = 0,
        [Display(Name = "Valor")]
        Valor = 1,
        [Display(Name = "Fórmula")]
        Fórmula = 2,
    }
}
