/*
 * Kinds of entry on a benefit account, each with a Portuguese label read through the Display
 * attribute. Values go in steps of five or ten rather than one after another.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities
{
    public enum BenefitAccountEntryTypeEnumeration
    {
        [Display(Name = "Nenhum")]
        Nenhum = 0,
        /// <summary>
        /// SaldoInicial is 5, so it sorts after Nenhum but before every credit and debit.
        /// </summary>
        [Display(Name = "Saldo Inicial")]
        SaldoInicial = 5,
        [Display(Name = "Crédito (Processamento)")]
        CréditoDeProcessamento = 10,
        [Display(Name = "Crédito (Utilizador)")]
        CréditoDeUtilizador = 20,
        [Display(Name = "Débito (Utilizador)")]
        DébitoDeUtilizador = 30,
        [Display(Name = "Ausência")]
        Ausência = 40,
        [Display(Name = "Débito (Processamento)")]
        DébitoDeProcessamento = 50,
    }
}
