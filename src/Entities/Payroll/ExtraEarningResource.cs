/*
 * Holds one extra earning line for a contract, bound to an editing grid through change
 * notifications and exchanged as JSON. A row is linked to a Contract and reads that contract's key
 * and company. While linked, it listens to the contract, so with AutoSelectDependencies on the
 * contract's selection flows down to the row, and selecting the row selects the contract. With no
 * contract linked, the key falls back to a stored value. Most setters raise PropertyChanged under
 * their own name, but the contract links announce ContractKey.
 */
using Ixriren.HumanResources.GotoPayroll.Helpers;
using Ixriren.HumanResources.GotoPayroll.Properties;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    [Description("Remuneração Extra")]
    public class ExtraEarningResource : INotifyPropertyChanged, ISelectable
    {
        #region Properties

        #region Properties used by Windows Interface

        /// <summary>
        /// New rows start selected.
        /// </summary>
        private bool _selecionado = true;

        [DisplayName("Selecionado"), Category("Geral"), JsonIgnore]
        public bool Selected
        {
            get { return _selecionado; }
            set
            {
                // This guard ends the round trip with the contract: selecting the row can select
                // the contract, and if the contract then reports Selected, the handler below
                // writes true back here, where nothing changes.
                if (_selecionado != value)
                {
                    _selecionado = value;
                    RaisePropertyChanged("Selected");

                    // Only selecting cascades upward. Clearing the row leaves the contract as it
                    // is, and nothing happens while AutoSelectDependencies is off or no contract
                    // is linked.
                    if (AppConfiguration.Environment.AutoSelectDependencies && value && Contract != null && !Contract.Selected)
                    {
                        Contract.Selected = true;
                    }
                }
            }
        }

        #endregion

        private Contract _contract;
        /// <summary>
        /// Kept so that the same delegate added to one contract can be removed when the contract is
        /// replaced; a new lambda would not match it.
        /// </summary>
        private PropertyChangedEventHandler _contractChanged;

        [Browsable(false), JsonIgnore, XmlIgnore]
        public Contract Contract
        {
            get { return _contract; }
            set
            {
                // The previous contract's handler is removed first, and null detaches the row.
                if (_contract != null) _contract.PropertyChanged -= _contractChanged;
                _contract = value;
                // Announced as ContractKey because the visible key is derived from the contract.
                RaisePropertyChanged("ContractKey");
                if (_contract != null) _contract.PropertyChanged += _contractChanged = (sender, e) =>
                {
                    // The row copies the contract's Selected state, so clearing the contract
                    // clears this row too. A changed contract key is announced again so bound
                    // views refresh.
                    if (AppConfiguration.Environment.AutoSelectDependencies && e.PropertyName == "Selected") { Selected = value.Selected; }
                    if (e.PropertyName == "ContractKey") { RaisePropertyChanged("ContractKey"); }
                };
            }
        }

        [DisplayName("Contrato"), Category("Geral"), JsonProperty("contract"), Key]
        public virtual string ContractKey { get { return InnerContractKey; } }

        private string _innerContractKey;

        [Browsable(false), JsonIgnore]
        public string InnerContractKey
        {
            // A linked contract's key wins over the stored one. For example, with no contract and
            // InnerContractKey set to "C1", this returns "C1". After linking a contract keyed
            // "C2", it returns "C2", while "C1" stays stored.
            get { return Contract?.ContractKey ?? _innerContractKey; }
            set { _innerContractKey = value; RaisePropertyChanged("ContractKey"); }
        }

        /// <summary>
        /// Required fails with the RES_FieldRequiredValidation message when the value is null or
        /// empty. Together with ContractKey, this is marked as the row's Key.
        /// </summary>
        [JsonProperty("earning"), MappItem("Earnings"), Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources)), DisplayName("Remuneração")]
        [Category("Geral"), Key]
        public virtual string Earning
        {
            get { return _earning; }
            set
            {
                _earning = value;
                RaisePropertyChanged("Earning");
            }
        }

        [Browsable(false), JsonIgnore]
        public string InnerEarning { get; set; }

        private string _earning;

        [JsonProperty("period"), DisplayName("Periodo")]
        [Category("Geral")]
        public virtual DateTime? Period
        {
            get { return _period; }
            set
            {
                _period = value;
                RaisePropertyChanged("Period");
            }
        }

        private DateTime? _period;

        [JsonProperty("quantity"), DisplayName("Quantidade"), Category("Geral")]
        public virtual decimal? Quantity
        {
            get { return _quantity; }
            set
            {
                _quantity = value;
                RaisePropertyChanged("Quantity");
            }
        }

        private decimal? _quantity;

        private decimal? _value;

        [DisplayName("Valor"), Category("Geral")]
        public virtual decimal? Value
        {
            get { return _value; }
            set
            {
                _value = value;
                RaisePropertyChanged("Value");
            }
        }

        /// <summary>
        /// The property is private, but JsonProperty makes Json.NET write it as valueMoney. It
        /// builds a new MoneyResource from Value on every read, so it always follows Value.
        /// </summary>
        [JsonProperty("valueMoney"), XmlIgnore]
        private MoneyResource ValueMoney { get { return new MoneyResource(Value); } }

        private TimingEnumeration _timing;

        [JsonProperty("timing"), DisplayName("Processar em"), Category("Geral")]
        public virtual TimingEnumeration Timing
        {
            get { return _timing; }
            set
            {
                _timing = value;
                RaisePropertyChanged("Timing");
            }
        }

        private DateTime? _referenceDate;

        [JsonProperty("referenceDate"), DisplayName("Data de Referência"), Category("Geral")]
        public virtual DateTime? ReferenceDate
        {
            get { return _referenceDate; }
            set
            {
                _referenceDate = value;
                RaisePropertyChanged("ReferenceDate");
            }
        }

        [JsonProperty("notes"), DisplayName("Observações"), Category("Geral")]
        public virtual string Notes
        {
            get { return _notes; }
            set
            {
                _notes = value;
                RaisePropertyChanged("Notes");
            }
        }

        [JsonProperty("valueKind"), DisplayName("Tipo de Valor"), Category("Geral")]
        public virtual EarningValueKindEnumeration ValueKind
        {
            get { return _valueKind; }
            set
            {
                _valueKind = value;
                RaisePropertyChanged("ValueKind");
            }
        }

        private EarningValueKindEnumeration _valueKind = EarningValueKindEnumeration.Valor;

        private string _valueFormula;

        [JsonProperty("valueFormula"), DisplayName("Formula"), Category("Geral")]
        public virtual string ValueFormula
        {
            get { return _valueFormula; }
            set
            {
                _valueFormula = value;
                RaisePropertyChanged("ValueFormula");
            }
        }

        [JsonProperty("currency"), DisplayName("Moeda"), Category("Geral"), Browsable(false)]
        public virtual string Currency { get; set; }

        [Browsable(false), DisplayName("Empresa"), Category("Geral"), JsonProperty("company")]
        public string Company
        {
            // Null while no contract is linked; unlike the contract key, there is no stored
            // fallback.
            get { return Contract?.Company; }
        }

        private bool _imported = false;

        [ReadOnly(true), JsonIgnore, Description("Este valor é atualizado para verdadeiro quando integrado com sucesso. (Em tempo de execução)"), DisplayName("Integrado"), Category("Geral"), XmlIgnore]
        public bool Imported
        {
            get { return _imported; }
            set
            {
                // Raises Imported only on a real change, so marking the row again after a
                // successful integration does not fire bindings again.
                if (_imported != value)
                {
                    _imported = value;
                    RaisePropertyChanged("Imported");
                }
            }
        }

        private string _notes;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
