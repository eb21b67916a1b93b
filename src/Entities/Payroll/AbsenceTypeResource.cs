using Newtonsoft.Json;
using System.ComponentModel;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    /// <summary>
    /// Represents a AbsenceTypeResource.
    /// </summary>
    [Description("Tipo de Ausência")]
    public class AbsenceTypeResource
    {
        /// <summary>
        /// Código do tipo de ausência.
        /// </summary> 
        [JsonProperty("absenceTypeKey")]
        public virtual string AbsenceTypeKey { get; set; }

        /// <summary>
        /// Nome do tipo de ausência.
        /// </summary>
        [JsonProperty("name")]
        public virtual string Name { get; set; }

        /// <summary>
        /// Indica se a ausência reduz da duração do trabalho.
        /// </summary>
        [JsonProperty("reduceWorkTime")]
        public virtual bool? ReduceWorkTime { get; set; }

        /// <summary>
        /// Indica se a chave reduzir da duração do trabalho está editável.
        /// </summary>
        [JsonProperty("isEditableReduceWorkTime")]
        public virtual bool? IsEditableReduceWorkTime { get; set; }

        /// <summary>
        /// Percentagem a ser preenchida de acordo com o tipo de ausência.
        /// </summary>
        [JsonProperty("percentage")]
        public virtual decimal? Percentage { get; set; }

        /// <summary>
        /// É obrigatório preencher a duração em horas para a ausência.
        /// </summary>
        [JsonProperty("inHours")]
        public virtual bool? InHours { get; set; }

        /// <summary>
        /// É obrigatório preencher a duração em dias para a ausência.
        /// </summary>
        [JsonProperty("inDays")]
        public virtual bool? InDays { get; set; }

        /// <summary>
        /// É obrigatório preencher a duração em meios dias para a ausência.
        /// </summary>
        [JsonProperty("inHalfDays")]
        public virtual bool? InHalfDays { get; set; }
        /// <summary>
        /// Vista a que a tag se destina.
        /// </summary>
        [JsonProperty("tagView")]
        public virtual string TagView { get; set; }

        /// <summary>
        /// Se true Reduz o vencimento a pagar.
        /// </summary>
        [JsonProperty("reducePaidTime")]
        public virtual bool? ReducePaidTime { get; set; }


        /// <summary>
        /// Tipo de ausência injustificada.
        /// </summary>
        [JsonProperty("unjustifiedTime")]
        public virtual bool? UnjustifiedTime { get; set; }

        /// <summary>
        /// Indica se a ausência contribui para o absentismo.
        /// </summary>
        [JsonProperty("contributesAbsenteeism")]
        public virtual bool? ContributesAbsenteeism { get; set; }

        /// <summary>
        /// Se true calcula complemento a receber.
        /// </summary>
        [JsonProperty("hasSupplement")]
        public virtual bool? HasSupplement { get; set; }

        /// <summary>
        /// Percentagem que determina o complemento a receber.
        /// </summary>
        [JsonProperty("supplement")]
        public virtual string Supplement { get; set; }
    }
}
