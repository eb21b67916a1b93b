/*
 * Contract duration types: fixed term, permanent or open term. English member names are shown in
 * Portuguese through Display.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities {
    public enum TypeContractEnumeration {
        [Display(Name = "Nenhum")]
        None = 0,
        [Display(Name = "Termo certo")]
        LimitedTerm = 1,
        [Display(Name = "Permanente")]
        Permanent = 2,
        [Display(Name = "Termo incerto")]
        OpenTerm = 3
    }
}
