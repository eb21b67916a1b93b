/*
 * Models one contract-plan line of a payroll import: contract type, state, start and end dates,
 * estimated duration and notice periods. Each of these sits behind a setter that raises
 * PropertyChanged so bound views refresh. A line can be linked to a Contract. While linked, it
 * reads its key from that contract and listens to the contract's change notifications, re-raising
 * ContractKey and, when AutoSelectDependencies is on, copying the contract's selection. Selecting
 * a line also selects its contract under the same setting.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using Ixriren.HumanResources.GotoPayroll.Properties;
using System.Xml.Serialization;
using DataAnnotations = System.ComponentModel.DataAnnotations;

namespace Ixriren.HumanResources.GotoPayroll.Entities.Payroll
{
    [Description("Etapa")]
    public class ContractsPlan : INotifyPropertyChanged, ISelectable
    {
        [DisplayName("Selecionado")]
        [Category("Geral")]
        [JsonIgnore]
        public bool Selected
        {
            get
            {
                return _selecionado;
            }
            set
            {
                // Only a real change raises the event and may cascade. This guard also ends the
                // round trip with Contract: the contract's handler writes the same value back
                // here, and that write does nothing.
                if (_selecionado != value)
                {
                    _selecionado = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Selected"));
                    // The cascade runs one way: selecting a line pulls in its contract, but
                    // deselecting a line leaves the contract alone. Example: with
                    // AutoSelectDependencies on and an unselected contract, ticking the line sets
                    // Contract.Selected to true. The contract's notification reaches the handler
                    // attached in the Contract setter, which sets Selected to true again, and the
                    // change guard ignores it.
                    if (AppConfiguration.Environment.AutoSelectDependencies && value && Contract != null && !Contract.Selected)
                    {
                        Contract.Selected = true;
                    }
                }
            }
        }


        /// <summary>
        /// Marked as a key together with Ordem. It is read-only here and changes only through
        /// InnerContractKey or by assigning Contract.
        /// </summary>
        [DisplayName("Contrato")]
        [DataAnnotations.Key]
        [Category("Geral")]
        [JsonIgnore]
        public string ContractKey
        {
            get
            {
                // Falls back to the stored key while no Contract is assigned.
                return InnerContractKey;
            }
        }

        [Browsable(false)]
        [JsonIgnore]
        public string InnerContractKey
        {
            get
            {
                // A linked Contract wins over the stored key. Writing this property while a
                // contract is attached changes nothing a reader sees until the contract is
                // removed.
                return Contract?.ContractKey ?? _innerContractKey;
            }
            set
            {
                _innerContractKey = value;
                // Raises ContractKey rather than this property's own name, because ContractKey is
                // the displayed property and reads through here.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ContractKey"));
            }
        }


        [MappItem("ContractType")]
        [DataAnnotations.Required(ErrorMessageResourceName = nameof(Resources.RES_FieldRequiredValidation), ErrorMessageResourceType = typeof(Resources))]
        [DisplayName("Tipo de Contrato")]
        [Category("Plano Contratual")]
        public string ContractType
        {
            get
            {
                return _contractType;
            }
            set
            {
                _contractType = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ContractType"));
            }
        }

        [Browsable(false)]
        [JsonIgnore]
        public string InnerContractType
        {
            get; set;
        }


        [DisplayName("Estado")]
        [Category("Plano Contratual")]
        public ContractLineStateEnumeration ContractLineState
        {
            get
            {
                return _contractLineState;
            }
            set
            {
                // Unlike Selected, this setter and the other plan setters raise PropertyChanged on
                // every assignment, even when the value is unchanged.
                _contractLineState = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ContractLineState"));
            }
        }

        [DisplayName("Data Inicial")]
        [Category("Plano Contratual")]
        public DateTime StartDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                _startDate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("StartDate"));
            }
        }

        [DisplayName("Duração Estimada")]
        [Category("Plano Contratual")]
        public int? Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                _duration = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Duration"));
            }
        }

        [DisplayName("Data de Fim Estimada")]
        [Category("Plano Contratual")]
        public DateTime? EstimatedEndDate
        {
            get
            {
                return _estimatedEndDate;
            }
            set
            {
                _estimatedEndDate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EstimatedEndDate"));
            }
        }

        [DisplayName("Aviso Prévio Colaborador")]
        [Category("Plano Contratual")]
        public double? EmployeeExpiryPriorNotice
        {
            get
            {
                return _employeeExpiryPriorNotice;
            }
            set
            {
                _employeeExpiryPriorNotice = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EmployeeExpiryPriorNotice"));
            }
        }

        [DisplayName("Aviso Prévio Empresa")]
        [Category("Plano Contratual")]
        public double? CompanyExpiryPriorNotice
        {
            get
            {
                return _companyExpiryPriorNotice;
            }
            set
            {
                _companyExpiryPriorNotice = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CompanyExpiryPriorNotice"));
            }
        }

        [DisplayName("Data Final")]
        [Category("Plano Contratual")]
        [JsonIgnore]
        public DateTime? EndDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                _endDate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EndDate"));
            }
        }

        /// <summary>
        /// Being a byte, sequence numbers run from 0 to 255. Also marked as a key alongside
        /// ContractKey.
        /// </summary>
        [DisplayName("Sequência")]
        [DataAnnotations.Key]
        [Category("Plano Contratual")]
        [JsonIgnore]
        public byte Ordem
        {
            get
            {
                return _ordem;
            }
            set
            {
                _ordem = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Ordem"));
            }
        }

        /// <summary>
        /// Starts true, so a new line is selected by default. Because the setter skips unchanged
        /// values, this initial state raises no event.
        /// </summary>
        private bool _selecionado = true;
        private Contract _contract;
        /// <summary>
        /// Keeps the exact delegate subscribed to the current contract so the Contract setter can
        /// unsubscribe it. A newly built lambda would not match, and the old handler would stay
        /// attached.
        /// </summary>
        private PropertyChangedEventHandler _contractChanged;
        private string _contractType;
        private ContractLineStateEnumeration _contractLineState;
        private DateTime _startDate;
        private int? _duration;
        private DateTime? _estimatedEndDate;
        private double? _employeeExpiryPriorNotice;
        private double? _companyExpiryPriorNotice;
        private DateTime? _endDate;
        private byte _ordem;
        private string _innerContractKey;

        public event PropertyChangedEventHandler PropertyChanged;

        [Browsable(false)]
        [XmlIgnore]
        [JsonIgnore]
        public bool Executed { get; set; }

        [Browsable(false)]
        [XmlIgnore]
        [JsonIgnore]
        public Contract Contract
        {
            get
            {
                return _contract;
            }
            set
            {
                // Detaching first keeps a line that is moved to another contract from still
                // reacting to the old contract's selection and key changes.
                if (_contract != null) _contract.PropertyChanged -= _contractChanged;
                _contract = value;
                // ContractKey is raised even when the new contract is null, because the key then
                // falls back to _innerContractKey.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ContractKey"));
                // The previous contract's handler was removed above; null detaches the line.
                if (_contract != null) _contract.PropertyChanged += _contractChanged = (sender, e) =>
                {
                    // value is captured from the setter call that attached this handler, so it is
                    // that same contract. Deselecting the contract deselects the line, and
                    // selecting it selects the line.
                    if (AppConfiguration.Environment.AutoSelectDependencies && e.PropertyName == "Selected")
                    {
                        Selected = value.Selected;
                    }
                    if (e.PropertyName == "ContractKey")
                    {
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ContractKey"));
                    }
                };
            }
        }

    }
}
