/*
 * Timing choices: in advance, regular or later, with None as zero. CustomTimingEnumeration reuses
 * values 1 to 3.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities {
    public enum TimingEnumeration {
        [Display(Name = "Nenhum")]
        None = 0,
        [Display(Name = "Antecipado")]
        Advance = 1,
        [Display(Name = "Regular")]
        Regular = 2,
        [Display(Name = "Posterior")]
        Posterior = 3
    }
}
