/*
 * Identity document kinds: national ID, passport, foreign ID and residence permit. Each has a
 * Portuguese label, and Nenhum is the zero default for an unset type.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities {
    public enum DocumentTypeEnumeration {

        [Display(Name = "Nenhum")]
        Nenhum = 0,

        [Display(Name = "Identificação Nacional")]
        IdentificaçãoNacional = 1,

        [Display(Name = "Passaporte")]
        Passaporte = 2,

        [Display(Name = "Identificação Estrangeira")]
        IdentificaçãoEstrangeira = 3,

        [Display(Name = "Autorização de Residência")]
        AutorizaçãoDeResidência = 4,
    }
}
