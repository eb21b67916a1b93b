/*
 * Attaches a benefit account type to a contract from PeriodStart to an optional PeriodEnd, with a
 * timing choice and a debit formula, and publishes changes through INotifyPropertyChanged. The
 * contract key and BenefitAccountType both carry [Key], so together they identify a record. The
 * record follows a live Contract. Assigning one moves a PropertyChanged subscription onto it, and
 * that contract's key overrides the stored one. With AutoSelectDependencies on, selection flows up
 * to the contract, and the contract's Selected state flows back down.
 */
using Ixriren.HumanResources.GotoPayroll.Converters;
using Ixriren.HumanResources.GotoPayroll.Properties;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    [System.ComponentModel.Description("Conta de Beneficio do Contrato")]
    public class ContractsBenefitAccount :INotifyPropertyChanged, ISelectable
    {
         
        #region Events Member
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Selector         
        /// <summary>
        /// New records start selected.
        /// </summary>
        private bool _selecionado = true;
        [System.ComponentModel.DisplayName("Selecionado")]
        [System.ComponentModel.Category("Geral")]
        [JsonIgnore]
        public bool Selected
        {
            get { return _selecionado; }
            set
            {
                // The change check stops the record and its contract from re-setting each other
                // endlessly once they agree.
                if (_selecionado != value)
                {
                    _selecionado = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Selected)));
                    // Selecting pushes the contract to selected; clearing the record does not
                    // clear the contract.
                    if (AppConfiguration.Environment.AutoSelectDependencies && value && Contract != null
                        && !Contract.Selected)
                        Contract.Selected = true;
                }
            }
        }
        #endregion

        #region Atributos 
        private Contract _contract;
        /// <summary>
        /// Holds the handler attached to the current contract, so the same delegate can be removed
        /// when the contract changes.
        /// </summary>
        private PropertyChangedEventHandler _contractChanged;
        private string _benefitAccountType;
        private CustomTimingEnumeration _timing;
        private DateTime _periodStart;
        private DateTime? _periodEnd;
        private ContractBenefitAccountDebitFormulaKindEnumeration _debitFormulaKind;
        private string _debitFormula;
        /// <summary>
        /// Used only when no contract is attached or the contract has no key.
        /// </summary>
        private string _innerContractKey;
        #endregion

        #region Propriedades 

      

        [System.ComponentModel.DisplayName("Empresa")]
        [System.ComponentModel.Category("Geral")]
        [System.ComponentModel.Browsable(false)]
        [JsonProperty("company")]
        public string Company => Contract?.Company;

        /// <summary>
        /// Forms the record's key together with BenefitAccountType. It is left out of JSON, so the
        /// serialized record carries the company but no contract key.
        /// </summary>
        [System.ComponentModel.DisplayName("Contrato")]
        [Key]
        [System.ComponentModel.Category("Geral")]
        [JsonIgnore]
        public string ContractKey => InnerContractKey;

        [System.ComponentModel.Browsable(false)]
        [JsonIgnore]
        public string InnerContractKey
        {
            // Example: with a contract keyed "K1" and a stored "K0", this returns "K1"; after
            // Contract is set to null, it returns "K0".
            get => Contract?.ContractKey ?? _innerContractKey;
            // Notifies ContractKey, the name bound in views, instead of InnerContractKey.
            set { _innerContractKey = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ContractKey")); }
        }

        [System.ComponentModel.Browsable(false)]
        [JsonIgnore]
        [XmlIgnore]
        public Contract Contract
        {
            get { return _contract; }
            // The previous contract's handler is removed first, and null detaches the record.
            set
            {
                // Detaching first means only the current contract can drive this record. Assigning
                // the same contract again removes and then re-adds one handler, so the handler is
                // never doubled.
                if (_contract != null) _contract.PropertyChanged -= _contractChanged;
                _contract = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ContractKey)));
                // value is the newly assigned contract, captured by the lambda. The delegate is
                // kept in _contractChanged for the next swap.
                if (_contract != null) _contract.PropertyChanged += _contractChanged = (sender, e) =>
                {
                    // Mirrors the contract's Selected in both directions, including false.
                    if (AppConfiguration.Environment.AutoSelectDependencies && e.PropertyName == nameof(Selected))
                        Selected = value.Selected;
                    // Keeps ContractKey listeners current when the contract's own key changes.
                    if (e.PropertyName == nameof(ContractKey))
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ContractKey)));
                };
            }
        }

        /// <summary>
        /// Tipo Conta Benefício
        /// </summary>
        [Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
        [System.ComponentModel.DisplayName("Tipo Conta Benefício")]
        [Key]
        [System.ComponentModel.Category("Contas de Benefício")]
        public string BenefitAccountType
        {
            get => _benefitAccountType;
            // Every setter here raises PropertyChanged on each assignment, without checking
            // whether the value changed.
            set { _benefitAccountType = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BenefitAccountType))); }
        }

        /// <summary>
        /// Auto-property with no change notification.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [JsonIgnore]
        public string InnerBenefitAccountType { get; set; }

        /// <summary>
        /// Momento de Processamento
        /// </summary>
        [System.ComponentModel.DisplayName("Momento de Processamento")]
        [System.ComponentModel.Category("Contas de Benefício")]
        public CustomTimingEnumeration Timing
        {
            get => _timing;
            set { _timing = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Timing))); }
        }

        /// <summary>
        /// Periodo Inicial
        /// </summary>
        [Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
        [System.ComponentModel.DisplayName("Periodo Inicial")]
        [System.ComponentModel.Category("Contas de Benefício")]
        public DateTime PeriodStart
        {
            get => _periodStart;
            set { _periodStart = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PeriodStart))); }
        }

        /// <summary>
        /// Período Final
        /// </summary>
        [System.ComponentModel.DisplayName("Período Final")]
        [System.ComponentModel.Category("Contas de Benefício")]
        public DateTime? PeriodEnd
        {
            // Nullable, so the end can be left unset, while PeriodStart is a non-nullable
            // DateTime.
            get => _periodEnd;
            set { _periodEnd = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PeriodEnd))); }
        }

        /// <summary>
        /// Tipo de Fórmula de Débito
        /// </summary>
        [System.ComponentModel.DisplayName("Tipo de Fórmula de Débito")]
        [System.ComponentModel.Category("Contas de Benefício")]
        public ContractBenefitAccountDebitFormulaKindEnumeration DebitFormulaKind
        {
            get => _debitFormulaKind;
            set { _debitFormulaKind = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DebitFormulaKind))); }
        }

        /// <summary>
        /// Fórmula Débito
        /// </summary>
        [System.ComponentModel.DisplayName("Fórmula Débito")]
        [System.ComponentModel.Category("Contas de Benefício")]
        public string DebitFormula
        {
            get => _debitFormula;
            // Stored exactly as given; nothing here parses the formula or checks it against
            // DebitFormulaKind.
            set { _debitFormula = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DebitFormula))); }
        }

        /// <summary>
        /// Benefit Account Target (readonly)
        /// </summary>
        [JsonIgnore]
        [ReadOnly(true)]
        [System.ComponentModel.DisplayName("Origem")]
        [System.ComponentModel.Category("Geral")]
        public BenefitAccountTarget BenefitAccountTarget { get; set; }

        #endregion

    }
}
