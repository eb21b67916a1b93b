using Newtonsoft.Json;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    /// <summary>
    /// Represents a ContractTypeResource.
    /// </summary>
    public class ContractTypeResource
    {
        /// <summary>
        /// Obtém ou define o código do tipo de contrato.
        /// </summary>        
        [JsonProperty("contractTypeKey")]
        public virtual string ContractTypeKey { get; set; }

        /// <summary>
        /// Obtém ou define o nome.
        /// </summary>
        [JsonProperty("name")]
        public virtual string Name { get; set; }

        /// <summary>
        /// Obtém ou define o tipo de contrato.
        /// </summary>
        [JsonProperty("typeContract")]
        public virtual TypeContractEnumeration TypeContract { get; set; }

        /// <summary>
        /// Obtém ou define a descrição do tipo de contrato.
        /// </summary>
        [JsonProperty("typeContractDescription")]
        public virtual string TypeContractDescription { get; set; }
    }
}
