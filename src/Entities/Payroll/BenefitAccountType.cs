using System.ComponentModel;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    /// <summary>
    /// Represents a BenefitAccountType.
    /// </summary>
    [Description("Tipo de Conta de Benefício")]
    public class BenefitAccountType
    {
        /// <summary>
        /// Código externo.
        /// </summary>
        public string BenefitAccountTypeKey { get; set; }
        /// <summary>
        /// Indica se valida o saldo mínimo.
        /// </summary>
        public bool BalanceMinValidate { get; set; }
        /// <summary>
        /// Valor do benefício deduzido.
        /// </summary>
        public string DebitAbsence { get; set; }

    }
}
