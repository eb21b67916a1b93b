/*
 * The three benefit balances an account can target, numbered from zero, each with a Portuguese
 * label.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities
{
    public enum BenefitAccountTarget
    {
        [Display(Name = "Férias")]
        Ferias = 0,
        [Display(Name = "Sub. Férias")]
        SubFerias = 1,
        [Display(Name = "Sub. Natal")]
        SubNatal = 2,
    }
}
