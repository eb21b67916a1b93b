using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    /// <summary>
    /// Represents a ContractCumulatedResource.
    /// </summary>
    public class ContractCumulatedResource
    {

        /// <summary>
        /// Obtém ou define a chave do contrato.
        /// </summary>
        public string BaseEntityKey
        {
            // Alias of ContractKey so generic code can read the key without knowing the record
            // type.
            get
            {
                return ContractKey;
            }
        }

        /// <summary>
        /// Obtém ou define a chave do contrato.
        /// </summary>
        public string ContractKey { get; set; }

        /// <summary>
        /// Obtém ou define os dados acumulados dos contractos.
        /// </summary>
        public IEnumerable<ContractsCumulated> ContractCumulatedValues { get; set; } = new Collection<ContractsCumulated>();

    }
}
