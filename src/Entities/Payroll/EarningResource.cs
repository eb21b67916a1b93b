using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    /// <summary>
    /// Represents a EarningResource.
    /// </summary>
    public class EarningResource
    {
        /// <summary>
        /// Código da remuneração.
        /// </summary>        
        [JsonProperty("earningKey")]
        public virtual string EarningKey
        {
            // Payroll-service earning code.
            get; set;
        }

        /// <summary>
        /// Nome da remuneração.
        /// </summary>
        [JsonProperty("name")]
        public virtual string Name
        {
            get; set;
        }

        /// <summary>
        /// Natureza da remuneração.
        /// </summary>
        [JsonProperty("nature")]
        public virtual string Nature
        {
            get; set;
        }

        /// <summary>
        /// Agregação da remuneração.
        /// </summary>
        [JsonProperty("aggregation")]
        public virtual string Aggregation
        {
            get; set;
        }

        /// <summary>
        /// Tipo de conta da remuneração.
        /// </summary>
        [JsonProperty("earningAccountType")]
        public virtual string EarningAccountType
        {
            // Account type as sent by the service.
            get; set;
        }


        /// <summary>
        /// Remunerações por período.
        /// </summary>
        [JsonProperty("periodEarnings")]
        public ICollection<PeriodEarningResource> PeriodEarnings { get; set; } = new Collection<PeriodEarningResource>();

    }
}
