/*
 * Holds one debit or credit movement on a benefit account for a contract, and reports changes
 * through INotifyPropertyChanged so bound views stay current. The entry keeps a live link to its
 * Contract. Assigning a contract moves a PropertyChanged subscription onto it, and that contract's
 * key then wins over any key stored locally. When AutoSelectDependencies is on, selecting the
 * entry also selects its contract, and a Selected change raised by the contract is copied back
 * onto the entry. Credit and Debit are rounded on every assignment, and Imported is kept out of
 * JSON and XML.
 */
using Ixriren.HumanResources.GotoPayroll.Properties;
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    [System.ComponentModel.Description("Movimento de conta de benefício")]
    public class BenefitAccountEntry : INotifyPropertyChanged, ISelectable
    {
        #region Selector         
        /// <summary>
        /// Starts true, so a new entry counts as selected until it is cleared.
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
                // Raising only on a real change stops the entry and its contract from setting each
                // other back and forth: once both agree, the next assignment does nothing.
                if (_selecionado != value)
                {
                    _selecionado = value;
                    RaisePropertyChanged("Selected");
                    // Only selecting propagates upward, and clearing the entry leaves the contract
                    // selected. Example: with the option on, setting true on an entry whose
                    // contract is unselected sets Contract.Selected to true.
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
        /// Keeps the exact delegate added to the current contract, because removing an event
        /// handler needs that same instance; a fresh lambda would not unsubscribe anything.
        /// </summary>
        private PropertyChangedEventHandler _contractChanged;
        private decimal _credit;
        private decimal _debit;
        private bool _imported;
        private DateTime _period;        
        private string benefitAccountType;
        private BenefitAccountEntryTypeEnumeration _entryType;
        private string _notes;
        private BenefitAccountTarget _benefitAccountTarget;
        /// <summary>
        /// Fallback key, returned only while Contract is null or the contract's key is null.
        /// </summary>
        private string _innerContractKey;
        #endregion

        #region Propriedades 



        /// <summary>
        /// Null when no contract is set.
        /// </summary>
        [System.ComponentModel.DisplayName("Empresa")]
        [System.ComponentModel.Category("Geral")]
        [System.ComponentModel.Browsable(false)]
        [JsonProperty("company")]
        public string Company => Contract?.Company;

        /// <summary>
        /// Contrato
        /// </summary>
        [System.ComponentModel.DisplayName("Contrato")]
        [System.ComponentModel.Category("Geral")]
        [JsonProperty("contract")]
        public string ContractKey => InnerContractKey;

        /// <summary>
        /// Contrato
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [JsonIgnore]
        public string InnerContractKey
        {
            // Example: with Contract set and its key "C1", this returns "C1" whatever was stored
            // locally; with Contract null, it returns the stored value.
            get => Contract?.ContractKey ?? _innerContractKey;
            // Raises ContractKey rather than this property, since ContractKey is the displayed and
            // serialized name for the same value.
            set { _innerContractKey = value; RaisePropertyChanged(nameof(ContractKey)); }
        }

        [System.ComponentModel.Browsable(false)]
        [JsonIgnore]
        [XmlIgnore]
        public Contract Contract
        {
            get { return _contract; }
            // The previous contract's handler is removed first, and null detaches the entry.
            set
            {
                // Without this detach, the old contract would keep pushing Selected and key
                // changes into this entry and would keep holding a reference to it.
                if (_contract != null) _contract.PropertyChanged -= _contractChanged;
                _contract = value;
                RaisePropertyChanged(nameof(ContractKey));
                // The lambda captures value, the contract assigned here, and reads that contract's
                // Selected. The delegate is also stored in _contractChanged so the next assignment
                // can remove it.
                if (_contract != null) _contract.PropertyChanged += _contractChanged = (sender, e) =>
                {
                    // Copies both true and false, so clearing the contract clears the entry,
                    // unlike the upward path in Selected.
                    if (AppConfiguration.Environment.AutoSelectDependencies && e.PropertyName == nameof(Selected))
                        Selected = value.Selected;
                    // Forwards the contract's key change because ContractKey is derived from the
                    // contract.
                    if (e.PropertyName == nameof(ContractKey))
                        RaisePropertyChanged(nameof(ContractKey));
                };
            }
        }

        /// <summary>
        /// Período
        /// </summary>
        [Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
        [System.ComponentModel.DisplayName("Período")]
        [System.ComponentModel.Category("Entrada de Contas de Benefício")]       
        public DateTime Period
        {
            get => _period;
            // This and the following setters raise PropertyChanged on every assignment, even when
            // the value is unchanged.
            set { _period = value; RaisePropertyChanged(nameof(Period)); }
        }
        

        /// <summary>
        /// Tipo de Conta de Benefício
        /// </summary>
        [Required(ErrorMessageResourceName = "RES_FieldRequiredValidation", ErrorMessageResourceType = typeof(Resources))]
        [System.ComponentModel.DisplayName("Tipo de Conta de Benefício")]
        [ReadOnly(true)]
        [System.ComponentModel.Category("Entrada de Contas de Benefício")]
        public string BenefitAccountType
        {
            // ReadOnly only affects editing through a property grid; the setter stays public, and
            // code can still change the value.
            get { return benefitAccountType; }
            set{ benefitAccountType = value; RaisePropertyChanged(nameof(BenefitAccountType)); }
        }

        /// <summary>
        /// Plain auto-property, so assigning it raises no PropertyChanged.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [JsonIgnore]
        public string InnerBenefitAccountType { get; set; }

        [System.ComponentModel.DisplayName("Crédito")]
        [System.ComponentModel.Category("Entrada de Contas de Benefício")]
        public decimal Credit
        {
            get => _credit;
            // Rounds to 5 decimal places with Math.Round's default banker's rounding: 1.234565
            // stores 1.23456 and 1.234575 stores 1.23458.
            set { _credit = Math.Round(value, 5); RaisePropertyChanged(nameof(Credit)); }
        }

        [System.ComponentModel.DisplayName("Débito")]
        [System.ComponentModel.Category("Entrada de Contas de Benefício")]
        public decimal Debit
        {
            get => _debit;
            // Uses the same 5-place rounding as Credit. Nothing here ties Debit to Credit, so both
            // can be non-zero at once.
            set { _debit = Math.Round(value, 5); RaisePropertyChanged(nameof(Debit)); }
        }

        /// <summary>
        /// Tipo de Entrada
        /// </summary>
        [System.ComponentModel.DisplayName("Tipo de Entrada")]
        [System.ComponentModel.Category("Entrada de Contas de Benefício")]
        public BenefitAccountEntryTypeEnumeration EntryType
        {
            get => _entryType;
            set { _entryType = value; RaisePropertyChanged(nameof(EntryType)); }
        }

        /// <summary>
        /// Notas
        /// </summary>
        [System.ComponentModel.DisplayName("Notas")]
        [System.ComponentModel.Category("Entrada de Contas de Benefício")]
        public string Notes
        {
            get => _notes;
            set { _notes = value; RaisePropertyChanged(nameof(Notes)); }
        }

        /// <summary>
        /// Benefit Account Target (readonly)
        /// </summary>
        [JsonIgnore]
        [ReadOnly(true)]
        [System.ComponentModel.DisplayName("Origem")]
        [System.ComponentModel.Category("Geral")]
        public BenefitAccountTarget BenefitAccountTarget
        {
            get => _benefitAccountTarget;
            set { _benefitAccountTarget = value; RaisePropertyChanged(nameof(BenefitAccountTarget)); }
        }

        #region Controlo interno

        /// <summary>
        /// Excluded from JSON and XML, so it only reflects the current run.
        /// </summary>
        [System.ComponentModel.DisplayName("Integrado")]
        [System.ComponentModel.Description("Este valor é atualizado para verdadeiro quando integrado com sucesso. (Em tempo de execução)")]
        [JsonIgnore]
        [XmlIgnore]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Geral")]
        public bool Imported
        {
            get { return _imported; }
            set
            {
                // Raises only on a real change, unlike most setters in this class.
                if (_imported == value) return;
                _imported = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Imported"));
            }
        }
        #endregion
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional invoke makes the call a no-op when nobody is subscribed.
        /// </summary>
        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

    }
}
