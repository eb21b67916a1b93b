/*
 * Holds one earning assigned to a contract as a bindable, selectable entity. It carries a period,
 * a quantity given as kind, number or formula text, and a value given as kind, money amount or
 * formula text. Company and contract key are read through the linked Contract. With
 * AutoSelectDependencies on, selecting the earning selects that contract, and the contract's
 * Selected changes are copied back. For JSON, Company is written even though it is computed,
 * Currency is skipped, and the money amount goes out through a private MoneyResource wrapper.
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
  [Description("Remunerações")]
  public class ContractsEarning : INotifyPropertyChanged, ISelectable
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
          // Only true is pushed to the contract; clearing the earning leaves the contract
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
    /// Inner  Contrato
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
    /// Stores the subscribed delegate so that the next assignment can remove that same instance
    /// from the previous contract.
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
        // handler is already removed, so reassigning one contract never subscribes twice.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ContractKey"));
        if (_contract != null) _contract.PropertyChanged += _contractChanged = (sender, e) =>
        {
          // Copies the contract's Selected in both directions, so deselecting the contract
          // deselects this earning too.
          if (AppConfiguration.Environment.AutoSelectDependencies)
            if (e.PropertyName == "Selected")
              Selected = value.Selected;

          if(e.PropertyName == "ContractKey")
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ContractKey"));
        };
      }
    }

    /// <summary>
    /// Marked [Key] together with ContractKey, so the contract and the earning code together
    /// identify the row.
    /// </summary>
    private string _earning;
    /// <summary>
    /// Remuneração
    /// </summary>
    [MappItem(nameof(Mapp.Earnings))]
    [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RES_FieldRequiredValidation")]
    [DisplayName("Remuneração")]
    [Key]
    [Category("Remunerações")]
    public string Earning
    {
      get { return _earning; }
      set
      {
        // Value setters here raise PropertyChanged on every assignment; only Selected checks for a
        // change.
        _earning = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Earning"));
      }
    }

    /// <summary>
    /// Inner Remuneração
    /// </summary>
    [Browsable(false)]
    [JsonIgnore]
    public string InnerEarning { get; set; }

    private DateTime _periodStart;
    /// <summary>
    /// Período Inicial
    /// </summary>
    [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RES_FieldRequiredValidation")]
    [DisplayName("Período Inicial")]
    [Category("Remunerações")]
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
    /// Nullable, unlike the required PeriodStart, so an earning can be left without an end date.
    /// </summary>
    private DateTime? _periodEnd;
    /// <summary>
    /// Período Final
    /// </summary>
    [DisplayName("Período Final")]
    [Category("Remunerações")]
    public DateTime? PeriodEnd
    {
      get { return _periodEnd; }
      set
      {
        _periodEnd = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PeriodEnd"));
      }
    }

    private QuantityKindEnumeration _quantityKind;
    /// <summary>
    /// Tipo de Quantidade
    /// </summary>
    [DisplayName("Tipo de Quantidade")]
    [Category("Remunerações")]
    public QuantityKindEnumeration QuantityKind
    {
      get { return _quantityKind; }
      set
      {
        _quantityKind = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("QuantityKind"));
      }
    }

    /// <summary>
    /// QuantityValue and QuantityFormula are stored side by side. Nothing in this class makes them
    /// exclusive or ties either one to QuantityKind, and the same holds for ValueMoney and
    /// ValueFormula.
    /// </summary>
    private decimal? _quantityValue;
    /// <summary>
    /// Valor de Quantidade
    /// </summary>
    [DisplayName("Valor de Quantidade")]
    [Category("Remunerações")]
    public decimal? QuantityValue
    {
      get { return _quantityValue; }
      set
      {
        _quantityValue = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("QuantityValue"));
      }
    }

    private string _quantityFormula;
    /// <summary>
    /// Fórmula de Quantidade
    /// </summary>
    [DisplayName("Fórmula de Quantidade")]
    [Category("Remunerações")]
    public string QuantityFormula
    {
      get { return _quantityFormula; }
      set
      {
        _quantityFormula = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("QuantityFormula"));
      }
    }

    private EarningValueKindEnumeration _valueKind;
    /// <summary>
    /// Tipo de Valor
    /// </summary>
    [DisplayName("Tipo de Valor")]
    [Category("Remunerações")]
    public EarningValueKindEnumeration ValueKind
    {
      get { return _valueKind; }
      set
      {
        _valueKind = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ValueKind"));
      }
    }

    private decimal? _valueMoney;
    /// <summary>
    /// Valor Monetário
    /// </summary>
    [DisplayName("Valor Monetário")]
    [Category("Remunerações")]
    [JsonIgnore]
    public decimal? ValueMoney
    {
      get { return _valueMoney; }
      set
      {
        _valueMoney = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ValueMoney"));
      }
    }

    /// <summary>
    /// Json.NET writes this private wrapper as "valueMoney" in place of the ignored nullable
    /// decimal, building a new MoneyResource from it on each read.
    /// </summary>
    [JsonProperty("valueMoney")]
    [System.Xml.Serialization.XmlIgnore]
    private MoneyResource ValueMoneyMoney => new MoneyResource(ValueMoney);

    private string _valueFormula;
    /// <summary>
    /// Fórmula de Valor
    /// </summary>
    [DisplayName("Fórmula de Valor")]
    [Category("Remunerações")]
    public string ValueFormula
    {
      get { return _valueFormula; }
      set
      {
        _valueFormula = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ValueFormula"));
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
    [Category("Remunerações")]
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

    public ContractsEarning()
    {

    }
  }
}
