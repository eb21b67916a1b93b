/*
 * Holds one row of accumulated amounts for a contract as a bindable, selectable entity, and merges
 * rows that share an identity. Settable properties raise PropertyChanged under their own names,
 * while company and contract key are read through the linked Contract, so attaching a contract
 * changes the key the row reports. When AutoSelectDependencies is on, selecting the row selects
 * its contract, and the contract's Selected changes are copied back onto the row. The decimal
 * amounts are kept out of JSON and written through private MoneyResource wrappers instead.
 * ContractsCumulatedProcessor.Group collapses rows with equal keys into one row holding the summed
 * amounts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Ixriren.HumanResources.GotoPayroll.Properties;
using Newtonsoft.Json;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
  [Description("Acumulado")]
  public class ContractsCumulated : INotifyPropertyChanged, ISelectable
  {
    public event PropertyChangedEventHandler PropertyChanged;

    private bool _selecionado = true;

    /// <summary>
    /// Selecionado
    /// </summary>  
    [DisplayName("Selecionado")]
    [Category("Geral")]
    [JsonIgnore]
    public bool Selected
    {
      get { return _selecionado; }
      set
      {
        // The change check keeps repeated assignments silent. If the contract reports its own
        // Selected change back through the handler set up in Contract's setter, the echoed value
        // equals the current one, so the exchange stops here.
        if (_selecionado != value)
        {
          _selecionado = value;
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Selected"));
          // Only selection travels to the contract: setting true selects an unselected contract,
          // and setting false leaves the contract alone.
          if (AppConfiguration.Environment.AutoSelectDependencies && value && Contract != null)
          {
            if(!Contract.Selected)
              Contract.Selected = true;
          }
        }
      }
    }

    /// <summary>
    /// Empresa
    /// </summary>
    [DisplayName("Empresa")]
    [Category("Geral")]
    [Browsable(false)]
    [JsonIgnore]
    public string Company => this.Contract?.Company;

    /// <summary>
    /// Contrato
    /// </summary>
    [DisplayName("Contrato")]
    [Key]
    [Category("Geral")]
    [JsonIgnore]
    public string ContractKey => InnerContractKey;

    private string _innerContractKey;
    /// <summary>
    /// Inner Contrato
    /// </summary>
    [Browsable(false)]
    [JsonIgnore]
    public string InnerContractKey
    {
      // The linked contract's key wins, and the stored key is used only when there is no contract
      // or the contract's key is null. Example: a stored "A" with a contract keyed "B" reads "B",
      // and after detaching it reads "A".
      get
      {
        return Contract?.ContractKey ??
               _innerContractKey;
      }
      set
      {
        _innerContractKey = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ContractKey"));
      }
    }

    private Contract _contract;
    /// <summary>
    /// Keeps the exact delegate subscribed to the current contract so that the setter can remove
    /// that same instance. A freshly written lambda would not match, and the old contract would
    /// keep notifying this row.
    /// </summary>
    private PropertyChangedEventHandler _contractChanged;
    /// <summary>
    /// Classe de referencia: Contrato
    /// </summary>
    [Browsable(false)]
    [JsonIgnore]
    [System.Xml.Serialization.XmlIgnore]
    public Contract Contract
    {
      get { return _contract; }
      set
      {
        // The previous contract's handler is removed first, and null detaches the entry.
        if (_contract != null) _contract.PropertyChanged -= _contractChanged;
        _contract = value;
        // Listeners re-read ContractKey because it may now come from the new contract. The old
        // handler is removed before a new one is added, so assigning the same contract twice never
        // subscribes twice.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ContractKey"));
        if (_contract != null) _contract.PropertyChanged += _contractChanged = (sender, e) =>
        {
          // Copies the contract's Selected in both directions, so clearing the contract clears the
          // row. This differs from the row's own setter, which only pushes true. The captured
          // value is the contract this handler was attached to.
          if (AppConfiguration.Environment.AutoSelectDependencies)
            if (e.PropertyName == "Selected")
              Selected = value.Selected;
          if (e.PropertyName == "ContractKey")
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ContractKey"));
        };
      }
    }

    private int _year;
    /// <summary>
    /// Ano
    /// </summary>
    [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RES_FieldRequiredValidation")]
    [DisplayName("Ano")]
    [Category("Acumulados")]
    public int Year
    {
      get { return _year; }
      set
      {
        // Unlike Selected and Imported, this setter and the other value setters raise
        // PropertyChanged on every assignment, even when the value is unchanged.
        _year = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Year"));
      }
    }

    private string _deduction;
    /// <summary>
    /// Dedução
    /// </summary>
    [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RES_FieldRequiredValidation")]
    [DisplayName("Dedução")]
    [Category("Acumulados")]
    public string Deduction
    {
      get { return _deduction; }
      set
      {
        _deduction = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Deduction"));
      }
    }

    /// <summary>
    /// Inner Dedução
    /// </summary>
    [Browsable(false)]
    [JsonIgnore]
    public string InnerDeduction { get; set; }

    private string _earningNature;
    /// <summary>
    /// Natureza de Remuneração
    /// </summary>
    [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RES_FieldRequiredValidation")]
    [DisplayName("Natureza Remuneração")]
    [Category("Acumulados")]
    [MappItem(nameof(Mapp.EarningNatures))]
    public string EarningNature
    {
      get { return _earningNature; }
      set
      {
        _earningNature = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EarningNature"));
      }
    }

    /// <summary>
    /// Inner Natureza de Remuneração
    /// </summary>
    [Browsable(false)]
    [JsonIgnore]
    public string InnerEarningNature { get; set; }

    /// <summary>
    /// Valor base
    /// </summary>
    [DisplayName("Valor Base")]
    [Category("Acumulados")]
    [JsonIgnore]
    public decimal BaseValue => _subjectValue + _exemptValue + _freeValue;

    /// <summary>
    /// Subject, exempt and free values make up BaseValue, which is summed on each read and has no
    /// field of its own; employee and company values are left out. Example: 100, 20 and 5 give a
    /// base of 125.
    /// </summary>
    private decimal _subjectValue;
    /// <summary>
    /// Valor Sujeito
    /// </summary>
    [DisplayName("Valor Sujeito")]
    [Category("Acumulados")]
    [JsonIgnore]
    public decimal SubjectValue
    {
      get { return _subjectValue; }
      set
      {
        _subjectValue = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SubjectValue"));
      }
    }

    /// <summary>
    /// Valor Sujeito
    /// </summary>   
    [JsonProperty("subjectValue")]
    [System.Xml.Serialization.XmlIgnore]
    private Helpers.MoneyResource SubjectValueMoney => new Helpers.MoneyResource(SubjectValue);

    private decimal _exemptValue;
    /// <summary>
    /// Valor Isento
    /// </summary>
    [DisplayName("Valor Isento")]
    [Category("Acumulados")]
    [JsonIgnore]
    public decimal ExemptValue
    {
      get { return _exemptValue; }
      set
      {
        _exemptValue = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ExemptValue"));
      }
    }

    /// <summary>
    /// Json.NET writes this private wrapper as "exemptValue" in place of the ignored decimal,
    /// building a new MoneyResource on each read. The other amounts follow the same pattern.
    /// </summary>
    [JsonProperty("exemptValue")]
    [System.Xml.Serialization.XmlIgnore]
    private Helpers.MoneyResource ExemptValueMoney => new Helpers.MoneyResource(ExemptValue);

    private decimal _freeValue;
    /// <summary>
    /// Valor Não Sujeito
    /// </summary>
    [DisplayName("Valor Não Sujeito")]
    [Category("Acumulados")]
    [JsonIgnore]
    public decimal FreeValue
    {
      get { return _freeValue; }
      set
      {
        _freeValue = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FreeValue"));
      }
    }

    [JsonProperty("freeValue")]
    [System.Xml.Serialization.XmlIgnore]
    private Helpers.MoneyResource FreeValueMoney => new Helpers.MoneyResource(FreeValue);

    private decimal _employeeValue;
    /// <summary>
    /// Valor Colaborador
    /// </summary>
    [DisplayName("Valor Colaborador")]
    [Category("Acumulados")]
    [JsonIgnore]
    public decimal EmployeeValue
    {
      get { return _employeeValue; }
      set
      {
        _employeeValue = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EmployeeValue"));
      }
    }

    [JsonProperty("employeeValue")]
    [System.Xml.Serialization.XmlIgnore]
    private Helpers.MoneyResource EmployeeValueMoney => new Helpers.MoneyResource(EmployeeValue);

    private decimal _companyValue;
    /// <summary>
    /// Valor Empresa
    /// </summary>
    [DisplayName("Valor Empresa")]
    [Category("Acumulados")]
    [JsonIgnore]
    public decimal CompanyValue
    {
      get { return _companyValue; }
      set
      {
        _companyValue = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CompanyValue"));
      }
    }

    [JsonProperty("companyValue")]
    [System.Xml.Serialization.XmlIgnore]
    private Helpers.MoneyResource CompanyValueMoney => new Helpers.MoneyResource(CompanyValue);

    /// <summary>
    /// Currency is serialized directly and is not part of Group's key, so a merged row keeps its
    /// first item's currency.
    /// </summary>
    private string _currency;
    /// <summary>
    /// Moeda
    /// </summary>
    [DisplayName("Moeda")]
    [Category("Acumulados")]
    public string Currency
    {
      get { return _currency; }
      set
      {
        _currency = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Currency"));
      }
    }

    public ContractsCumulated()
    {

    }

    private bool _imported;
    /// <summary>
    /// Integrado
    /// </summary>
    [Description("Este valor é atualizado para verdadeiro quando integrado com sucesso. (Em tempo de execução)")]
    [JsonIgnore]
    [DisplayName("Integrado")]    
    [ReadOnly(true)]
    [System.Xml.Serialization.XmlIgnore]    
    [Category("Geral")]
    public bool Imported
    {
      get { return _imported; }
      set
      {
        if (_imported != value)
        {
          _imported = value;
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Imported"));
        }
      }
    }
  }

  public static class ContractsCumulatedProcessor
  {
    /// <summary>
    /// Returns a new list with one entry per distinct key, in the order each key first appears.
    /// Anonymous-type keys compare by value, so null companies or null codes match each other.
    /// Empty input gives an empty list, and null input makes GroupBy throw.
    /// </summary>
    public static IList<ContractsCumulated> Group(Contract contract, IEnumerable<ContractsCumulated> items)
    {
      var result = new List<ContractsCumulated>();

      // Grouped on the contract's company and key; an item without a contract groups on a null
      // company and its stored key.
      foreach (var group in items.GroupBy(e => new {e.Company, e.Year, e.ContractKey, e.EarningNature, e.Deduction}))
      {
        ContractsCumulated merged = null;
        int index = 0;

        // A key seen only once is returned as the original item; it is neither cloned nor relinked
        // to contract.
        if (group.Count() > 1)
        {
          foreach (var item in group)
          {
            if (index == 0)
            {
              // The first item goes through DeepClone, and only that result is added and summed
              // into. It is then linked to the passed contract, which from then on supplies its
              // Company and ContractKey. Fields that are not summed keep what DeepClone returned.
              result.Add(merged = item.DeepClone());
              merged.Contract = contract;
                  
              index++;
              continue;
            }

            // Each later item adds its five amounts. Example: subject 100 and 50 with exempt 10
            // and 0 give 150 and 10, so BaseValue reads 160.
            merged.CompanyValue += item.CompanyValue;
            merged.EmployeeValue += item.EmployeeValue;
            merged.ExemptValue += item.ExemptValue;
            merged.FreeValue += item.FreeValue;
            merged.SubjectValue += item.SubjectValue;
          }
          // Without this, the group's original first item would also be added beside its merged
          // copy.
          continue;
        }

        result.Add(group.First());
      }

      return result;
    }
  }
}
