/*
 * Units for counting a quantity: hours, days or half days, each with a Portuguese label. None is
 * zero.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities
{
    public enum UnitEnumeration
    {
        [Display(Name = "Nenhum")]
        None = 0,
        [Display(Name = "Horas")]
        Hours = 1,
        [Display(Name = "Dias")]
        Days = 2,
        [Display(Name = "Meios Dias")]
        HalfDays = 3,
    }
}
