/*
 * Contract lifecycle states. Member names are English while the Display labels are Portuguese;
 * Aborted is shown as Cancelado.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities
{
    public enum ContractStateEnumeration
    {
        /// <summary>
        /// Zero, so an unset state reads as None.
        /// </summary>
        [Display(Name = "Nenhum")]
        None = 0,
        [Display(Name = "Novo")]
        NewContract = 1,
        [Display(Name = "Ativo")]
        Active = 2,
        [Display(Name = "Cancelado")]
        Aborted = 3,
        [Display(Name = "Cessante")]
        Outgoing = 4,
        [Display(Name = "Terminado")]
        Finished = 5
    }
}
