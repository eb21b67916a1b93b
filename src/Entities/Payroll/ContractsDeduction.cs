/*
 * Holds one deduction assigned to a contract as a bindable, selectable entity, with its period,
 * calculation kind, employee amount or percentage, and formula texts. Company and contract key are
 * read through the linked Contract. With AutoSelectDependencies on, selecting the deduction
 * selects that contract, and the contract's Selected changes are copied back. For JSON, the
 * computed Company is written, Currency is skipped, and the employee amount goes out through a
 * private MoneyResource wrapper.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Ixriren.HumanResources.GotoPayroll.Helpers;
using Ixriren.HumanResources.GotoPayroll.Properties;
using Newtonsoft.Json;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
  [Description("Dedução")]
  public class ContractsDeduction : INotifyPropertyChanged, ISelectable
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
        // The change check keeps repeated assignments silent and stops the exchange when the
        // contract handler copies an equal value back.
        if (_selecionado != value)
        {
          _selecionado = value;
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Selected"));
          // Only true is pushed to the contract; clearing the deduction leaves the contract
          // selected.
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
    [JsonProperty("company")]
    public string Company => this.Contract?.Company;

    /// <summary>
    /// Contrato
    /// </summary>
    [DisplayName("Contrato")]
    [Key]
    [Category("Geral")]
    [JsonIgnore]
    public string ContractKey => InnerContractKey;

    /// <summary>
    /// Fallback key, read only when there is no contract or the contract's key is null. Setting it
    /// while a contract is linked leaves ContractKey unchanged but still raises its notification.
    /// </summary>
    private string _innerContractKey;
    /// <summary>
    /// Inner Contrato
    /// </summary>
    [Browsable(false)]
    [JsonIgnore]
    public string InnerContractKey
    {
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
    /// Stores the subscribed delegate so that the next assignment removes that same instance from
    /// the previous contract.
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
        // Raised before subscribing, since the key may now come from the new contract. The old
        // handler is already gone, so reassigning one contract never subscribes twice.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ContractKey"));
        if (_contract != null) _contract.PropertyChanged += _contractChanged = (sender, e) =>
        {
          // Copies the contract's Selected in both directions, so deselecting the contract
          // deselects this deduction as well.
          if (AppConfiguration.Environment.AutoSelectDependencies)
            if (e.PropertyName == "Selected")
              Selected = value.Selected;

          if(e.PropertyName == "ContractKey")
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ContractKey"));
        };
      }
    }

    /// <summary>
    /// Marked [Key] together with ContractKey, so the contract and the deduction code together
    /// identify the row.
    /// </summary>
    private string _deduction;
    /// <summary>
    /// Dedução
    /// </summary>
    [MappItem(nameof(Mapp.Deductions))]
    [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RES_FieldRequiredValidation")]
    [DisplayName("Dedução")]
    [Key]
    [Category("Deduções")]
    public string Deduction
    {
      get { return _deduction; }
      set
      {
        // Value setters here raise PropertyChanged on every assignment; only Selected checks for a
        // change.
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

    private DateTime _periodStart;
    /// <summary>
    /// Período Inicial
    /// </summary>
    [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RES_FieldRequiredValidation")]
    [DisplayName("Período Inícial")]
    [Category("Deduções")]
    public DateTime PeriodStart
    {
      get { return _periodStart; }
      set
      {
        _periodStart = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PeriodStart"));
      }
    }

    /// <summary>
    /// Nullable, unlike the required PeriodStart, so a deduction can be left without an end date.
    /// </summary>
    private DateTime? _periodEnd;
    /// <summary>
    /// Período Final
    /// </summary>
    [DisplayName("Período Final")]
    [Category("Deduções")]
    public DateTime? PeriodEnd
    {
      get { return _periodEnd; }
      set
      {
        _periodEnd = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PeriodEnd"));
      }
    }

    private DeductionValueKindEnumeration _calculationKind;
    /// <summary>
    /// Tipo de Cálculo
    /// </summary>
    [DisplayName("Tipo de Cálculo")]
    [Category("Deduções")]
    public DeductionValueKindEnumeration CalculationKind
    {
      get { return _calculationKind; }
      set
      {
        _calculationKind = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CalculationKind"));
      }
    }

    private decimal? _employeeValue;
    /// <summary>
    /// Valor Colaborador
    /// </summary>
    [DisplayName("Valor Colaborador")]
    [Category("Deduções")]
    [JsonIgnore]
    public decimal? EmployeeValue
    {
      get { return _employeeValue; }
      set
      {
        _employeeValue = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EmployeeValue"));
      }
    }

    /// <summary>
    /// Json.NET writes this private wrapper as "employeeValue" in place of the ignored nullable
    /// decimal, building a new MoneyResource from it on each read. EmployeePercentage, by contrast,
    /// is serialized as a plain number.
    /// </summary>
    [JsonProperty("employeeValue")]
    [System.Xml.Serialization.XmlIgnore]
    private MoneyResource EmployeeValueMoney => new MoneyResource(EmployeeValue);

    private decimal? _employeePercentage;
    /// <summary>
    /// % Colaborador
    /// </summary>
    [DisplayName("% Colaborador")]
    [Category("Deduções")]
    public decimal? EmployeePercentage
    {
      get { return _employeePercentage; }
      set
      {
        _employeePercentage = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EmployeePercentage"));
      }
    }

    private string _employeeFormulaValue;
    /// <summary>
    /// Fórmula Valor - Colaborador
    /// </summary>
    [DisplayName("Valor da Fórmula para Colaborador")]
    [Category("Deduções")]
    public string EmployeeFormulaValue
    {
      get { return _employeeFormulaValue; }
      set
      {
        _employeeFormulaValue = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EmployeeFormulaValue"));
      }
    }

    private string _employeeFormulaPercentage;
    /// <summary>
    /// Fórmula Percentagem - Colaborador
    /// </summary>
    [DisplayName("% da Fórmula para Colaborador")]
    [Category("Deduções")]
    public string EmployeeFormulaPercentage
    {
      get { return _employeeFormulaPercentage; }
      set
      {
        _employeeFormulaPercentage = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EmployeeFormulaPercentage"));
      }
    }

    /// <summary>
    /// Kept out of JSON here, unlike Currency on ContractsCumulated rows.
    /// </summary>
    private string _currency;
    /// <summary>
    /// Moeda
    /// </summary>
    [DisplayName("Moeda")]
    [Category("Deduções")]
    [JsonIgnore]
    public string Currency
    {
      get { return _currency; }
      set
      {
        _currency = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Currency"));
      }
    }

    public ContractsDeduction()
    {

    }
  }
}
