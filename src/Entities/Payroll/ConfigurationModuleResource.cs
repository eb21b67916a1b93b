using Newtonsoft.Json;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    /// <summary>
    /// Represents a Configuration Module.
    /// </summary>
    internal class ConfigurationModuleResource
    {

        /// <summary>
        /// Codigo da empresa.
        /// </summary> 
        [JsonProperty("company")]
        public virtual string Company { get; set; }

        /// <summary>
        /// Obtém ou define o campo AT da empresa.
        /// </summary>
        [JsonProperty("atParty")]
        public virtual string ATParty { get; set; }

        /// <summary>
        /// Obtém ou define o campo SegSoc da empresa.
        /// </summary>
        [JsonProperty("segSocParty")]
        public virtual string SegSocParty { get; set; }


    }
}
