/*
 * Timing choices with Portuguese labels and Nenhum as zero.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities {
    public enum CustomTimingEnumeration {

        [Display(Name = "Nenhum")]
        Nenhum = 0,

        [Display(Name = "Antecipado")]
        Antecipado = 1,

        [Display(Name = "Regular")]
        Regular = 2,

        [Display(Name = "Posterior")]
        Posterior = 3,

        /// <summary>
        /// Values 1 to 3 match TimingEnumeration, so a cast between them keeps its meaning;
        /// Herdado, 4, has no match there.
        /// </summary>
        [Display(Name = "Herdado")]
        Herdado = 4,
    }
}
