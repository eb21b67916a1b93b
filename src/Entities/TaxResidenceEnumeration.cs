/*
 * Tax residence regions: mainland Portugal, Azores, Madeira, or non-resident. Short member codes
 * get full Portuguese names through Display.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities {
    public enum TaxResidenceEnumeration {
        [Display(Name = "Nenhum")]
        Nenhum = 0,
        [Display(Name = "Portugal Continental")]
        PTC = 1,
        [Display(Name = "Açores")]
        PTA = 2,
        [Display(Name = "Madeira")]
        PTM = 3,
        [Display(Name = "Não Residente")]
        NãoResidente = 4
    }
}
