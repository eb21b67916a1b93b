/*
 * Holds a company record read from JSON under camelCase names, with Codigo marked as the key, and
 * shows it as code and description joined by a dash.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Ixriren.HumanResources.GotoPayroll.Entities
{
  public class Company
  {
    [JsonProperty("id")]
    public Guid Id { get; set; }
    [JsonProperty("isActive")]
    public bool IsActive { get; set; }
    public bool Selected { get; set; }
    [JsonProperty("companyKey")]
    [Key]
    public string Codigo { get; set; }
    [JsonProperty("name")]
    public string Descricao { get; set; }
    [JsonProperty("country")]
    public string Country { get; set; }
    [JsonProperty("companyTaxID")]
    public string CompanyTaxID { get; set; }
    public string Categoria { get; set; }

    public override string ToString()
    {
      return $"{Codigo} - {Descricao}";
    }

    /// <summary>
    /// Left out of XML because it is computed on read: a Codigo of "001" gives "PRI001".
    /// </summary>
    [XmlIgnore]
    public string DBName => "PRI" + Codigo;
  }
}
