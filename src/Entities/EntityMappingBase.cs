/*
 * Base for entities identified by a key and a name, serialized to JSON as naturalKey, name,
 * description and company. Company is hidden from property grids and XML output, and Name falls
 * back to the private Description.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace Ixriren.HumanResources.GotoPayroll.Entities
{
    public class EntityMappingBase
    {
        private string name;
        [Browsable(false)]
        [XmlIgnore]
        [JsonProperty("company")]
        public string Company { get; set; }

        [DisplayName("Código")]
        [JsonProperty("naturalKey")]
        public string Key { get; set; }

        [DisplayName("Nome")]
        [JsonProperty("name")]
        public string Name { get => name ?? Description; set => name = value; }

        [DisplayName("Descrição")]
        [JsonProperty("description")]
        private string Description { get; set; }

        public EntityMappingBase() { }

        public EntityMappingBase(string key, string name)
        {
            Key = key;
            Name = name;
            Description = name;
        }

        public override string ToString()
        {
            return this.ToKey();
        }
    }
}
